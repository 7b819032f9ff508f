/*
 * Binds one medical entry of the edited enemy to a collapsible panel. Reload copies the bound
 * MedicalData into the widgets, and each UI callback writes one edited value back into that same
 * object. Numeric fields are clamped when committed, and the field text is rewritten to the stored
 * value. The position buttons store the edit cursor's world point relative to the edited enemy;
 * the counter position is further offset from the medical position.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoUI;

namespace MelmeRa.UserLevelEditor
{
	public class EnemyMedicalItem : MonoBehaviour
	{
		[SerializeField] GameObject m_mainPanel = null;
		[SerializeField] LayoutElement m_layoutElement = null;
		[SerializeField] Text m_closeButtonText = null;
		[SerializeField, Space] Vector2InputField m_position = null;
		[SerializeField] Vector2InputField m_counterPosition = null;
		[Space, SerializeField] InputField m_targetTag = null;
		[SerializeField] InputField m_healing = null;
		[SerializeField] InputField m_attackUp = null;
		[SerializeField] InputField m_defenseUp = null;
		[SerializeField] InputField m_randomCount = null;
		[SerializeField] InputField m_firstTurn = null;
		[SerializeField] InputField m_turn = null;
		[SerializeField] InputField m_lifeTurn = null;
		[SerializeField] Toggle m_oneTime = null;
		[SerializeField] Toggle m_resuscitation = null;
		[SerializeField] Toggle m_random = null;
		[SerializeField] float m_openHeight = 500f;
		[SerializeField] float m_closeHeight = 60f;
		[SerializeField, Space] GameObject m_propPanel = null;
		[SerializeField, Space] EditEnemyStatus m_editEnemyStatus = null;

		const int MAX_TARGET_COUNTS = 20;

		public Text caption;
		/// <summary>
		/// Must be set before Start. When it is null, Reload deactivates the panel, but most
		/// callbacks dereference it without a check.
		/// </summary>
		public LevelFileData.MedicalData medicalData
		{
			get;
			set;
		}

		private void Start()
		{
			Reload();
		}

		/// <summary>
		/// Also serves as the public refresh after the owner assigns a different medicalData.
		/// </summary>
		public void Reload()
		{
			if ( medicalData == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			m_position.inputX.text = medicalData.position.x.ToString( "0.00" );
			m_position.inputY.text = medicalData.position.y.ToString( "0.00" );
			m_counterPosition.inputX.text = medicalData.counterPosition.x.ToString( "0.00" );
			m_counterPosition.inputY.text = medicalData.counterPosition.y.ToString( "0.00" );

			m_turn.text = medicalData.turn.ToString();
			m_lifeTurn.text = medicalData.lifeTurn.ToString();
			m_oneTime.isOn = medicalData.oneTime;
			m_resuscitation.isOn = medicalData.resuscitation;
			m_firstTurn.text = medicalData.firstTurn.ToString();
			// The effect amounts are shown with two decimals, the same format the clamping
			// handlers write back.
			m_attackUp.text = medicalData.attackUp.ToString( "0.00" );
			m_defenseUp.text = medicalData.defenseUp.ToString( "0.00" );
			m_healing.text = medicalData.healing.ToString( "0.00" );
			m_randomCount.text = medicalData.randomCount.ToString();
			m_targetTag.text = medicalData.targetTag;
			m_random.isOn = medicalData.random;

			// フォールドアウトしていたら
			if ( !medicalData.foldout )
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

		public void OnValueChange_Random( bool value )
		{
			medicalData.random = value;
		}

		public void OnValueChange_OneTime( bool value )
		{
			medicalData.oneTime = value;
		}

		public void OnValueChange_Resuscitation( bool value )
		{
			medicalData.resuscitation = value;
		}

		/// <summary>
		/// The tag is stored exactly as typed, including empty text.
		/// </summary>
		public void OnEndEdit_TargetTag( string tag )
		{
			medicalData.targetTag = tag;
		}

		/// <summary>
		/// Clamped to the range 0 to 500 and always rewritten to the field. For example, "650"
		/// stores 500 and shows "500.00", and "abc" stores 0.
		/// </summary>
		public void OnEndEdit_AttackUp( string value )
		{
			medicalData.attackUp = Mathf.Clamp( StrToSingle( value ), 0f, 500f );
			m_attackUp.text = medicalData.attackUp.ToString( "0.00" );
		}

		public void OnEndEdit_DefenseUp( string value )
		{
			// Same pattern as attackUp, with an upper bound of 100.
			medicalData.defenseUp = Mathf.Clamp( StrToSingle( value ), 0f, 100f );
			m_defenseUp.text = medicalData.defenseUp.ToString( "0.00" );
		}

		public void OnEndEdit_Healing( string value )
		{
			// Clamped to the range 0 to 100, so "-10" is stored as 0 and shown as "0.00".
			medicalData.healing = Mathf.Clamp( StrToSingle( value ), 0f, 100f );
			m_healing.text = medicalData.healing.ToString( "0.00" );
		}

		/// <summary>
		/// Empty, zero or negative input becomes 1. Unlike the clamped floats, the field is
		/// rewritten only when the value is raised.
		/// </summary>
		public void OnEndEdit_RandomCount( string value )
		{
			medicalData.randomCount = StrToInt( value );
			if ( medicalData.randomCount <= 0 )
			{
				medicalData.randomCount = 1;
				m_randomCount.text = medicalData.randomCount.ToString();
			}
		}

		/// <summary>
		/// No clamping; each axis falls back to 0 on its own if it does not parse.
		/// </summary>
		public void OnEndEdit_Position( string x, string y )
		{
			medicalData.position.x = StrToSingle( x );
			medicalData.position.y = StrToSingle( y );
		}

		public void OnEndEdit_CounterPosition( string x, string y )
		{
			medicalData.counterPosition.x = StrToSingle( x );
			medicalData.counterPosition.y = StrToSingle( y );
		}

		/// <summary>
		/// Negative values are raised to 0 and written back; 0 is kept.
		/// </summary>
		public void OnEndEdit_FirstTurn( string value )
		{
			medicalData.firstTurn = StrToInt( value );
			if ( medicalData.firstTurn < 0 )
			{
				medicalData.firstTurn = 0;
				m_firstTurn.text = medicalData.firstTurn.ToString();
			}
		}

		public void OnEndEdit_Turn( string value )
		{
			medicalData.turn = StrToInt( value );
			// 最小値0
			if ( medicalData.turn < 0 )
			{
				medicalData.turn = 0;
				m_turn.text = medicalData.turn.ToString();
			}
		}

		/// <summary>
		/// Negative values are raised to 0, the same as turn.
		/// </summary>
		public void OnEndEdit_LifeTurn( string value )
		{
			medicalData.lifeTurn = StrToInt( value );
			// 最小値0
			if ( medicalData.lifeTurn < 0 )
			{
				medicalData.lifeTurn = 0;
				m_lifeTurn.text = medicalData.lifeTurn.ToString();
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
			// Uses the current culture's number format; empty or unparsable text returns 0f.
			if ( value.Length == 0 )
			{
				return 0f;
			}
			return float.TryParse( value, out float result ) ? result : 0f;
		}

		/// <summary>
		/// Stores the cursor position relative to the edited enemy: cursor (4, 3) with the enemy at
		/// (1, 1) gives (3, 2).
		/// </summary>
		public void OnButtonClick_SetMedicalPosition()
		{
			if ( medicalData == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null ) return;

			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
			pos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
			medicalData.position = pos;

			m_position.inputX.text = medicalData.position.x.ToString( "0.00" );
			m_position.inputY.text = medicalData.position.y.ToString( "0.00" );
		}

		/// <summary>
		/// The stored position is subtracted as well. For example, cursor (5, 4), enemy (1, 1) and
		/// position (2, 0) give a counter position of (2, 3).
		/// </summary>
		public void OnButtonClick_SetMedicalCounterPosition()
		{
			if ( medicalData == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null ) return;

			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
			pos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
			medicalData.counterPosition = pos - medicalData.position;

			m_counterPosition.inputX.text = medicalData.counterPosition.x.ToString( "0.00" );
			m_counterPosition.inputY.text = medicalData.counterPosition.y.ToString( "0.00" );
		}

		/// <summary>
		/// Toggles the panel between open and closed.
		/// </summary>
		public void OnClose()
		{
			// The flag is flipped first, then the matching height and button label are applied.
			medicalData.foldout = !medicalData.foldout;

			if ( medicalData.foldout )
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
