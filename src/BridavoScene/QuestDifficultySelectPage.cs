/*
 * Builds the list of difficulty entries for the quest chosen on the previous page and, on a click,
 * loads that entry's level data into GameMaster before moving on to team selection. Start picks
 * one of four LevelManager lists by GameMaster.questType. Each handler keeps only entries whose
 * title equals GameMaster.questName, sorted by ascending difficulty, and CreateQuestItem turns
 * them into buttons. Entries with prerequisite quests appear only once all of those quests are
 * cleared. A level comes either from a Resources asset passed through DecryptLevelData or from a
 * file on disk; a missing or unreadable file sends the player back to HomePage.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using System.Linq;
using System;
using System.IO;
using MelmeRa.UserLevelEditor;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// クエストの難易度を選択するページクラス
    /// </summary>
    public class QuestDifficultySelectPage : PageBase
    {
        /// <summary>
        /// Container the created quest items are parented under; with worldPositionStays false they
        /// keep their local layout relative to it.
        /// </summary>
        [SerializeField]private Transform m_itemParent;
        [SerializeField]private GameObject m_questItemPrefab;

        protected override void Start()
        {
            base.Start();

            // There is no default branch, so a quest type not listed here creates no items and the
            // page stays empty.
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
        /// **Normalクエストは難易度ごとにステージが存在**
        /// </summary>
        void NormalQuest()
        {
            List<LevelManager.LevelFilePath> levelDatas = SingletonMonoBehaviour<LevelManager>.Instance.normalLevelDatas;
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            // questName is set by QuestSelectPage when an area item is clicked. OrderBy is stable,
            // so entries with equal difficulty keep their list order. Example: entries for this
            // title with difficulty 2, 0 and 1 appear as 0, 1, 2.
            var questLevelDatas = levelDatas.Where(data => { return data.title == gm.questName; }).OrderBy(data => { return data.difficulty; });
            CreateQuestItem(questLevelDatas.ToList());
        }

        /// <summary>
        /// ストーリークエスト(シングルプレイ)を表示する
        /// Storyクエストは難易度ごとにステージが存在
        /// </summary>
        void StoryQuest()
        {
            List<LevelManager.LevelFilePath> levelDatas = SingletonMonoBehaviour<LevelManager>.Instance.storyLevelDatas;
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            var questLevelDatas = levelDatas.Where(data => { return data.title == gm.questName; }).OrderBy(data => { return data.difficulty; });
            CreateQuestItem(questLevelDatas.ToList());
        }

        /// <summary>
        /// イベントクエスト(シングルプレイ)を表示する
        /// Eventクエストは難易度ごとにステージが存在
        /// </summary>
        void EventQuest()
        {
            List<LevelManager.LevelFilePath> levelDatas = SingletonMonoBehaviour<LevelManager>.Instance.eventLevelDatas;
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            var questLevelDatas = levelDatas.Where(data => { return data.title == gm.questName; }).OrderBy(data => { return data.difficulty; });
            CreateQuestItem(questLevelDatas.ToList());
        }

        /// <summary>
        /// ユーザー編集クエスト(シングルプレイ)を表示する
        /// ユーザー編集クエストは難易度ごとにステージが存在
        /// </summary>
        void UserQuest()
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;

            List<LevelManager.LevelFilePath> levelDatas = SingletonMonoBehaviour<LevelManager>.Instance.userLevelDatas;
            // Same title filter and difficulty order as the other quest types, applied to the
            // user-made level list.
            var questLevelDatas = levelDatas.Where(data => { return data.title == gm.questName; }).OrderBy(data => { return data.difficulty; });
            CreateQuestItem(questLevelDatas.ToList());
        }

        /// <summary>
        /// 選択され引数で渡されたクエストに対するアイテムを生成する
        /// </summary>
        /// <param name="levelDatas"></param>
        void CreateQuestItem(List<LevelManager.LevelFilePath> levelDatas)
        {
            foreach (var levelData in levelDatas)
            {
                // An entry with no conditions is always shown; one with conditions is shown only
                // if every condition quest is cleared.
                if (levelData.conditions.Count > 0)
                {
                    //条件クエストがある
                    bool result = true;

                    foreach (var cond in levelData.conditions)
                    {
                        var state = SingletonMonoBehaviour<MasterDB>.Instance.GetQuestState(cond);

                        // A condition quest with no saved state counts as not cleared. Example:
                        // with conditions A and B, where A is cleared and B has no state, the
                        // entry is hidden and the loop stops at B.
                        if (state == null || state.clear == false)
                        {
                            //条件クエストがクリアされていない
                            result = false;
                            break;
                        }
                    }

                    if (result)
                    {
                        //条件クエストのクリア済
                        GameObject itemObj = Instantiate(m_questItemPrefab);
                        QuestItem item = itemObj.GetComponent<QuestItem>();
                        item.SetQuest(levelData);
                        // The listener receives the clicked item, and OnQuestItemClick reads its
                        // levelFilePath.
                        item.onQuestItemClick.AddListener(OnQuestItemClick);
                        itemObj.transform.SetParent(m_itemParent, worldPositionStays:false);
                    }
                }
                else
                {
                    GameObject itemObj = Instantiate(m_questItemPrefab);
                    QuestItem item = itemObj.GetComponent<QuestItem>();
                    item.SetQuest(levelData);
                    item.onQuestItemClick.AddListener(OnQuestItemClick);
                    itemObj.transform.SetParent(m_itemParent, worldPositionStays: false);
                }
            }
        }

        /// <summary>
        /// クエストアイテムがクリックされた時に呼ばれる
        /// </summary>
        /// <param name="item"></param>
        void OnQuestItemClick(QuestItem item)
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;

            // Resource levels are loaded as a TextAsset by path and decrypted; any other level is
            // read from a file path with LevelEditor.Load.
            if (item.levelFilePath.isResource)
            {
                TextAsset data = Resources.Load(item.levelFilePath.pathName) as TextAsset;
                gm.levelData = LevelManager.DecryptLevelData(data);
            }
            else
            {
                if (File.Exists(item.levelFilePath.pathName))
                {
                    try
                    {
                        // Any exception while loading is treated as an unusable file. The return
                        // skips the TeamSelectPage change below.
                        gm.levelData = LevelEditor.Load(item.levelFilePath.pathName);
                    }
                    catch(Exception)
                    {
                        //ファイルが壊れている
                        SingletonMonoBehaviour<PageManager>.Instance.PageChange("HomePage");
                        return;
                    }
                }
                else
                {
                    //ファイルがない
                    SingletonMonoBehaviour<PageManager>.Instance.PageChange("HomePage");
                    return;
                }
            }
            // TeamSelectPage reads gm.levelData for its title and its rank check.
            SingletonMonoBehaviour<PageManager>.Instance.PageChange("TeamSelectPage");
        }
    }
}
