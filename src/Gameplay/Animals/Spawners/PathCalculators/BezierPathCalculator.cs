/*
 * Describes a path through PathPoints, each joined to the next by a BezierCurve, and samples
 * positions on it either by segment parameter or by distance. Point positions are local, and both
 * samplers add this object's position. Start builds the curves and approximates each segment's
 * length by ten chords, storing the chord lengths, each segment's total and the path total.
 * GetPositionByDistance walks those lengths to find the segment and chord, then interpolates
 * linearly in t within that chord.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Animals.Spawners.PathCalculators
{
	public class BezierPathCalculator : MonoBehaviour, IPathCalculator
	{
		public const int INTERNAL_PARTS = 10;

		/// <summary>
		/// Float forms keep j / INTERNAL_PARTS_FLOAT from being integer division.
		/// </summary>
		public const float INTERNAL_PARTS_FLOAT = INTERNAL_PARTS;

		public const float INTERNAL_PARTS_INVERTED =
			1f / INTERNAL_PARTS;

		private float distanceSum = 0;

		[Serializable]
		public class PathPoint
		{
			public Vector3 position;
			public Vector3 tangentPosition;
			[HideInInspector] public float curveToNextPointDistance;
			[HideInInspector]
			public BezierCurve curveToNextPoint = new BezierCurve ();
			[HideInInspector] public float[]
				curveToNextPointInternalDistances =
				new float[INTERNAL_PARTS];
		}

		/// <summary>
		/// A new calculator starts as a straight two-point path one unit long along x.
		/// </summary>
		[HideInInspector]
		public List<PathPoint> pathPoints = new List<PathPoint> {
			new PathPoint {
				position = Vector3.zero,
				tangentPosition = Vector3.right
			},
			new PathPoint {
				position = Vector3.right,
				tangentPosition = 2f * Vector3.right
			}
		};

		public float distance {
			get {
				return distanceSum;
			}
		}

		private void Start ()
		{
			PrecalculatePathPointsDistances ();
		}

		private void PrecalculatePathPointsDistances ()
		{
			RecalculateCurves ();
			float sum = 0f;
			for (int i = 0; i < pathPoints.Count - 1; ++i) {
				PathPoint pathPoint = pathPoints [i];
				if (pathPoint.curveToNextPointInternalDistances == null
				|| pathPoint.curveToNextPointInternalDistances
				.Length != INTERNAL_PARTS) {
					pathPoint.curveToNextPointInternalDistances =
						new float[INTERNAL_PARTS];
				}
				for (int j = 0; j < INTERNAL_PARTS; ++j) {
					// Chord length between t = j/10 and t = (j+1)/10; for example, j = 3 measures
					// from 0.3 to 0.4.
					pathPoint.curveToNextPointInternalDistances[j] =
					(pathPoint.curveToNextPoint.GetPointAtTime (
						(j / INTERNAL_PARTS_FLOAT) + INTERNAL_PARTS_INVERTED) -
						pathPoint.curveToNextPoint.GetPointAtTime (
					j / INTERNAL_PARTS_FLOAT)).magnitude;
					float internalDistance =
						pathPoint.curveToNextPointInternalDistances[j];
					pathPoint.curveToNextPointDistance += internalDistance;
					sum += internalDistance;
				}
			}
			// This total is what animals compare metersTraveled against to despawn.
			distanceSum = sum;
		}

		public void RecalculateCurves ()
		{
			for (int i = 0; i < pathPoints.Count - 1; ++i) {
				PathPoint currentPathPoint = pathPoints [i];
				PathPoint nextPathPoint = pathPoints [i + 1];
				currentPathPoint.curveToNextPoint.startPosition =
					currentPathPoint.position;
				currentPathPoint.curveToNextPoint.startTangent =
					currentPathPoint.tangentPosition;
				currentPathPoint.curveToNextPoint.endPosition =
					nextPathPoint.position;
				// Each point's tangentPosition is used as given for the segment leaving it and
				// negated for the segment arriving at it.
				currentPathPoint.curveToNextPoint.endTangent =
					-nextPathPoint.tangentPosition;
			}
		}

		public Vector3 GetPositionByT (float t)
		{
			Vector3 position = Vector3.zero;
			// The integer part of t picks the segment and the fraction is the parameter within it,
			// so 1.25 gives segment 1 at 0.25. Values at or past Count - 1 clamp to the path end,
			// and values at or below zero clamp to its start.
			if (t >= pathPoints.Count - 1) {
				position =
					pathPoints [pathPoints.Count - 2].curveToNextPoint
						.GetPointAtTime (1f);
			} else if (t <= 0f) {
				position = pathPoints [0].curveToNextPoint.GetPointAtTime (0f);
			} else {
				int floor = Mathf.FloorToInt (t);
				position = pathPoints [floor].curveToNextPoint.GetPointAtTime
					(t - floor);
			}
			return position + transform.position;
		}

		public Vector3 GetPositionByDistance (float distance)
		{
			Vector3 position = Vector3.zero;
			// Zero or negative distances give the path start, which reversed animals reach as
			// metersTraveled nears the total.
			if (distance <= 0f) {
				position = pathPoints[0].curveToNextPoint.GetPointAtTime(0f);
			} else {
				int currentPathPointIndex = 0;
				// Subtracts whole segment lengths until the remainder is zero or negative; a
				// remainder still positive after every segment means the distance lies beyond the
				// path end.
				while (distance > 0f &&
					currentPathPointIndex < pathPoints.Count - 1) {
					distance -= pathPoints [currentPathPointIndex]
						.curveToNextPointDistance;
					++currentPathPointIndex;
				}
				if (distance > 0f) {
					// last point
					position = pathPoints [pathPoints.Count - 2]
						.curveToNextPoint.GetPointAtTime (1f);
				} else {
					--currentPathPointIndex; // because of while loop
					distance += pathPoints [currentPathPointIndex]
						.curveToNextPointDistance;
					// The same walk is repeated over the segment's chords. For example, 2.5 units
					// into a segment with chords of 1 stops at chord 2 with a remainder of 0.5, so
					// t = 0.5 / 1 / 10 + 2 / 10 = 0.25.
					int currentInternalPointIndex = 0;
					while (distance > 0f) {
						distance -= pathPoints [currentPathPointIndex]
							.curveToNextPointInternalDistances[
							currentInternalPointIndex];
						++currentInternalPointIndex;
					}
					--currentInternalPointIndex; // because of while loop
					distance += pathPoints [currentPathPointIndex]
						.curveToNextPointInternalDistances
						[currentInternalPointIndex];
					// converting distance to be used with BezierCurve.GetPointAtTime
					float t = distance /
						pathPoints[currentPathPointIndex]
							.curveToNextPointInternalDistances
							[currentInternalPointIndex];
					// converting the ordinal number of the sub division of
					// the curve and counting .GetPointAtTime(x) = x scale
					t /= INTERNAL_PARTS_FLOAT;
					t += currentInternalPointIndex / INTERNAL_PARTS_FLOAT;
					position = pathPoints [currentPathPointIndex]
						.curveToNextPoint.GetPointAtTime (t);
				}
			}
			return position + transform.position;
		}
	}
}
