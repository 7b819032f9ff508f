/*
 * Lists the quests in the area chosen earlier and passes the chosen quest's name on to the
 * difficulty page. Start picks the LevelManager area table for GameMaster.questType and looks up
 * GameMaster.areaName in it. CreateQuestNameItem then makes one QuestAreaItem per QuestInfo.
 * Clicking an item stores its name in GameMaster.questName, which QuestDifficultySelectPage
 * matches against level titles.
 */
using UnityEngine;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using System.Collections.Generic;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// クエストのエリアを選択するページクラス
    /// </summary>
    public class QuestSelectPage : PageBase
    {
        // Hierarchy上のオブジェクトを紐付け
        [SerializeField] private Transform m_itemParent;

        // Project上で作成したプレハブを紐付け
        [SerializeField] private GameObject m_questAreaItemPrefab;

        protected override void Start()
        {
            base.Start();

            // With no default branch, any other quest type leaves the list empty.
            switch (SingletonMonoBehaviour<GameMaster>.Instance.questType)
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

        /// <summary>
        /// 通常クエスト(シングルプレイ)を表示する
        /// </summary>
        void NormalQuest()
        {
            // areaName must already be a key of the chosen area table; it is looked up here
            // without a check.
            CreateQuestNameItem(SingletonMonoBehaviour<LevelManager>.Instance.normalArea[SingletonMonoBehaviour<GameMaster>.Instance.areaName]);
        }

        /// <summary>
        /// ストーリークエスト(シングルプレイ)を表示する
        /// </summary>
        void StoryQuest()
        {
            CreateQuestNameItem(SingletonMonoBehaviour<LevelManager>.Instance.storyArea[SingletonMonoBehaviour<GameMaster>.Instance.areaName]);
        }

        /// <summary>
        /// イベントクエスト(シングルプレイ)を表示する
        /// </summary>
        void EventQuest()
        {
            CreateQuestNameItem(SingletonMonoBehaviour<LevelManager>.Instance.eventArea[SingletonMonoBehaviour<GameMaster>.Instance.areaName]);
        }

        /// <summary>
        /// ユーザー編集クエスト(シングルプレイ)を表示する
        /// </summary>
        void UserQuest()
        {
            CreateQuestNameItem(SingletonMonoBehaviour<LevelManager>.Instance.userArea[SingletonMonoBehaviour<GameMaster>.Instance.areaName]);
        }

        /// <summary>
        /// 引数で渡されたエリア名のためのアイテムを作成します
        /// </summary>
        /// <param name="names"></param>
        void CreateQuestNameItem(List<LevelManager.QuestInfo> names)
        {
            for (int i = 0; i < names.Count; i++)
            {
                GameObject itemObj = Instantiate(m_questAreaItemPrefab);
                QuestAreaItem item = itemObj.GetComponent<QuestAreaItem>();
                // The item's areaName field carries the QuestInfo name, and OnQuestItemClick
                // copies it into questName.
                item.areaName = names[i].name;
                // The callback is assigned rather than added, so it replaces any earlier one on
                // the item.
                item.onClickCallback = OnQuestItemClick;
                itemObj.transform.SetParent(m_itemParent, worldPositionStays: false);
            }
        }

        /// <summary>
        /// アイテムがクリックされた時に呼ばれる
        /// </summary>
        /// <param name="item"></param>
        void OnQuestItemClick(QuestAreaItem item)
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            gm.questName = item.areaName;
            SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestDifficultySelectPage");
        }
    }
}
