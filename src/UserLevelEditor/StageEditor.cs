/*
 * Keeps the stage rows in step with LevelEditor's levelData.stages and tracks which stage is being
 * edited. Reload destroys every row and creates one per stage, hooking each row's click, delete
 * and duplicate events back here. Adding, deleting and duplicating all change the list and then
 * call Reload. The selected position m_index survives reloads, so editStage becomes whatever stage
 * sits at that index afterwards, clamped to the last stage when the list shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MelmeRa.UserLevelEditor
{
	public class StageEditor : SingletonMonoBehaviour<StageEditor>
	{
		#region public field.
		public LevelFileData.Stage editStage { get; set; }
		public int stageIndex { get { return m_index; } }
		#endregion

		#region private field.
		private int m_index = 0;
		private StageItem m_oldSelectItem;
		#endregion

		#region serialize field.

		/// <summary>
		/// Shared limit for adding and duplicating stages, also used by SettingEditor to size its
		/// boss-stage list.
		/// </summary>
		public const int MAX_STAGES = 20;

		[SerializeField]
		GameObject m_stageItemParent = null;
		
		[SerializeField]
		GameObject m_stageItemPrefab = null;

		[Space]
		[SerializeField]
		Color m_selectColor = new Color(1, 0.8f, 0.3f, 1);

		[SerializeField]
		Color m_normalColor = new Color(0.8f, 0.8f, 0.8f, 1);
		#endregion

		#region private method.

		/// <summary>
		/// 初期化.
		/// </summary>
		void Start()
		{
		}

		/// <summary>
		/// 有効時に再読み込み.
		/// </summary>
		private void OnEnable()
		{
			if (SingletonMonoBehaviour<LevelEditor>.Instance == null) return;
			Reload();
		}

		#endregion

		#region UI method.

		/// <summary>
		/// ステージ情報追加ボタンが押された時の処理.
		/// </summary>
		public void OnAddStage()
		{
			var data = SingletonMonoBehaviour<LevelEditor>.Instance.levelData;
			if (MAX_STAGES <= data.stages.Count)
			{
				SingletonMonoBehaviour<LevelEditor>.Instance.CountOutOfRangeMessage();
				return;
			}

			data.stages.Add(new LevelFileData.Stage());
			Reload();
		}

		/// <summary>
		/// ステージフォルダを再作成.
		/// </summary>
		public void Reload()
		{
			var data = SingletonMonoBehaviour<LevelEditor>.Instance.levelData;
			// Nothing is rebuilt until level data exists.
			if (data == null) return;

			// 初期化.
			foreach (Transform item in m_stageItemParent.transform)
			{
				Destroy(item.gameObject);
			}

			// 再作成.
			for (int i = 0; i < data.stages.Count; i++)
			{
				GameObject obj = Instantiate(m_stageItemPrefab, m_stageItemParent.transform, false);

				StageItem item = obj.GetComponent<StageItem>();
				item.stage = data.stages[i];
				item.stageText.text = "ステージ[" + i + "]";
				item.onDelete.AddListener(OnDelete);
				item.onDuplicate.AddListener(OnDuplicate);
				item.onClick.AddListener(OnClick);

				// 色を戻す.
				item.image.color = m_normalColor;

				// ステージのフォルダ番号を設定.
				item.index = i;
				// The row at the remembered index becomes selected again, since every row is new
				// after a reload.
				if(m_index == i)
				{
					// アクティブ色を設定.
					m_oldSelectItem = item;
					this.editStage = item.stage;
					item.image.color = m_selectColor;
				}
			}

			// With no stages nothing is selected, but m_index keeps its value for the next Reload.
			if (data.stages.Count == 0)
			{
				this.editStage = null;
			}
			else if (data.stages.Count - 1 < m_index)
			{
				// For example, with three stages and index 2 selected, deleting one clamps the
				// index to 1, so the new last stage is edited.
				m_index = data.stages.Count - 1;
				this.editStage = data.stages[m_index];
				// The old rows are destroyed at the end of the frame, so the last child is the new last row.
				m_oldSelectItem = m_stageItemParent.transform.GetChild(m_stageItemParent.transform.childCount - 1).GetComponent<StageItem>();
				m_oldSelectItem.image.color = m_selectColor;
			}
		}
		
		/// <summary>
		/// 選択状態.
		/// </summary>
		/// <param name="item"></param>
		public void OnClick(StageItem item)
		{
			if (m_oldSelectItem != null)
			{
				m_oldSelectItem.image.color = m_normalColor;
			}

			m_oldSelectItem = item;
			this.editStage = item.stage;
			item.image.color = m_selectColor;
			m_index = item.index;

			// Unity null check: the enemy editor is refreshed only when one exists.
			if(EnemyEditor.Instance)
			{
				EnemyEditor.Instance.UpdateEditEnemy();
			}
		}

		/// <summary>
		/// 削除ボタン.
		/// </summary>
		/// <param name="item"></param>
		public void OnDelete(StageItem item)
		{
			// Cleared so a removed stage is not left as editStage. Reload then picks the stage now
			// at m_index, so deleting stage 0 while 1 is selected moves editing to the former
			// stage 2.
			if (item.stage == this.editStage) this.editStage = null;

			var data = SingletonMonoBehaviour<LevelEditor>.Instance.levelData;
			data.stages.Remove(item.stage);
			Reload();
		}

		/// <summary>
		/// コピー.
		/// </summary>
		/// <param name="item"></param>
		public void OnDuplicate(StageItem item)
		{
			var data = SingletonMonoBehaviour<LevelEditor>.Instance.levelData;

			if (MAX_STAGES <= data.stages.Count)
			{
				SingletonMonoBehaviour<LevelEditor>.Instance.CountOutOfRangeMessage();
				return;
			}

			// The copy goes to the end of the list, not next to its source, and the selected index
			// stays the same.
			data.stages.Add(item.stage.Clone());
			Reload();
		}

		#endregion
	}
}
