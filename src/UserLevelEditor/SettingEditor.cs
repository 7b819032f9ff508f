/*
 * Binds the level settings panel to LevelEditor.Instance. Reload copies three kinds of values into
 * the controls: the shared levelData, the editor's grid and edit flags, and the marker visibility
 * flags held by the EditEnemyStatus reference. Each OnValueChange_ or OnEndEdit_ handler writes
 * one control's value back. Start needs LevelEditor and MasterDB to exist, since it fills the
 * boss-stage and stage dropdowns before the first Reload sets their values. OnEnable repeats
 * Reload so the panel shows data changed while it was hidden. The condition list is rebuilt from
 * levelData.conditions on every reload, add or delete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.THStrike;
using GameMath = MelmeRa.THStrike.GameMath;

namespace MelmeRa.UserLevelEditor
{
	public class SettingEditor : SingletonMonoBehaviour<SettingEditor>
	{
		#region public field.

		#endregion
		
		#region private field.

		#endregion

		#region serialize field.
		
		[SerializeField]
		Dropdown m_stageID = null;

		[SerializeField]
		Dropdown m_maxRank = null;

		[SerializeField]
		Dropdown m_startBossStage = null;

		[SerializeField]
		Dropdown m_difficulty = null;

		[SerializeField]
		Dropdown m_stageBGM = null;

		[SerializeField]
		Dropdown m_bossBGM = null;

		[SerializeField]
		InputField m_speedClearTurn = null;

		[SerializeField]
		InputField m_attributePower = null;
		
		[SerializeField]
		InputField m_guid = null;
		
		[SerializeField]
		InputField m_sort = null;
		
		[SerializeField]
		Dropdown m_gridSize = null;

		[SerializeField]
		Toggle m_editLock = null;

		[SerializeField]
		Toggle m_gridSnap = null;
		
		[SerializeField]
		Toggle m_directEdit = null;
		
		[SerializeField]
		Toggle m_showWeakPoints = null;
		
		[SerializeField]
		Toggle m_showWeaponPoints = null;
		
		[SerializeField]
		Toggle m_showMovePoints = null;

		[SerializeField]
		Toggle m_showGimmickPoints = null;

		[SerializeField]
		Toggle m_showGimmickSetPoints = null;

		[Space]
		[SerializeField]
		EditEnemyStatus m_editEnemyStatus = null;

		[Space]
		[SerializeField]
		Transform m_conditionItemParent = null;

		[SerializeField]
		GameObject m_conditionItemTemp = null;

		#endregion

		#region editor method.
		
		/// <summary>
		/// 初期化.
		/// </summary>
		void Start()
		{
			// ボスステージのドロップダウンリスト追加.
			m_startBossStage.ClearOptions();
			// One option per stage slot, so the option index equals bossStageIdx; with MAX_STAGES
			// at 20 the choices run from index 0 to 19.
			for (int i = 0; i < StageEditor.MAX_STAGES; i++)
			{
				m_startBossStage.options.Add(new Dropdown.OptionData
				{
					text = "ステージ[" + i + "]",
				});
			}
			// Set only after the options exist, because the Dropdown clamps its value to the
			// current option range.
			m_startBossStage.value = LevelEditor.Instance.levelData.bossStageIdx;
			// RefreshShownValue updates the caption, since options were added straight to the
			// list.
			m_startBossStage.RefreshShownValue();

			// ステージ選択リスト追加.
			m_stageID.ClearOptions();
			// Options follow the order GetStages returns, so stageID is read and written as a
			// position in that list.
			List<StageTable> stages = MasterDB.Instance.GetStages();
			for (int i = 0; i < stages.Count; ++i)
			{
				m_stageID.options.Add(new Dropdown.OptionData
				{
					text = stages[i].Name,
				});
			}
			m_stageID.value = LevelEditor.Instance.levelData.stageID;
			m_stageID.RefreshShownValue();

			// 各要素の読み込み.
			Reload();
		}

		/// <summary>
		/// 各要素を現在の設定情報で更新.
		/// </summary>
		public void Reload()
		{
			// Dropdown values are indices, so levelData holds difficulty, maxRank and the BGM
			// choices as positions in each dropdown's options.
			m_stageID.value		= LevelEditor.Instance.levelData.stageID;
			m_difficulty.value	= LevelEditor.Instance.levelData.difficulty;
			m_maxRank.value		= LevelEditor.Instance.levelData.maxRank;
			m_startBossStage.value	= LevelEditor.Instance.levelData.bossStageIdx;

			m_speedClearTurn.text	= LevelEditor.Instance.levelData.speedClearTurn.ToString();
			// Two decimals, so an attributePower of 1.5 shows as 1.50; formatting uses the current
			// culture, as StrToSingle does when reading it back.
			m_attributePower.text	= LevelEditor.Instance.levelData.attributePower.ToString("0.00");

			// gridSizeIdx is the dropdown index that OnValueChange_GridSize maps to a grid size.
			m_gridSize.value = LevelEditor.Instance.gridSizeIdx;

			m_gridSnap.isOn		= LevelEditor.Instance.gridSnap;
			m_directEdit.isOn	= LevelEditor.Instance.directEdit;

			// These flags are read from the EditEnemyStatus component, not from levelData.
			m_showGimmickPoints.isOn	= m_editEnemyStatus.showGimmickPoints;
			m_showGimmickSetPoints.isOn = m_editEnemyStatus.showGimmickSetPoints;
			m_showMovePoints.isOn		= m_editEnemyStatus.showMovePoints;
			m_showWeakPoints.isOn		= m_editEnemyStatus.showWeakPoints;
			m_showWeaponPoints.isOn		= m_editEnemyStatus.showWeaponPoints;

			m_bossBGM.value		= LevelEditor.Instance.levelData.bossBGM;
			m_stageBGM.value	= LevelEditor.Instance.levelData.stageBGM;

			m_guid.text = LevelEditor.Instance.levelData.GUID;
			m_editLock.isOn = LevelEditor.Instance.levelData.editLock;
			m_sort.text = LevelEditor.Instance.levelData.sort.ToString();

			// Condition rows are recreated on every Reload, so each row's index matches the
			// current list.
			UpdateConditionList();
		}

		/// <summary>
		/// 有効化時に再読み込み.
		/// </summary>
		void OnEnable()
		{
			// Unity's null check skips the reload while no LevelEditor exists yet.
			if(LevelEditor.Instance) Reload();
		}

		#endregion

		#region condition method.

		/// <summary>
		/// 達成条件リスト更新.
		/// </summary>
		void UpdateConditionList()
		{
			// 一度全部削除.
			foreach (Transform item in m_conditionItemParent.transform)
			{
				// The template lives under the same parent and is kept for the next rebuild.
				if (item.gameObject == m_conditionItemTemp) continue;
				// Destroy takes effect at the end of the frame, so the old rows stay in the
				// hierarchy beside the new ones until then.
				Destroy(item.gameObject);
			}

			// ゲーム内の条件項目作成.
			for (int i = 0; i < LevelEditor.Instance.levelData.conditions.Count; i++)
			{
				var obj = Instantiate(m_conditionItemTemp, m_conditionItemParent, false);
				// Activated here because the clone copies the template's active state.
				obj.SetActive(true);

				var item = obj.GetComponent<ConditionItem>();
				item.guidInputField.text = LevelEditor.Instance.levelData.conditions[i];
				// The row is given its position in conditions and the levelData it belongs to.
				item.index = i;
				item.levelData = LevelEditor.Instance.levelData;
			}
		}

		/// <summary>
		/// 達成条件追加.
		/// </summary>
		public void OnClick_AddCondition()
		{	
			// Caps the list at 10 conditions; further presses change nothing.
			if (LevelEditor.Instance.levelData.conditions.Count >= 10) return;
			// New entries start as placeholder text, to be replaced with an identifier in the
			// row's input field.
			LevelEditor.Instance.levelData.conditions.Add("識別IDをここにコピペ");
			UpdateConditionList();
		}

		/// <summary>
		/// 達成条件削除.
		/// </summary>
		public void OnClick_DeleteCondition()
		{
			if (LevelEditor.Instance.levelData.conditions.Count == 0) return;
			// Always removes the last condition; an empty list is left as it is.
			LevelEditor.Instance.levelData.conditions.RemoveAt(LevelEditor.Instance.levelData.conditions.Count - 1);
			UpdateConditionList();
		}

		#endregion

		#region UI method.

		/// <summary>
		/// GUID生成.
		/// </summary>
		public void OnGUID_Gen()
		{
			// Guid.ToString() gives the 36-character hyphenated form. The field is set by hand
			// because assigning the property does not update the UI.
			LevelEditor.Instance.levelData.GUID = System.Guid.NewGuid().ToString();
			m_guid.text = LevelEditor.Instance.levelData.GUID;
		}

		/// <summary>
		/// ソート値の更新終了.
		/// </summary>
		/// <param name="value"></param>
		public void OnEndEdit_Sort(string value)
		{
			// An empty field, or text that is not a number, stores 0.
			LevelEditor.Instance.levelData.sort = StrToInt(value);
		}
		
		/// <summary>
		/// GUIDの更新終了.
		/// </summary>
		/// <param name="value"></param>
		public void OnEndEdit_GUID(string value)
		{
			// Stored exactly as typed, with no format check.
			LevelEditor.Instance.levelData.GUID = value;
		}

		/// <summary>
		/// 背景変更,.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_StageID(int value)
		{
			// value is the dropdown index, a position in the MasterDB stage list.
			LevelEditor.Instance.levelData.stageID = value;
			// Changing the stage also swaps the editor background.
			LevelEditor.Instance.ChangeBackgroundImage(value);
		}

		/// <summary>
		/// 難易度変更.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_Difficulty(int value)
		{
			LevelEditor.Instance.levelData.difficulty = value;
		}

		public void OnValueChange_StageBGM(int value)
		{
			LevelEditor.Instance.levelData.stageBGM = value;
		}

		public void OnValueChange_BossBGM(int value)
		{
			LevelEditor.Instance.levelData.bossBGM = value;
		}

		/// <summary>
		/// 最大ランク変更.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_MaxRank(int value)
		{
			LevelEditor.Instance.levelData.maxRank = value;
		}

		/// <summary>
		/// ボスステージ番号変更.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_StartBossStage(int value)
		{
			LevelEditor.Instance.levelData.bossStageIdx = value;
		}

		/// <summary>
		/// スピード討伐のターン数更新.
		/// </summary>
		/// <param name="value"></param>
		public void OnEndEdit_SpeedClearTurn(string value)
		{
			// 0 also results from empty or unparsable text, and negative numbers are stored as
			// typed.
			LevelEditor.Instance.levelData.speedClearTurn = StrToInt(value);
		}

		/// <summary>
		/// 属性パワーを更新.
		/// </summary>
		/// <param name="value"></param>
		public void OnEndEdit_AttributePower(string value)
		{
			LevelEditor.Instance.levelData.attributePower = StrToSingle(value);
		}

		/// <summary>
		/// グリッドのサイズ変更.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_GridSize(int value)
		{
			int[] gridSizes = new int[] { 32, 64, 128, 256 };
			// Index 0 to 3 maps to 32, 64, 128 or 256, so index 2 gives 128; any other index
			// throws, so the dropdown's options must stay within these four.
			int size = gridSizes[value];
			LevelEditor.Instance.gridSizeIdx = value;
			LevelEditor.Instance.gridSize = size;
			// The grid is rebuilt at once with the new size; the other arguments are fixed.
			LevelEditor.Instance.CreateGrid(35, 35, size, 60, 0);
		}

		/// <summary>
		/// モブ等以外を編集不可/可能に変更.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_EditLock(bool value)
		{
			LevelEditor.Instance.levelData.editLock = value;
		}

		/// <summary>
		/// 配置をグリッドにスナップする設定.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_GridSnap(bool value)
		{
			LevelEditor.Instance.gridSnap = value;
		}

		/// <summary>
		/// 数値直接入力で配置を行うか.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_DirectEdit(bool value)
		{
			LevelEditor.Instance.directEdit = value;
		}

		/// <summary>
		/// ギミック射出点を表示するか.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_ShowGimmickPoints(bool value)
		{
			// These toggle handlers only set EditEnemyStatus flags.
			m_editEnemyStatus.showGimmickPoints = value;
		}

		/// <summary>
		/// 配置済みのギミックを表示するか.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_ShowGimmickSetPoints(bool value)
		{
			m_editEnemyStatus.showGimmickSetPoints = value;
		}

		/// <summary>
		/// 弱点を表示するか.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_ShowWeakPoints(bool value)
		{
			m_editEnemyStatus.showWeakPoints = value;
		}

		/// <summary>
		/// 移動ポイントを表示するか.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_ShowMovePoints(bool value)
		{
			m_editEnemyStatus.showMovePoints = value;
		}

		/// <summary>
		/// 射出点を表示するか.
		/// </summary>
		/// <param name="value"></param>
		public void OnValueChange_ShowWeaponPoints(bool value)
		{
			m_editEnemyStatus.showWeaponPoints = value;
		}

		public void OnClick_CalcDifficulty()
		{
			string levelName = "普通";
			// Bands are tested from the top down and the first threshold reached wins: 100, 90,
			// 80, 70, 50, 30, and below 30 the easiest label. For example, 75 falls in the 70 band
			// and 49 in the 30 band.
			var level = GameMath.StageEvaluation(LevelEditor.Instance.levelData);

			if (level >= 100)
			{
				levelName = "超凄く難しい";
			}
			else if (level >= 90)
			{
				levelName = "物凄く難しい";
			}
			else if (level >= 80)
			{
				levelName = "凄く難しい";
			}
			else if (level >= 70)
			{
				levelName = "難しい";
			}
			else if (level >= 50)
			{
				levelName = "普通";
			}
			else if (level >= 30)
			{
				levelName = "簡単";
			}
			else
			{
				levelName = "すごく簡単";
			}

			// The dialog shows the label and the raw score, with only the left button, labelled
			// OK.
			var dialog = LevelEditor.Instance.CreateDialog();
			dialog.caption = "結果";
			dialog.message = "難易度 : " + levelName + "/" + level + "点";
			dialog.leftButtonText = "OK";
			dialog.rightButtonEnable = false;
		}
		
		#endregion

		#region private method.

		/// <summary>
		/// An empty string, or text that is not a number, gives 0.
		/// </summary>
		private int StrToInt(string value)
		{
			// Text outside the int range also fails TryParse and gives 0, for example 3000000000.
			if (value.Length == 0) return 0;
			return int.TryParse(value, out int result) ? result : 0;
		}

		/// <summary>
		/// An empty string, or text that is not a number, gives 0; the current culture is used.
		/// </summary>
		private float StrToSingle(string value)
		{
			if (value.Length == 0) return 0;
			return float.TryParse(value, out float result) ? result : 0f;
		}

		#endregion
	}
}
