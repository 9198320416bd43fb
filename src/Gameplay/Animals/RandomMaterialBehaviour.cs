/*
 * In Awake, assigns the renderer one material chosen uniformly from the list; it does nothing
 * without a renderer or with an empty list.
 */
using UnityEngine;

namespace Gameplay.Animals
{
	public class RandomMaterialBehaviour : MonoBehaviour
	{
		public Material[] materialsToChooseFrom;

		private void Awake ()
		{
			Renderer renderer = GetComponent<Renderer> ();
			if (renderer != null && materialsToChooseFrom.Length > 0) {
				renderer.material = materialsToChooseFrom[
					Random.Range (0, materialsToChooseFrom.Length)];
			}
		}
	}
}
