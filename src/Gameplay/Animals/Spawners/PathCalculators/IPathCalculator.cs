using UnityEngine;

namespace Gameplay.Animals.Spawners.PathCalculators
{
	/// <summary>
	/// A path animals follow, measured by distance travelled along it.
	/// </summary>
	public interface IPathCalculator
	{
		float distance { get; }

		Vector3 GetPositionByDistance (float distance);
	}
}
