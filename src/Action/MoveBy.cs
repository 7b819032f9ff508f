using System.Collections;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Moves the target's world position by an offset over time. Each frame adds its part of the
	/// offset, so other moves of the target in the meantime are kept.
	/// </summary>
	public class MoveBy : ActionBase
	{
		/// <summary>
		/// Transform to move.
		/// </summary>
		public Transform target = null;

		/// <summary>
		/// Offset to move by.
		/// </summary>
		public Vector3 position = Vector3.zero;

		public override IEnumerator Execute()
		{
			if (target == null)
			{
				yield break;
			}
			float done = 0.0f;
			yield return Tween((float t) =>
			{
				if (target == null)
				{
					return false;
				}
				target.position += position * (t - done);
				done = t;
				return true;
			});
		}
	}
}
