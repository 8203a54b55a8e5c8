// Stands in for NGUI's UICenterOnChild: centres a scroll view's page and reports it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public delegate void OnFinished();

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public OnFinished onFinished;

	public GameObject centeredObject { get; private set; }

	public void CenterOn(Transform target)
	{
		if (!gameObject.activeInHierarchy) return;
		centeredObject = target.gameObject;
		if (onCenter != null) onCenter(centeredObject);
		if (onFinished != null) onFinished();
	}
}
