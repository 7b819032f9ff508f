/*
 * Edits one weak point of the edited enemy. Reload copies its position and damage scale into a
 * collapsible panel, and the callbacks write each edit back into the bound WeakPoint as it is
 * committed. The set-position button stores the edit cursor's world point relative to the edited
 * enemy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
	public class EnemyWeakPointItem : MonoBehaviour
	{
		[SerializeField] GameObject m_mainPanel = null;
		[SerializeField] LayoutElement m_layoutElement = null;
		[SerializeField] Text m_closeButtonText = null;
		[SerializeField, Space] InputField m_positionX = null;
		[SerializeField] InputField m_positionY = null;
		[SerializeField] InputField m_damageScale = null;
		[SerializeField] float m_openHeight = 500f;
		[SerializeField] float m_closeHeight = 60f;

		public Text caption;

		/// <summary>
		/// Must be set before Start; while it is null, Reload hides the panel.
		/// </summary>
		public LevelFileData.WeakPoint weakPoint
		{
			get;
			set;
		}

		private void Start()
		{
			Reload();
		}

		public void Reload()
		{
			if ( weakPoint == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			m_positionX.text = weakPoint.position.x.ToString( "0.00" );
			m_positionY.text = weakPoint.position.y.ToString( "0.00" );
			// The damage scale uses default float formatting, not the two-decimal format used for
			// the positions.
			m_damageScale.text = weakPoint.damageScale.ToString();

			// フォールドアウトしていたら
			if ( !weakPoint.foldout )
			{
				m_mainPanel.SetActive( false );
				m_layoutElement.preferredHeight = m_closeHeight;
				m_closeButtonText.text = "開く";
			}
			else
			{
				m_mainPanel.SetActive( true );
				m_layoutElement.preferredHeight = m_openHeight;
				m_closeButtonText.text = "閉じる";
			}
		}

		public void OnEndEdit_DamageScale( string value )
		{
			// An empty field, or text that is not a number, stores 0.
			weakPoint.damageScale = StrToSingle( value );
		}

		/// <summary>
		/// Stored without a range check; text that does not parse becomes 0.
		/// </summary>
		public void OnEndEdit_PositionX( string value )
		{
			weakPoint.position.x = StrToSingle( value );
		}

		public void OnEndEdit_PositionY( string value )
		{
			weakPoint.position.y = StrToSingle( value );
		}

		/// <summary>
		/// Cursor (2, 5) with the enemy at (1, 1) stores (1, 4) and rewrites both fields.
		/// </summary>
		public void OnButtonClick_SetWeakPosition()
		{
			if ( weakPoint == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null ) return;

			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
			pos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
			weakPoint.position = pos;

			m_positionX.text = weakPoint.position.x.ToString( "0.00" );
			m_positionY.text = weakPoint.position.y.ToString( "0.00" );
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

		/// <summary>
		/// Convert string to single.
		/// </summary>
		private float StrToSingle( string value )
		{
			// Uses the current culture's number format; empty or unparsable text returns 0f.
			if ( value.Length == 0 )
			{
				return 0f;
			}
			return float.TryParse( value, out float result ) ? result : 0f;
		}

		public void OnClose()
		{
			// The flag is flipped first, so the layout below reflects the new state.
			weakPoint.foldout = !weakPoint.foldout;

			if ( weakPoint.foldout )
			{
				m_mainPanel.SetActive( true );
				m_layoutElement.preferredHeight = m_openHeight;
				m_closeButtonText.text = "閉じる";
			}
			else
			{
				m_mainPanel.SetActive( false );
				m_layoutElement.preferredHeight = m_closeHeight;
				m_closeButtonText.text = "開く";
			}
		}
	}
}
