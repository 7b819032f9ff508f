using System.Collections;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Destroys targetObject when the sequence reaches this action (at the end of that frame).
	/// </summary>
	public class DestroyObject : ActionBase
	{
		/// <summary>
		/// Object to destroy.
		/// </summary>
		public GameObject targetObject = null;

		public override IEnumerator Execute()
		{
			if (targetObject != null)
			{
				Destroy(targetObject);
			}
			yield break;
		}
	}
}
