/*
 * Sets the outline color and width on this object's renderer material; reading .material gives the
 * renderer its own material instance.
 */
using UnityEngine;

namespace Gameplay.Animals
{
	public class OutlineMaterialControllerBehaviour : MonoBehaviour
	{
		public void SetOutline (Color color, float width)
		{
			Renderer rend = GetComponent<Renderer> ();
			rend.material.SetColor ("_OutlineColor", color);
			rend.material.SetFloat ("_Outline", width);
		}
	}
}
