using System.Collections;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Base of the action components a Sequence runs one after another. Each action changes its
	/// target over its time when the sequence reaches it.
	/// </summary>
	public abstract class ActionBase : MonoBehaviour
	{
		/// <summary>
		/// Seconds the action takes; 0 or less reaches the end at once.
		/// </summary>
		public float time = 0.0f;

		/// <summary>
		/// Runs the action to its end. The sequence runs it as a nested coroutine.
		/// </summary>
		public abstract IEnumerator Execute();

		/// <summary>
		/// Steps the share of the time passed from 0 to 1, one frame at a time, calling apply with
		/// it. Ends when the time is up or when apply returns false (its target is gone).
		/// </summary>
		protected IEnumerator Tween(System.Func<float, bool> apply)
		{
			float elapsed = 0.0f;
			while (true)
			{
				float t = (time > 0.0f) ? Mathf.Clamp01(elapsed / time) : 1.0f;
				if (!apply(t) || t >= 1.0f)
				{
					yield break;
				}
				yield return null;
				elapsed += Time.deltaTime;
			}
		}
	}
}
