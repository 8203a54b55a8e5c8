using UnityEngine;
using System;

namespace BRIDAVEX
{
	/// <summary>
	/// Per-surface grip, drag and effects, looked up by the PhysicMaterial the wheel touches.
	/// </summary>
	[Serializable]
	public class GroundMaterial
	{
		public PhysicMaterial physicMaterial;
		public TireMarksRenderer marksRenderer;
		public TireParticleEmitter particleEmitter;
		public enum SurfaceType{Hard,Soft};
		public SurfaceType surfaceType=SurfaceType.Hard;
		public float grip=1;
		public float drag=0.1f;
	}

	public class GroundMaterialManager : MonoBehaviour {

		public GroundMaterial[] groundMaterials=new GroundMaterial[]{};

		/// <summary>
		/// Gets the ground material by searching the physic material from the array of GroundMaterial
		/// </summary>
		/// <param name="physicMaterial">Physic material.</param>
		public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
		{
			// Loop through assigned ground materials
			for(int i=0,iLen=groundMaterials.Length;i<iLen;i++)
			{
				// First match wins, so later duplicates of a material are never returned. Null is
				// returned when nothing matches, and callers must handle it.
				if(groundMaterials[i].physicMaterial==physicMaterial)
				{
					return groundMaterials[i];
				}
			}
			return null;
		}
	}
}
