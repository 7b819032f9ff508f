/*
 * Edits one move point of the edited enemy in a collapsible panel. Reload copies the position,
 * turn and step count into the fields. The end-edit callbacks write each value back into the bound
 * MovePoint without range checks. The set-position button stores the edit cursor's world point as
 * an offset from the edited enemy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
	public class EnemyMovePointItem : MonoBehaviour
	{
		[SerializeField] GameObject m_mainPanel = null;
		[SerializeField] LayoutElement m_layoutElement = null;
		[SerializeField] Text m_closeButtonText = null;
		[SerializeField, Space] InputField m_positionX = null;
		[SerializeField] InputField m_positionY = null;
		[SerializeField] InputField m_moveTurn = null;
		[SerializeField] InputField m_stepCount = null;
		[SerializeField] float m_openHeight = 500f;
		[SerializeField] float m_closeHeight = 60f;

		public Text caption;

		/// <summary>
		/// Must be assigned before Start; while it is null, Reload hides the panel.
		/// </summary>
		public LevelFileData.MovePoint movePoint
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
			if ( movePoint == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			m_positionX.text = movePoint.position.x.ToString( "0.00" );
			m_positionY.text = movePoint.position.y.ToString( "0.00" );
			// Turn and steps are shown as plain integers, with no decimal format.
			m_moveTurn.text = movePoint.turn.ToString();
			m_stepCount.text = movePoint.steps.ToString();

			// フォールドアウトしていたら
			if ( !movePoint.foldout )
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
			if ( value.Length == 0 )
			{
				return 0f;
			}
			return float.TryParse( value, out float result ) ? result : 0f;
		}

		/// <summary>
		/// Flips the stored foldout flag and applies the open or collapsed height to match.
		/// </summary>
		public void OnClose()
		{
			movePoint.foldout = !movePoint.foldout;

			if ( movePoint.foldout )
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

		public void OnEndEdit_PositionX( string value )
		{
			movePoint.position.x = StrToSingle( value );
		}

		public void OnEndEdit_PositionY( string value )
		{
			movePoint.position.y = StrToSingle( value );
		}

		/// <summary>
		/// No lower bound: "-2" is stored as -2, and text that does not parse is stored as 0.
		/// </summary>
		public void OnEndEdit_MoveTurn( string value )
		{
			movePoint.turn = StrToInt( value );
		}

		/// <summary>
		/// Stored as parsed, with the same fallback to 0 and no range check.
		/// </summary>
		public void OnEndEdit_StepCount( string value )
		{
			movePoint.steps = StrToInt( value );
		}

		/// <summary>
		/// Cursor (4, 3) with the enemy at (1, 1) stores (3, 2).
		/// </summary>
		public void OnButtonClick_SetMovePosition()
		{
			if ( movePoint == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null ) return;

			// Assigning to a Vector2 drops the world z, keeping x and y.
			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
			pos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
			movePoint.position = pos;

			m_positionX.text = movePoint.position.x.ToString( "0.00" );
			m_positionY.text = movePoint.position.y.ToString( "0.00" );
		}
	}
}
