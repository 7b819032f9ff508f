/*
 * Edits one life entry, made up of a life value and a pattern index, and raises onDelete with
 * itself when deleted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MelmeRa.UserLevelEditor
{
	public class EnemyLifeItem : MonoBehaviour
	{
		public Callback onDelete = new Callback();

		public LevelFileData.Life life;

		public InputField valueText;
		public InputField patternText;
		public Text label;

		public class Callback : UnityEvent<EnemyLifeItem> {}


		/// <summary>
		/// life must be assigned before Start, which copies it into the fields once.
		/// </summary>
		private void Start()
		{
			valueText.text = life.life.ToString();
			patternText.text = life.pattern.ToString();
		}

		public void OnEditEnd_PatternIndex( string value )
		{
			// Clamped to the range 0 through EnemyEditor.MAX_PATTERNS inclusive and written back,
			// so "-3" shows "0".
			life.pattern = Mathf.Clamp( StrToInt( value ), 0, EnemyEditor.MAX_PATTERNS );
			patternText.text = life.pattern.ToString();
		}

		public void OnEditEnd_Life( string value )
		{
			// Minimum 1: empty or bad text gives 0, which is then raised to 1.
			life.life = Mathf.Clamp( StrToInt( value ), 1, int.MaxValue );
			valueText.text = life.life.ToString();
		}

		/// <summary>
		/// Convert string to integer.
		/// </summary>
		private int StrToInt( string value )
		{
			if ( value.Length == 0 )
			{
				return 0;
			}
			return int.TryParse( value, out int result ) ? result : 0;
		}

		public void OnDelete()
		{
			onDelete.Invoke( this );
		}
	}
}
