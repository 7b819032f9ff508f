/*
 * Records which kind of quest the player picked in GameMaster.questType and then moves to
 * QuestAreaSelectPage. Each of the four button handlers sets one QuestType value that the later
 * quest and difficulty pages switch on, so the type is set before the page change. In both single
 * and multiplayer mode, each handler goes to the same page.
 */
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// クエストの種類を選択するページクラス
    /// </summary>
    public class QuestTypeSelect : PageBase
    {
        /// <summary>
        /// 通常クエストボタンが押された時に呼ばれる
        /// </summary>
        public void OnNormalQuestButton()
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            // QuestSelectPage and QuestDifficultySelectPage read this value in their Start to
            // choose which level lists to show.
            gm.questType = QuestType.Normal;

            // Both branches request QuestAreaSelectPage, so isMultiPlay does not change the
            // destination here.
            if (gm.isMultiPlay)
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
            else
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
        }

        /// <summary>
        /// ストーリークエストボタンが押された時に呼ばれる
        /// </summary>
        public void OnStoryQuestButton()
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            gm.questType = QuestType.Story;

            if (gm.isMultiPlay)
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
            else
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
        }

        /// <summary>
        /// イベントクエストボタンがタップされた時に呼ばれる
        /// </summary>
        public void OnEventQuestButton()
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            gm.questType = QuestType.Event;

            if (gm.isMultiPlay)
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
            else
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
        }

        /// <summary>
        /// ユーザー編集クエストがタップされた時に呼ばれる
        /// </summary>
        public void OnUserEditQuestButton()
        {
            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            // UserEdit makes the later pages use the user-made area and level lists.
            gm.questType = QuestType.UserEdit;

            if (gm.isMultiPlay)
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
            else
            {
                SingletonMonoBehaviour<PageManager>.Instance.PageChange("QuestAreaSelectPage");
            }
        }
    }
}
