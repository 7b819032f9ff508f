using System.Collections;
using UnityEngine;

namespace MelmeRa.Action
{
	/// <summary>
	/// Tints a SpriteRenderer from its colour when the action starts to color over time (alpha
	/// included, so a colour with alpha 0 fades the sprite out).
	/// </summary>
	public class TintToForSprite : ActionBase
	{
		/// <summary>
		/// Sprite to tint.
		/// </summary>
		public SpriteRenderer target = null;

		/// <summary>
		/// Colour to reach.
		/// </summary>
		public Color color = Color.white;

		public override IEnumerator Execute()
		{
			if (target == null)
			{
				yield break;
			}
			Color start = target.color;
			yield return Tween((float t) =>
			{
				if (target == null)
				{
					return false;
				}
				target.color = Color.Lerp(start, color, t);
				return true;
			});
		}
	}
}
