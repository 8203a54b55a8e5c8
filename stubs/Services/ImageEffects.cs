// Stands in for Unity's standard image effects: ImageEffectBase and the ImageEffects distortion helper.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		Material m_Material;

		protected Material material
		{
			get
			{
				// Made without the shader that the standard asset builds it from.
				if (m_Material == null) m_Material = new Material();
				return m_Material;
			}
		}
	}

	public static class ImageEffects
	{
		public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
		{
			material.SetFloat("_Angle", angle * Mathf.Deg2Rad);
			material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
			Graphics.Blit(source, destination, material);
		}
	}
}
