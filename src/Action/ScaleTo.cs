using System.Collections;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Scales the target's local scale from its value when the action starts to scale over time.
	/// </summary>
	public class ScaleTo : ActionBase
	{
		/// <summary>
		/// Transform to scale.
		/// </summary>
		public Transform target = null;

		/// <summary>
		/// Local scale to reach.
		/// </summary>
		public Vector3 scale = Vector3.one;

		public override IEnumerator Execute()
		{
			if (target == null)
			{
				yield break;
			}
			Vector3 start = target.localScale;
			yield return Tween((float t) =>
			{
				if (target == null)
				{
					return false;
				}
				target.localScale = Vector3.Lerp(start, scale, t);
				return true;
			});
		}
	}
}
