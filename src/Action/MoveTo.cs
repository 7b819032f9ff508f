using System.Collections;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Moves the target from where it is when the action starts to position over time.
	/// </summary>
	public class MoveTo : ActionBase
	{
		/// <summary>
		/// Transform to move.
		/// </summary>
		public Transform target = null;

		/// <summary>
		/// Position to reach.
		/// </summary>
		public Vector3 position = Vector3.zero;

		/// <summary>
		/// True moves the local position, false the world position.
		/// </summary>
		public bool local = false;

		public override IEnumerator Execute()
		{
			if (target == null)
			{
				yield break;
			}
			Vector3 start = local ? target.localPosition : target.position;
			yield return Tween((float t) =>
			{
				if (target == null)
				{
					return false;
				}
				Vector3 pos = Vector3.Lerp(start, position, t);
				if (local)
				{
					target.localPosition = pos;
				}
				else
				{
					target.position = pos;
				}
				return true;
			});
		}
	}
}
