using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Runs its actions one after another on this object.
	/// </summary>
	public class Sequence : MonoBehaviour
	{
		/// <summary>
		/// Actions in the order they run.
		/// </summary>
		public List<ActionBase> actions = new List<ActionBase>();

		/// <summary>
		/// Starts the actions. The returned Coroutine ends when the last action ends, so callers
		/// may wait on it.
		/// </summary>
		public Coroutine Run()
		{
			return StartCoroutine(RunActions());
		}

		/// <summary>
		/// Each action runs as a nested coroutine; a removed action is skipped.
		/// </summary>
		private IEnumerator RunActions()
		{
			for (int i = 0; i < actions.Count; i++)
			{
				ActionBase action = actions[i];
				if (action == null)
				{
					continue;
				}
				yield return StartCoroutine(action.Execute());
			}
		}
	}
}
