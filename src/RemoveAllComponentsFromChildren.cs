using UnityEngine;
using System.Linq;

// Removes every component except transforms from this object and its children.
public class RemoveAllComponentsFromChildren : MonoBehaviour 
{
	/// <summary>
	/// Components required by another component can't be destroyed while it remains, so later
	/// passes remove them once their dependents are gone. Transforms and this script are always
	/// kept.
	/// </summary>
	[ContextMenu("Remove Components")]
	public void RemoveChildComponents()
	{
		// HACK: Just do it a few times to make sure no more components are spawned mid-pass.
		for (int i = 0; i < 3; ++i)
		{
			RemoveComponents(gameObject);
		}

		Debug.Log("Child components removed! (Don't worry about any dependancy errors)");
	}

	private void RemoveComponents(GameObject Target)
	{
		foreach (Component Comp in Target.GetComponentsInChildren<Component>(true))
		{
			if (!(Comp is Transform) && !(Comp is RemoveAllComponentsFromChildren))
			{
				DestroyImmediate(Comp);
			}
		}
	}
}
