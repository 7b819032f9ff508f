using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.Action
{
	/// <summary>
	/// Fades a UI Image in: its alpha goes from its value when the action starts up to 1 over time.
	/// An Image that is already opaque stays as it is for the time.
	/// </summary>
	public class FadeInForImage : ActionBase
	{
		/// <summary>
		/// Image to fade in.
		/// </summary>
		public Image target = null;

		public override IEnumerator Execute()
		{
			if (target == null)
			{
				yield break;
			}
			float start = target.color.a;
			yield return Tween((float t) =>
			{
				if (target == null)
				{
					return false;
				}
				Color c = target.color;
				c.a = Mathf.Lerp(start, 1.0f, t);
				target.color = c;
				return true;
			});
		}
	}
}
