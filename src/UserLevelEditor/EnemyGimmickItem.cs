/*
 * Binds one enemy gimmick entry of the level file to an editor panel. Start fills the gimmick-type
 * dropdown from MasterDB, then Reload copies the bound GimmickData into the widgets and enables
 * only the inputs that the gimmick's master status allows. UI callbacks write each edited value
 * straight back into that same GimmickData object, and when a value is clamped the field text is
 * rewritten to match. A gimmick holds up to 20 setup properties, edited one at a time; every
 * per-property callback reads the index selected in the property dropdown. The position buttons
 * turn the edit cursor's screen point into world space and store it relative to the edited enemy
 * or the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoUI;

namespace MelmeRa.UserLevelEditor
{
	public class EnemyGimmickItem : MonoBehaviour
	{
		[SerializeField] GameObject m_mainPanel = null;
		[SerializeField] LayoutElement m_layoutElement = null;
		[SerializeField] Text m_closeButtonText = null;
		[SerializeField, Space] Dropdown m_gimmickType = null;
		[SerializeField] Dropdown m_settingType = null;
		[SerializeField] Dropdown m_attribute = null;
		[SerializeField] Dropdown m_gimmickProps = null;
		[SerializeField] InputField m_attack = null;
		[SerializeField] InputField m_randomCount = null;
		[SerializeField] Vector2InputField m_position = null;
		[SerializeField] Vector2InputField m_counterPosition = null;
		[SerializeField] InputField m_setupPositionX = null;
		[SerializeField] InputField m_setupPositionY = null;
		[SerializeField] InputField m_firstTurn = null;
		[SerializeField] InputField m_turn = null;
		[SerializeField] InputField m_lifeTurn = null;
		[SerializeField] InputField m_size = null;
		[SerializeField] InputField m_angle = null;
		[SerializeField] Toggle m_isChild = null;
		[SerializeField] Toggle m_syncToOwnerLife = null;
		[SerializeField] Toggle m_oneTime = null;
		[SerializeField] float m_openHeight = 500f;
		[SerializeField] float m_closeHeight = 60f;
		[SerializeField, Space] GameObject m_gimmickPropPanel = null;
		[SerializeField, Space] EditEnemyStatus m_editEnemyStatus = null;

		/// <summary>
		/// Upper bound on gimmickProps entries; OnClick_AddGimmickProp does nothing once the list
		/// holds this many.
		/// </summary>
		const int MAX_SETUP_COUNTS = 20;

		public Text caption;
		/// <summary>
		/// Must be assigned before Start runs or Reload is called. While it is null the panel hides
		/// itself, but most callbacks dereference it without a check.
		/// </summary>
		public LevelFileData.GimmickData gimmickData
		{
			get;
			set;
		}

		/// <summary>
		/// Options are added in MasterDB order, so a dropdown index is the same number as a gimmick
		/// id; Reload and OnValueChange_GimmickType rely on this. The options must exist before the
		/// first Reload sets the dropdown value.
		/// </summary>
		private void Start()
		{
			// ギミック名の更新
			m_gimmickType.ClearOptions();
			var gimmicks = SingletonMonoBehaviour<MasterDB>.Instance.GetGimmicks();
			for ( int i = 0; i < gimmicks.Count; i++ )
			{
				m_gimmickType.options.Add( new Dropdown.OptionData
				{
					text = gimmicks[i].Name,
				} );
			}
			m_gimmickType.RefreshShownValue();

			Reload();
		}

		/// <summary>
		/// Public so the owner can refresh the panel after assigning a different gimmickData;
		/// OnValueChange_GimmickType also calls it.
		/// </summary>
		public void Reload()
		{
			if ( gimmickData == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			// The master entry for this id decides which inputs can be edited. For example, a
			// gimmick whose status has Attack false still shows its attack value, but the field is
			// greyed out.
			var status = SingletonMonoBehaviour<MasterDB>.Instance.GetGimmickData( gimmickData.id );
			m_attack.interactable = status.Attack;
			m_attribute.interactable = status.Attribute;
			m_angle.interactable = status.Angle;
			m_isChild.interactable = status.IsChild;
			m_syncToOwnerLife.interactable = status.Sync;

			m_gimmickType.value = gimmickData.id;
			m_attribute.value = gimmickData.attribute;
			m_position.inputX.text = gimmickData.position.x.ToString( "0.00" );
			m_position.inputY.text = gimmickData.position.y.ToString( "0.00" );
			m_counterPosition.inputX.text = gimmickData.counterPosition.x.ToString( "0.00" );
			m_counterPosition.inputY.text = gimmickData.counterPosition.y.ToString( "0.00" );
			m_turn.text = gimmickData.turn.ToString();
			m_lifeTurn.text = gimmickData.lifeTurn.ToString();
			m_oneTime.isOn = gimmickData.oneTime;
			m_firstTurn.text = gimmickData.firstTurn.ToString();
			m_attack.text = gimmickData.attack.ToString();
			m_settingType.value = gimmickData.settingType;
			m_randomCount.text = gimmickData.randomSettingCount.ToString();
			// Rebuilds the property list and selects index 0, so every reload starts on the first
			// setup property.
			UpdateGimmickProps( 0 );


			// フォールドアウトしていたら
			if ( !gimmickData.foldout )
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

		public void OnValueChange_OneTime( bool value )
		{
			gimmickData.oneTime = value;
		}

		/// <summary>
		/// Reload runs first so that interactability and the property list match the new gimmick
		/// before EditEnemyStatus is given the data.
		/// </summary>
		public void OnValueChange_GimmickType( int value )
		{
			gimmickData.id = value;
			Reload();

			m_editEnemyStatus.UpdateGimmickSetPoints( gimmickData );
		}

		public void OnValueChange_SettingType( int value )
		{
			gimmickData.settingType = value;
		}

		public void OnValueChange_Attribute( int value )
		{
			gimmickData.attribute = value;
		}

		/// <summary>
		/// An empty field, non-numeric text, zero and negative numbers all end up as 1. For
		/// example, "-5" parses to -5, is raised to 1, and the field is rewritten to "1".
		/// </summary>
		public void OnEndEdit_Attack( string value )
		{
			gimmickData.attack = StrToInt( value );
			if ( gimmickData.attack <= 0 )
			{
				gimmickData.attack = 1;
				m_attack.text = gimmickData.attack.ToString();
			}
		}

		/// <summary>
		/// Uses the same floor of 1 as attack: "" gives 0 from StrToInt, which is then raised to 1.
		/// </summary>
		public void OnEndEdit_RandomCount( string value )
		{
			gimmickData.randomSettingCount = StrToInt( value );
			if ( gimmickData.randomSettingCount <= 0 )
			{
				gimmickData.randomSettingCount = 1;
				m_randomCount.text = gimmickData.randomSettingCount.ToString();
			}
		}

		/// <summary>
		/// Stored as typed, with no range check; an axis whose text does not parse becomes 0.
		/// </summary>
		public void OnEndEdit_Position( string x, string y )
		{
			gimmickData.position.x = StrToSingle( x );
			gimmickData.position.y = StrToSingle( y );
		}

		public void OnEndEdit_CounterPosition( string x, string y )
		{
			gimmickData.counterPosition.x = StrToSingle( x );
			gimmickData.counterPosition.y = StrToSingle( y );
		}

		/// <summary>
		/// Negative values are raised to 0 and written back to the field; 0 itself is kept.
		/// </summary>
		public void OnEndEdit_FirstTurn( string value )
		{
			gimmickData.firstTurn = StrToInt( value );
			if ( gimmickData.firstTurn < 0 )
			{
				gimmickData.firstTurn = 0;
				m_firstTurn.text = gimmickData.firstTurn.ToString();
			}
		}

		public void OnEndEdit_Turn( string value )
		{
			gimmickData.turn = StrToInt( value );
			// 最小値0
			if ( gimmickData.turn < 0 )
			{
				gimmickData.turn = 0;
				m_turn.text = gimmickData.turn.ToString();
			}
		}

		public void OnEndEdit_LifeTurn( string value )
		{
			gimmickData.lifeTurn = StrToInt( value );
			// 最小値0
			if ( gimmickData.lifeTurn < 0 )
			{
				gimmickData.lifeTurn = 0;
				m_lifeTurn.text = gimmickData.lifeTurn.ToString();
			}
		}

		/// <summary>
		/// Applies to the property selected in the dropdown. Sizes below 0.5 are raised, so "0.2"
		/// is stored as 0.5 and shown as "0.50".
		/// </summary>
		public void OnEndEdit_Size( string value )
		{
			gimmickData.gimmickProps[m_gimmickProps.value].size = StrToSingle( value );
			if ( gimmickData.gimmickProps[m_gimmickProps.value].size < 0.5f )
			{
				gimmickData.gimmickProps[m_gimmickProps.value].size = 0.5f;
				m_size.text = gimmickData.gimmickProps[m_gimmickProps.value].size.ToString( "0.00" );
			}
		}

		/// <summary>
		/// Parsed as an integer, so text such as "45.5" fails to parse and stores 0.
		/// </summary>
		public void OnEndEdit_Angle( string value )
		{
			gimmickData.gimmickProps[m_gimmickProps.value].angle = StrToInt( value );
		}

		/// <summary>
		/// Only reads the entry at the new index into the fields; nothing is written back to the
		/// data.
		/// </summary>
		public void OnValueChange_GimmickProp( int value )
		{
			m_angle.text = gimmickData.gimmickProps[value].angle.ToString();
			m_size.text = gimmickData.gimmickProps[value].size.ToString( "0.00" );
			m_setupPositionX.text = gimmickData.gimmickProps[value].setupPosition.x.ToString( "0.00" );
			m_setupPositionY.text = gimmickData.gimmickProps[value].setupPosition.y.ToString( "0.00" );
			m_isChild.isOn = gimmickData.gimmickProps[m_gimmickProps.value].isChild;
			m_syncToOwnerLife.isOn = gimmickData.gimmickProps[value].syncToOwnerLife;
		}

		public void OnClick_AddGimmickProp()
		{
			// The click is silently ignored once 20 entries exist.
			if ( gimmickData.gimmickProps.Count >= MAX_SETUP_COUNTS ) return;

			// Assigning the result to a Vector2 drops the world z and keeps only x and y.
			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );

			var newProp = new LevelFileData.GimmickProperty();
			newProp.setupPosition = pos;
			gimmickData.gimmickProps.Add( newProp );

			// Selects the new last entry so that its fields are shown at once.
			UpdateGimmickProps( gimmickData.gimmickProps.Count - 1 );
		}

		public void OnEndEdit_SetupPosition_X( string value )
		{
			// Prevents indexing into an empty list when this field is edited while no property
			// exists.
			if ( gimmickData.gimmickProps.Count == 0 )
			{
				return;
			}

			gimmickData.gimmickProps[m_gimmickProps.value].setupPosition.x = StrToSingle( value );
		}

		public void OnEndEdit_SetupPosition_Y( string value )
		{
			if ( gimmickData.gimmickProps.Count == 0 )
			{
				return;
			}

			gimmickData.gimmickProps[m_gimmickProps.value].setupPosition.y = StrToSingle( value );
		}

		/// <summary>
		/// Removes the selected entry and returns the selection to index 0. When the list becomes
		/// empty, UpdateGimmickProps hides the property panel.
		/// </summary>
		public void OnClick_DeleteGimmickProp()
		{
			if ( gimmickData.gimmickProps.Count == 0 ) return;

			gimmickData.gimmickProps.RemoveAt( m_gimmickProps.value );

			UpdateGimmickProps( 0 );
		}

		/// <summary>
		/// Moves the selected setup property to the edit cursor's position.
		/// </summary>
		public void OnClick_SetSetupPosition()
		{
			if ( gimmickData == null || gimmickData.gimmickProps.Count == 0 ) return;

			int value = m_gimmickProps.value;

			// For a child placement the cursor's world position is stored relative to the owner.
			if ( gimmickData.gimmickProps[value].isChild )
			{
				// OwnerのPosition
				Vector3 targetPos = SingletonMonoBehaviour<EnemyEditor>.Instance.GetTargetPosition();
				// For example, a cursor at world (3, 2) with the owner at (1, 1) stores (2, 1).
				Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position ) - targetPos;
				gimmickData.gimmickProps[value].setupPosition = pos;
				m_setupPositionX.text = gimmickData.gimmickProps[value].setupPosition.x.ToString( "0.00" );
				m_setupPositionY.text = gimmickData.gimmickProps[value].setupPosition.y.ToString( "0.00" );
			}
			else
			{
				// A non-child placement keeps the absolute world point.
				Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
				gimmickData.gimmickProps[value].setupPosition = pos;
				m_setupPositionX.text = gimmickData.gimmickProps[value].setupPosition.x.ToString( "0.00" );
				m_setupPositionY.text = gimmickData.gimmickProps[value].setupPosition.y.ToString( "0.00" );
			}
		}

		/// <summary>
		/// Stores the cursor position relative to the edited enemy: a cursor at world (4, 3) with
		/// the enemy at (1, 1) gives (3, 2).
		/// </summary>
		public void OnButtonClick_SetGimmickPosition()
		{
			if ( gimmickData == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null ) return;

			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
			pos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
			gimmickData.position = pos;

			m_position.inputX.text = gimmickData.position.x.ToString( "0.00" );
			m_position.inputY.text = gimmickData.position.y.ToString( "0.00" );
		}

		/// <summary>
		/// The counter position is also taken relative to the gimmick's own position. For example,
		/// cursor (5, 4), enemy (1, 1) and gimmick position (2, 0) give (4, 3) minus (2, 0), which
		/// is (2, 3).
		/// </summary>
		public void OnButtonClick_SetGimmickCounterPosition()
		{
			if ( gimmickData == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null ) return;

			Vector2 pos = Camera.main.ScreenToWorldPoint( SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position );
			pos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
			gimmickData.counterPosition = pos - gimmickData.position;

			m_counterPosition.inputX.text = gimmickData.counterPosition.x.ToString( "0.00" );
			m_counterPosition.inputY.text = gimmickData.counterPosition.y.ToString( "0.00" );
		}

		/// <summary>
		/// Both toggles write to the property currently selected in the dropdown.
		/// </summary>
		public void OnValueChange_IsChild( bool flag )
		{
			gimmickData.gimmickProps[m_gimmickProps.value].isChild = flag;
		}

		public void OnValueChange_SyncOwnerLife( bool flag )
		{
			gimmickData.gimmickProps[m_gimmickProps.value].syncToOwnerLife = flag;
		}

		/// <summary>
		/// Rebuild the setup property list and show the selected entry.
		/// </summary>
		private void UpdateGimmickProps( int value )
		{
			// Option labels are built from list indices, so after a deletion the remaining entries
			// are renumbered. The value argument must be a valid index whenever the list is not
			// empty.
			m_gimmickProps.ClearOptions();
			for ( int i = 0; i < gimmickData.gimmickProps.Count; i++ )
			{
				m_gimmickProps.options.Add( new Dropdown.OptionData
				{
					text = "配置設定[" + i.ToString() + "]",
				} );
			}
			m_gimmickProps.value = value;
			m_gimmickProps.RefreshShownValue();

			// The property panel is hidden while there is nothing to edit.
			m_gimmickPropPanel.SetActive( gimmickData.gimmickProps.Count != 0 );

			// Passes the whole gimmick to EditEnemyStatus on every rebuild, including when the
			// list is empty.
			m_editEnemyStatus.UpdateGimmickSetPoints( gimmickData );

			// The fields are refreshed only when there is an entry to read.
			if ( gimmickData.gimmickProps.Count > 0 )
			{
				m_size.text = gimmickData.gimmickProps[value].size.ToString();
				m_angle.text = gimmickData.gimmickProps[value].angle.ToString();
				m_setupPositionX.text = gimmickData.gimmickProps[value].setupPosition.x.ToString( "0.00" );
				m_setupPositionY.text = gimmickData.gimmickProps[value].setupPosition.y.ToString( "0.00" );
				m_isChild.isOn = gimmickData.gimmickProps[m_gimmickProps.value].isChild;
				m_syncToOwnerLife.isOn = gimmickData.gimmickProps[m_gimmickProps.value].syncToOwnerLife;
			}
		}

		/// <summary>
		/// Convert string to integer.
		/// </summary>
		private int StrToInt( string value )
		{
			// Empty input returns 0 directly. TryParse also yields 0 for non-numeric or
			// out-of-range text, so callers cannot tell a typed "0" from bad input.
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
			// float.TryParse without a culture argument uses the current culture's number format;
			// empty or unparsable text returns 0f.
			if ( value.Length == 0 )
			{
				return 0f;
			}
			return float.TryParse( value, out float result ) ? result : 0f;
		}

		/// <summary>
		/// Toggles the panel between open and closed.
		/// </summary>
		public void OnClose()
		{
			// The flag is flipped first, so the layout below and any later Reload use the new
			// state.
			gimmickData.foldout = !gimmickData.foldout;

			if ( gimmickData.foldout )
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
