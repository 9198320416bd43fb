using System;
using UnityEngine;

namespace Gameplay.Animals.Spawners.PathCalculators
{
	/// <summary>
	/// Cubic Bezier from startPosition to endPosition; the tangents are offsets from their ends.
	/// </summary>
	[Serializable]
	public class BezierCurve
	{
		public Vector3 startPosition;
		public Vector3 startTangent;
		public Vector3 endPosition;
		public Vector3 endTangent;

		public Vector3 GetPointAtTime (float t)
		{
			Vector3 p0 = startPosition;
			Vector3 p1 = startPosition + startTangent;
			Vector3 p2 = endPosition + endTangent;
			Vector3 p3 = endPosition;
			float u = 1f - t;
			return (u * u * u) * p0
				+ (3f * u * u * t) * p1
				+ (3f * u * t * t) * p2
				+ (t * t * t) * p3;
		}
	}
}
