/*
 * Home screen. On start it places the current team's character images into the slot parents and
 * shows the stats of slot 0, then refreshes the stats whenever the box slider moves. Each frame it
 * watches for Escape and, when no dialog is counted, asks whether to quit. A team slot holding the
 * string "0" is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    public class HomePage : PageBase
    {
        [SerializeField]
        Text                    m_characterName;
        [SerializeField]
        Text                    m_level;
        [SerializeField]
        Text                    m_power;
        [SerializeField, Space]
        RectTransform[]         m_imgParents;
        [SerializeField, Space]
        CharacterStatus         m_status;
        [SerializeField]
        SlideBox                m_boxSlider;
        [SerializeField]
        CharacterRank           m_rank;

        MasterDB                m_masterDB;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
            // ベーススタートを呼び出す
            base.Start();

            // Cached here because CharacterStatusUpdate, which also runs from the slider callback,
            // reads m_masterDB.
            m_masterDB = SingletonMonoBehaviour<MasterDB>.Instance;

            // チームIDからチームを作成
            var team = m_masterDB.GetTeam(m_masterDB.GetTeamID());

            // With no team nothing is placed. With a team, guidArray must have at least as many
            // entries as m_imgParents.
            if (team != null)
            {
                // キャラクターを画面に貼り付ける
                for (int i = 0; i < m_imgParents.Length; i++)
                {
                    // idが0じゃなければチームが登録されているのでそのボックスにあるGUIDからキャラクターを読み込む
                    if (team.guidArray[i] != "0")
                    {
                        // The slot holds a box GUID, and the box entry gives the character ID that
                        // names the image prefab. A missing entry or prefab leaves the slot
                        // without an image.
                        var data = m_masterDB.GetBoxCharacter(team.guidArray[i]);
                        if (data != null)
                        {
                            var prefab = Resources.Load<GameObject>("Prefab/Image/CharacterImage/" + data.ID);
                            if (prefab != null)
                            {
                                Instantiate(prefab, m_imgParents[i], false);
                            }
                        }
                    }
                }
            }

            // ステータスをセットする
            CharacterStatusUpdate(0);

            // The slider's index is used as the team slot, so slot 0 matches the status set just
            // above.
            m_boxSlider.onValueChangeCallback = () => 
            {
                SingletonMonoBehaviour<GameAudioManager>.Instance.scrollSE.Play();
                CharacterStatusUpdate(m_boxSlider.index); 
            };
        }

        /// <summary>
        /// Escape is acted on only while DialogBase.dialogCount is 0. This keeps the quit prompt
        /// from opening while another dialog is counted.
        /// </summary>
        protected override void Update()
        {
            // ダイアログが０だったら
            if (DialogBase.dialogCount == 0)
            {
                // もしも Escape キーが押されたら
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    ExitApplication();
                }
            }
        }

        /// <summary>
        /// アプリケーションを終了する
        /// </summary>
        void ExitApplication()
        {
            var textManager = TextManager.Instance;
            var dialogPrefab = Resources.Load<GameObject>("Prefab/Dlg/DialogBox");
            GameObject obj = GameObject.Instantiate(dialogPrefab, Vector3.zero, Quaternion.identity);
            DialogBox dlg = obj.GetComponent<DialogBox>();
            dlg.caption = textManager.GetText("Confirmation");
            dlg.message = textManager.GetText("DlgMessage1");
            dlg.leftButtonText = "OK";
            dlg.rightButtonText = "Cancel";
            // The callback is assigned, not added. Only the left OK button quits, and Cancel leads
            // to no action here.
            dlg.onButtonClickCallback = () =>
            {
                if (dlg.isLeftButton)
                {
                    Application.Quit();
                }
            };
        }

        /// <summary>
        /// Fills the status panel for the team slot at index slot. An absent team, an empty slot or
        /// a GUID missing from the box all reset the panel through InitStatus with ID -1 and level
        /// 1.
        /// </summary>
        void CharacterStatusUpdate(int slot)
        {
            TextManager textMgr = TextManager.Instance;

            var team = m_masterDB.GetTeam(m_masterDB.GetTeamID());

            if (team != null)
            {
                if (team.guidArray[slot] == "0")
                {
                    m_rank.SetRank(0);
                    m_characterName.text = string.Empty;
                    m_status.InitStatus(-1, 1, 0, 0, 0f, 0, 0, 0f);
                    m_level.text = string.Empty;
                    m_power.text = string.Empty;
                }
                else
                {
                    int life = 0;
                    int atk = 0;
                    float speed = 0f;

                    var charaData = m_masterDB.GetBoxCharacter(team.guidArray[slot]);
                    if (charaData != null)
                    {
                        var tableData = m_masterDB.GetCharacter(charaData.ID);
                        // Carriage returns and line feeds are removed so that a multi-line name
                        // fits the single name label.
                        m_characterName.text = tableData.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);

                        // キャラクターのステータスを見るのでキャラのレベルを考慮する
                        m_masterDB.CalcCharacterStatus(charaData.ID, charaData.level, ref life, ref atk, ref speed);

                        // CalcCharacterStatus gives the level-based base stats. The character's
                        // own add bonuses are passed to InitStatus separately.
                        m_status.InitStatus(charaData.ID, charaData.level, life, atk, speed, charaData.addLife, charaData.addAttack, charaData.addSpeed);

                        // 最大レベルかどうか確認
                        if (m_masterDB.IsLevelMax(charaData.ID, charaData.level))
                        {
                            m_level.text = "LvMax";
                        }
                        else
                        {
                            m_level.text = "Lv" + charaData.level.ToString();
                        }

                        // A luck of 3 shows as the localized Luck label followed by :3.
                        m_power.text = textMgr.GetText("Luck") + ":" + charaData.luck;

                        // ランクをセットする
                        m_rank.SetRank(tableData.Rank);
                    }
                    // なかったら初期化
                    else
                    {
                        m_rank.SetRank(0);
                        m_characterName.text = string.Empty;
                        m_status.InitStatus(-1, 1, 0, 0, 0f, 0, 0, 0f);
                        m_level.text = string.Empty;
                        m_power.text = string.Empty;
                    }
                }
            }
            // なかったら初期化
            else
            {
                m_rank.SetRank(0);
                m_status.InitStatus(-1, 1, 0, 0, 0f, 0, 0, 0f);
                m_level.text = string.Empty;
                m_power.text = string.Empty;
            }
        }
    }
}
