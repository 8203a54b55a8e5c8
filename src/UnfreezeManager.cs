/*
 * Keeps a static handle to the last-awakened instance and toggles the renderers of
 * UnfreezeOnCollision objects, held in an array that the PopulateList context-menu command fills
 * from children.
 */
using UnityEngine;

public class UnfreezeManager : MonoBehaviour {

	public static UnfreezeManager Instance;

	public UnfreezeOnCollision[] UnfreezeRigidbodies;

	void Awake (){
		Instance = this;
	}

	[ContextMenu("PopulateList")]
	public void PopulateList () {
		UnfreezeRigidbodies = GetComponentsInChildren<UnfreezeOnCollision>();
	}

	/// <summary>
	/// Only renderers change; physics state is left alone.
	/// </summary>
	public void HideAllPhysicalObjects () {
		foreach(UnfreezeOnCollision CurRigidbody in UnfreezeRigidbodies) {
			CurRigidbody.Hide();
		}
	}

	public void ShowAllPhysicalObjects () {
		foreach(UnfreezeOnCollision CurRigidbody in UnfreezeRigidbodies) {
			CurRigidbody.Show();
		}
	}

}
