/*
 * Shows the chosen quest and decides where the player goes after picking a team. Start writes the
 * quest title with its difficulty name and sets the return page according to play mode and role.
 * The OK handler checks the current MasterDB team. No character may exceed the level's maxRank +
 * 1, and four members are needed; otherwise an error dialog appears and nothing else happens. On
 * success a multiplayer client goes to ConnectPage, a host goes to MultiRoomPage, and single play
 * loads the NowLoading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// チームを選択するページクラス
    /// </summary>
    public class TeamSelectPage : PageBase
    {
        [SerializeField]private Text m_questTitle;
        [SerializeField]private GameObject m_dialogPrefab;

        protected override void Start()
        {
            base.Start();

            var gm = SingletonMonoBehaviour<GameMaster>.Instance;

            // Difficulty is cast from the stored integer for display, so it must be a defined enum
            // value to show a name. A joining client has chosen no quest, so it has no levelData.
            if (gm.levelData != null) m_questTitle.text = gm.levelData.title + "[" + ((Difficulty)gm.levelData.difficulty).ToString() + "]";

            //マルチプレイ時は一つ前のページが選択したい項(MultiPlayの内容)とは別になる
            if (gm.isMultiPlay)
            {
                if (gm.isClient)
                {
                    //ClientはMultiPlaySelectPageに戻る
                    returnPageName = "MultiPlaySelectPage";
                }
                else
                {
                    //HostはQuestSelectPageに戻る
                    returnPageName = "QuestSelectPage";
                }
            }
            else
            {
                //シングルプレイ時はQuestSelectPageに戻る
                returnPageName = "QuestSelectPage";
            }
        }

        #region Callback

        public void OnOkButtonClick()
        {
            //戦闘メンバーに4キャラ以上入っているかチェック用
            int memberCount = 0;

            var gm = SingletonMonoBehaviour<GameMaster>.Instance;
            TextManager textMng = TextManager.Instance;

            // Only the first four slots of the current team are checked, and the team is fetched
            // again on each pass.
            for (int i = 0; i < 4; i++)
            {
                //チームメンバーID取得
                TeamID id = SingletonMonoBehaviour<MasterDB>.Instance.GetTeam(SingletonMonoBehaviour<MasterDB>.Instance.GetTeamID());

                // A slot counts as filled when its guid is non-null and non-empty.
                if (id.guidArray[i] != null && id.guidArray[i].Length > 0)
                {
                    memberCount++;
                }

                CharacterData user = SingletonMonoBehaviour<MasterDB>.Instance.GetBoxCharacter(id.guidArray[i]);
                // The loop stops at the first slot whose box character lookup returns null. Later
                // slots are then neither counted nor rank-checked, and memberCount stays under 4.
                if (user == null) break;

                CharacterTable userTable = SingletonMonoBehaviour<MasterDB>.Instance.GetCharacter(user.ID);

                //越えていたら、ダイアログ表示
                if (gm.levelData != null && userTable.Rank > gm.levelData.maxRank + 1)
                {
                    // Example: with maxRank 3, a rank 5 character is rejected and 5 (maxRank + 2)
                    // is put into DlgMessage38. Without levelData, no rank check is made.
                    GameObject dlg = Instantiate(m_dialogPrefab);
                    DialogBox dialog = dlg.GetComponent<DialogBox>();

                    dialog.message = string.Format(textMng.GetText("DlgMessage38"), gm.levelData.maxRank + 2);
                    dialog.caption = textMng.GetText("Error");
                    dialog.leftButtonText = "OK";
                    dialog.rightButtonEnable = false;

                    // The dialog has only an OK button, and returning leaves the player on this
                    // page.
                    return;
                }
            }

            // Fewer than four filled slots shows DlgMessage24 instead and stops here.
            if (memberCount < 4)
            {
                GameObject dlg = Instantiate(m_dialogPrefab);
                DialogBox dialog = dlg.GetComponent<DialogBox>();
                dialog.message = textMng.GetText("DlgMessage24");
                dialog.caption = textMng.GetText("Error");
                dialog.leftButtonText = "OK";
                dialog.rightButtonEnable = false;
                return;
            }


            if (gm.isMultiPlay)
            {
                //クライアント
                if (gm.isClient)
                {
                    SingletonMonoBehaviour<PageManager>.Instance.PageChange("ConnectPage");
                }
                else
                {
                    SingletonMonoBehaviour<PageManager>.Instance.PageChange("MultiRoomPage");
                }
            }
            else
            {
                // Single play leaves the page system and loads a separate scene.
                SceneManager.LoadScene("NowLoading");
            }
        }

        public void OnCancelButtonClick()
        {
            OnReturnPage();
        }

        #endregion
    }
}
