// Stands in for NGUI's UIPopupList and EventDelegate: a tap opens one child per item, a tap on one chooses it.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;
	List<GameObject> mOptions = new List<GameObject>();

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}

	public bool isOpen { get { return mOptions.Count > 0; } }

	public void Clear()
	{
		items.Clear();
	}

	public void Close()
	{
		foreach (GameObject go in mOptions) Destroy(go);
		mOptions.Clear();
	}

	void OnClick()
	{
		if (isOpen)
		{
			Close();
			return;
		}
		foreach (string item in items)
		{
			GameObject go = new GameObject(item);
			go.transform.SetParent(transform);
			go.AddComponent<UILabel>().text = item;
			Option option = go.AddComponent<Option>();
			option.list = this;
			option.item = item;
			mOptions.Add(go);
		}
	}

	void OnDisable()
	{
		Close();
	}

	public class Option : MonoBehaviour
	{
		public UIPopupList list;
		public string item;

		void OnClick()
		{
			list.value = item;
			list.Close();
		}
	}
}

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback callback) { mCallback = callback; }

	/// <summary>
	/// Adds a new entry even when the callback is already listed, unlike NGUI, which returns the
	/// existing entry.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].mCallback != null) list[i].mCallback();
		}
	}
}
