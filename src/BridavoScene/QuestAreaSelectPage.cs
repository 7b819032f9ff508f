/*
 * Shows one button per quest area for the quest type chosen in GameMaster, reloading that type's
 * levels first. A click stores the area name and moves to quest selection. Story quests add no
 * buttons.
 */
using UnityEngine;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;
using MelmeRa.BridavoScene;
using MelmeRa.Manager;
using System.Collections.Generic;

namespace MelmeRa.BridavoScene
{
	public class QuestAreaSelectPage : PageBase
	{
		[SerializeField] private Transform m_itemParent = null;
		[SerializeField] private GameObject m_questAreaItemPrefab = null;

		protected override void Start()
		{
			base.Start();

			// Any other quest type leaves the page with no area buttons.
			switch(GameMaster.Instance.questType)
			{
				case QuestType.Normal:
					NormalQuest();
					break;
				case QuestType.Story:
					StoryQuest();
					break;
				case QuestType.Event:
					EventQuest();
					break;
				case QuestType.UserEdit:
					UserQuest();
					break;
			}
		}

		private void CreateQuestAreaItem(Dictionary<string, List<LevelManager.QuestInfo>> levelTags)
		{
			// クエストエリアのアイテムを作成
			foreach(var tag in levelTags)
			{
				GameObject obj = Instantiate(m_questAreaItemPrefab);
				QuestAreaItem item = obj.GetComponent<QuestAreaItem>();
				item.areaName = tag.Key;
				item.onClickCallback = OnClick;
				obj.transform.SetParent(m_itemParent, false);
			}
		}

		private void OnClick(QuestAreaItem item)
		{
			GameMaster.Instance.areaName = item.areaName;
			PageManager.Instance.PageChange("QuestSelectPage");
		}

		private void NormalQuest()
		{
			// Levels are reloaded before the area dictionary is read, so the buttons match the
			// current level data.
			LevelManager.Instance.ReloadNormalLevels();
			CreateQuestAreaItem( LevelManager.Instance.normalArea );
		}

		private void StoryQuest()
		{
		}

		private void EventQuest()
		{
			LevelManager.Instance.ReloadEventLevels();
			CreateQuestAreaItem( LevelManager.Instance.eventArea );
		}

		private void UserQuest()
		{
			LevelManager.Instance.ReloadUserLevels();
			CreateQuestAreaItem( LevelManager.Instance.userArea );
		}
	}
}
