/*
 * Gives the attached camera per-layer cull distances, set once in Awake from inspector entries
 * that pair a layer name with a distance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LayerRenderLimitData {

	public string LayerName;
	public float RenderDistance = 200;

}

public class LimitRenderDistance : MonoBehaviour {

	private Camera SelfCamera;
	public List<LayerRenderLimitData> RenderLimitData = new List<LayerRenderLimitData>();

	void Awake () {
		SelfCamera = GetComponent<Camera>();
		if(SelfCamera != null) {
			// Layers without an entry stay at 0, which Unity treats as using the camera's far clip
			// plane; a repeated layer name keeps its last entry's distance.
			float[] Distances = new float[32];
			for(int i = 0; i < RenderLimitData.Count; i++) {
				// An unknown layer name gives -1 from NameToLayer and is skipped.
				int Layer = LayerMask.NameToLayer(RenderLimitData[i].LayerName);
				if(Layer >= 0) {
					Distances[Layer] = RenderLimitData[i].RenderDistance;
				}
			}
			SelfCamera.layerCullDistances = Distances;
		} else {
			Debug.LogError("LimitRenderDistance was not attached to a camera!", gameObject);
		}
	}

}
