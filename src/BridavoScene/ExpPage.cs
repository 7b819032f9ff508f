/*
 * Runs the screen where one owned character gains experience by consuming other characters as
 * material. The player picks a target through OnTargetBoxClick and materials through
 * OnMaterialBoxClick, and OnOkButton copies the shared CharacterBox selection into the
 * MaterialBox; each change refreshes the level preview, status, price and luck text. OnStartButton
 * checks box size, selection, coins and high-rank materials, then ExpStart rolls a success grade,
 * levels the target up through MasterDB, spends coins, deletes unlocked materials, updates the
 * target cell and saves. The CharacterBox singleton is shared with other pages, so Start and
 * OnDestroy reset its selection and interactivity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    public class ExpPage : PageBase {
        /// <summary>
        /// Coin cost per material; UpdatePrice multiplies it by the target's stored level and luck.
        /// </summary>
        public const int EXP_PRICE = 100;
        private const int RANK_1 = 1;
        private const int RANK_2 = 2;
        private const int RANK_3 = 3;
        private const int RANK_4 = 4;
        private const int RANK_5 = 5;
        private const int RANK_6 = 6;

        /// <summary>
        /// Upper bound on selected materials, enforced in the material-selection click handler.
        /// </summary>
        private const int MAX_SELECT_COUNT = 10;
        /// <summary>
        /// Percent chances for the Ultra and Super grades, passed to DetectFromPercent in ExpStart.
        /// </summary>
        private const int PERCENT_ULTRA = 10;
        private const int PERCENT_SUPER = 20;
        /// <summary>
        /// Experience multipliers per success grade; the preview paths use the Normal value, and
        /// ExpStart uses whichever grade was rolled.
        /// </summary>
        private const float EXP_MAG_NORMAL = 1.0f;
        private const float EXP_MAG_SUPER = 1.5f;
        private const float EXP_MAG_ULTRA = 2.0f;
        private const float EXP_MAG = 0.5f;
        /// <summary>
        /// Parameterless callback used to run target selection either at once or after the
        /// max-level confirmation dialog.
        /// </summary>
        delegate void Func();

        [SerializeField]
        private GameObject m_page1Obj;
        [SerializeField]
        private GameObject m_page2Obj;
        [SerializeField]
        private MaterialBox m_materialBox;
        [SerializeField]
        private Transform m_targetIconParent;
        [SerializeField]
        private GameObject m_iconPrefab;
        [SerializeField]
        private GameObject m_dialogPrefab;
        [SerializeField]
        private GameObject m_expResultPrefab;
        [SerializeField]
        private GameObject m_characterViewPrefab;
        [SerializeField]
        private Slider m_expGage;
        [SerializeField]
        private CharacterStatus m_status;
        [SerializeField]
        private Text m_levelText;
        [SerializeField]
        private Text m_powerText;
        [SerializeField]
        private Text m_priceText;
        [SerializeField]
        private Text m_expText;
        /// <summary>
        /// Cached in Start; the handlers below read it without a null check, so Start must have run
        /// first.
        /// </summary>
        private MasterDB m_masterDB;
        private CharacterBox m_charaBox;
        /// <summary>
        /// Icon shown in the target slot, built by CreateIcon; null until a target is chosen, which
        /// is why OnStartButton, OnOkButton and OnMaterialBoxClick check it.
        /// </summary>
        private CharacterCell m_target;
        /// <summary>
        /// Coin cost last computed by UpdatePrice and read by OnStartButton and ExpStart, so
        /// UpdatePrice must run after any change to the target or materials.
        /// </summary>
        private int m_price = 0;

        protected override void Start()
        {
            // Clears any selection left on the shared box and re-enables all cells before this
            // page starts using it.
            base.Start();
            m_charaBox = CharacterBox.Instance;
            m_charaBox.DeselectAll();
            m_charaBox.InteractableAll(true);
            m_masterDB = MasterDB.Instance;
        }

        private void OnDestroy() {
            // Hands the shared box back in a neutral state: selection cleared, hidden only if this
            // page owns it, and all cells interactable.
            m_charaBox.DeselectAll();
            m_charaBox.HideIfOwnedBy(this);
            m_charaBox.InteractableAll(true);
        }

        public void OnStartButton() {
            // The guards run in order; each shows a one-button error dialog and stops, so a later
            // check only runs once the earlier ones pass.
            TextManager textMgr = TextManager.Instance;
            // Box count minus material count must exceed 4; e.g. 12 owned with 8 materials leaves
            // 4 and is refused.
            if (m_masterDB.GetBoxCharacterCount() - m_materialBox.materialList.Count <= 4) {
                var obj = Instantiate(m_dialogPrefab);
                var dlg = obj.GetComponent<DialogBox>();
                dlg.message = textMgr.GetText("DlgMessage11");
                dlg.caption = textMgr.GetText("Error");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonEnable = false;
                return;
            }
            if (m_target == null || m_materialBox.materialList.Count == 0) {
                var obj = Instantiate(m_dialogPrefab);
                var dlg = obj.GetComponent<DialogBox>();
                dlg.message = textMgr.GetText("DlgMessage12");
                dlg.caption = textMgr.GetText("Error");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonEnable = false;
                return;
            }
            // Uses m_price from the last UpdatePrice call, the same value ExpStart deducts.
            if (m_masterDB.GetCoin() < m_price) {
                var obj = Instantiate(m_dialogPrefab);
                var dlg = obj.GetComponent<DialogBox>();
                dlg.message = textMgr.GetText("DlgMessage6");
                dlg.caption = textMgr.GetText("Error");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonEnable = false;
                return;
            }
            // Any material of rank RANK_4 or above asks for confirmation; ExpStart then runs from
            // the dialog callback, after this method has already returned, and only when the left
            // (OK) button was pressed.
            bool existRankA = false;
            for (int i = 0; i < m_materialBox.materialList.Count; i++) {
                var charaTable = m_masterDB.GetCharacter(m_materialBox.materialList[i].data.ID);
                if (charaTable.Rank >= RANK_4) {
                    existRankA = true;
                    break;
                }
            }
            if (existRankA) {
                var obj = Instantiate(m_dialogPrefab);
                var dlg = obj.GetComponent<DialogBox>();
                dlg.message = textMgr.GetText("DlgMessage3");
                dlg.caption = textMgr.GetText("Confirmation");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonText = textMgr.GetText("Cancel");
                dlg.onButtonClickCallback = delegate () {
                    if(dlg.isLeftButton) {
                        ExpStart();
                    }
                };
                return;
            }
            ExpStart();
        }

        private void ExpStart() {
            //     レアリティに合わせた経験値をゲット
            CharacterTable targetTable = m_masterDB.GetCharacter(m_target.data.ID);
            // Stored record read before LevelUp, so its level and bonuses describe the state
            // before this run.
            CharacterData target = m_masterDB.GetBoxCharacter(m_target.data.GUID);
            SuccessType successType = SuccessType.Normal;
            float expMag = EXP_MAG_NORMAL;
            int exp = 0;

            // Accumulated additive bonuses; CalcStatusUp adds this run's gains to them by ref, and
            // the totals are written back to the target at the end.
            int upLife = target.addLife;
            int upAttack = target.addAttack;
            float upSpeed = target.addSpeed;
            // Two separate rolls are made. Ultra has a 10/100 chance. Super is rolled only when
            // Ultra fails, giving (90/100)*(20/100) = 18%.
            if (DetectFromPercent(PERCENT_ULTRA)) {
                successType = SuccessType.Ultra;
                expMag = EXP_MAG_ULTRA;
            } else if (DetectFromPercent(PERCENT_SUPER)) {
                successType = SuccessType.Super;
                expMag = EXP_MAG_SUPER;
            }
            // Material experience scaled by the rolled multiplier, e.g. a Super roll passes 1.5
            // instead of 1.0.
            exp = m_materialBox.CalcExp(expMag);

            // 運も同時に計算
            int luckValue = target.luck;
            var chara = SingletonMonoBehaviour<MasterDB>.Instance.GetCharacter(m_target.data.ID);
            // Material luck is added to the stored luck and capped by the rank maximum; e.g. luck
            // 3 plus 4 with a cap of 5 gives 5.
            luckValue += m_materialBox.CalcLuck(chara.CharaID);
            int maxLuck = m_masterDB.GetCharacterMaxLuck(targetTable.Rank);
            if (luckValue > maxLuck) {
                luckValue = maxLuck;
            }

            // ターゲット選択枠に反映
            m_target.UpdateIcon();

            //     経験値レベルアップ　※ここでデータ Save

            var resultObj = Instantiate(m_expResultPrefab);
            var expResultPage = resultObj.GetComponent<ExpResultPage>();
            resultObj.transform.SetParent(GetMainUITransform(), false);
            // Init sets the portrait and grade image; both status rows are filled below.
            expResultPage.Init(m_target.data.ID, exp, successType);

            // ステータスを計算して表示
            int oldBaseLife = 0;
            int oldBaseAttack = 0;
            float oldBaseSpeed = 0.0f;
            // Base stats at the old level plus the old bonuses give the before row; the same ref
            // variables are reused for the after row.
            m_masterDB.CalcCharacterStatus(m_target.data.ID, target.level, ref oldBaseLife, ref oldBaseAttack, ref oldBaseSpeed);
            expResultPage.SetOldStatus(target.level, oldBaseLife + upLife, oldBaseAttack + upAttack, oldBaseSpeed + upSpeed);

            int level = 0;
            int newExp = 0;
            // Applies the experience to the stored record by GUID and returns the resulting level
            // and leftover experience.
            m_masterDB.LevelUp(m_target.data.GUID, exp, ref level, ref newExp);

            // 能力上昇値 計算
            m_materialBox.CalcStatusUp(m_target.data.ID, ref upLife, ref upAttack, ref upSpeed, expMag);

            // ステータスを計算して表示
            m_masterDB.CalcCharacterStatus(m_target.data.ID, level, ref oldBaseLife, ref oldBaseAttack, ref oldBaseSpeed);
            expResultPage.SetStatus(level, oldBaseLife + upLife, oldBaseAttack + upAttack, oldBaseSpeed + upSpeed);
            // Runs when the result page is dismissed: refreshes the icon, shows the gauge with no
            // pending experience and shows the status at the new level.
            expResultPage.onClickCallback = delegate() {
                m_target.UpdateIcon();
                UpdateNextLevel(0);
                UpdateStatus(level);
            };

            // Coins are spent using the price computed before the materials are removed.
            m_masterDB.AddCoin(-m_price);
            var main = SingletonMonoBehaviour<MainScene>.Instance;
            main.UpdateCoinCount();

            //     ★しるしのもの以外は消費される
            for (int i = 0; i < m_materialBox.materialList.Count; i++) {
                var material = m_materialBox.materialList[i];
                if (!material.data.lockFlag) {
                    m_masterDB.RemoveTeam(material.data);
                    m_masterDB.DeleteBoxCharacter(material.data.GUID);
                }
            }
            m_materialBox.RemoveAll();

            // ターゲット更新
            m_target.data.level = level;
            m_target.data.luck = luckValue;
            m_target.data.addLife = upLife;
            m_target.data.addAttack = upAttack;
            m_target.data.addSpeed = upSpeed;
            m_target.data.exp = newExp;

            // 　　値段 更新
            UpdatePrice();
            UpdateLuckText();

            // 　　含めて　データセーブ
            m_masterDB.Save();
            m_charaBox.DeselectAll();
        }

        /// <summary>
        /// Maps a grade to the same multipliers ExpStart picks from the roll.
        /// </summary>
        private float ExpScale(SuccessType successType) {
            switch(successType) {
                case SuccessType.Normal:
                    return EXP_MAG_NORMAL;
                case SuccessType.Super:
                    return EXP_MAG_SUPER;
                case SuccessType.Ultra:
                    return EXP_MAG_ULTRA;
            }
            return EXP_MAG_NORMAL;
        }

        public void OnCancelButton() {
            OnReturnPage();
        }

        public void OnOkButton() {
            // Without a target, this only returns to the first page and hides the box.
            if (m_target == null) {
                m_page1Obj.SetActive(true);
                m_page2Obj.SetActive(false);
                if (m_charaBox != null) {
                    m_charaBox.VisibleCharacterBox(false);
                }
                return;
            }

            // Rebuilds the material list from the box's current selection, passing each cell's
            // position in the selection list.
            m_materialBox.RemoveAll();
            List<CharacterCell> list = m_charaBox.GetSelectList();
            for (int i = 0; i < list.Count; i++) {
                m_materialBox.Add(list[i], i);
            }
            m_page1Obj.SetActive(true);
            m_page2Obj.SetActive(false);
            if (m_charaBox != null) {
                m_charaBox.VisibleCharacterBox(false);
            }
            int exp = 0;
            exp = m_materialBox.CalcExp(EXP_MAG_NORMAL);
            // Status uses the previewed level, so the page shows the stats as they would be after
            // the run.
            int level = UpdateNextLevel(exp);
            UpdateStatus(level);
            UpdatePrice();
            UpdateLuckText();
        }

        public void OnTargetBoxClick() {
            TextManager textMgr = TextManager.Instance;
            m_page1Obj.SetActive(false);
            m_page2Obj.SetActive(true);
            // Picking a target clears the box selection and the material list, so the previews
            // that follow start with no materials.
            m_charaBox.DeselectAll();
            m_materialBox.RemoveAll();
            m_charaBox.VisibleCharacterBox(true);
            // A click takes the icon at once, or first asks for confirmation when that character
            // is already at max level.
            m_charaBox.onClickIconCallback = delegate (CharacterCell icon) {
                // Destroys any previous target icon, creates a fresh copy for the slot, returns to
                // the first page and refreshes every preview.
                Func func = delegate() {
                    if (m_target != null) {
                        Destroy(m_target.gameObject);
                    }
                    m_target = CreateIcon(icon, m_targetIconParent);
                    m_page1Obj.SetActive(true);
                    m_page2Obj.SetActive(false);
                    m_charaBox.VisibleCharacterBox(false);
                    int exp = 0;
                    exp = m_materialBox.CalcExp(EXP_MAG_NORMAL);
                    UpdateNextLevel(exp);
                    // Status is shown at the stored level because the material box is empty at
                    // this point.
                    UpdateStatus(m_target.data.level);
                    UpdatePrice();
                    UpdateLuckText();
                };
                if (m_masterDB.IsLevelMax(icon.data.ID, icon.data.level)) {
                    var obj = Instantiate(m_dialogPrefab);
                    var dlg = obj.GetComponent<DialogBox>();
                    dlg.message = textMgr.GetText("DlgMessage13");
                    dlg.caption = textMgr.GetText("Confirmation");
                    dlg.leftButtonText = textMgr.GetText("OK");
                    dlg.rightButtonText = textMgr.GetText("Cancel");
                    dlg.onButtonClickCallback = delegate () {
                        if(dlg.isLeftButton) {
                            func();
                        }
                    };
                } else {
                    func();
                }
            };
            // The stay callback opens a CharacterView for the held icon, linked back to the same
            // box.
            m_charaBox.onClickIconStayCallback = delegate (CharacterCell icon
            ) {
                var obj = Instantiate(m_characterViewPrefab);
                var view = obj.GetComponent<CharacterView>();
                view.LoadCharacter(icon);
                view.characterBox = m_charaBox;
            };
            // Returning closes the box without changing the target.
            m_charaBox.onReturnCallback = delegate () {
                m_page1Obj.SetActive(true);
                m_page2Obj.SetActive(false);
                m_charaBox.VisibleCharacterBox(false);
            };
        }

        public void OnMaterialBoxClick() {
            TextManager textMgr = TextManager.Instance;
            // A target is required first, because the selection handler below compares each icon
            // against its GUID.
            if (m_target == null) {
                var obj = Instantiate(m_dialogPrefab);
                var dlg = obj.GetComponent<DialogBox>();
                dlg.message = textMgr.GetText("DlgMessage14");
                dlg.caption = textMgr.GetText("Error");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonEnable = false;
                return;
            }
            
            m_page1Obj.SetActive(false);
            m_page2Obj.SetActive(true);
            // Material selection restarts from an empty material box; OnOkButton later copies the
            // box selection into it.
            m_materialBox.RemoveAll();
            m_charaBox.VisibleCharacterBox(true);
            m_charaBox.onClickIconCallback = delegate (CharacterCell icon) {
                // Locked characters and the target itself cannot be selected as material.
                if (icon.data.lockFlag) {
                    return;
                }
                if (icon.data.GUID == m_target.data.GUID) {
                    return;
                }
                // At the limit a click can only deselect: with 10 selected, a selected icon
                // becomes unselected and an unselected one is left as is.
                if (m_charaBox.GetSelectList().Count >= MAX_SELECT_COUNT) {
                    if (icon.selected) {
                        icon.selected = !icon.selected;
                    }
                    return;
                }
                icon.selected = !icon.selected;
            };
            m_charaBox.onClickIconStayCallback = delegate (
                CharacterCell icon) {
                var obj = Instantiate(m_characterViewPrefab);
                var view = obj.GetComponent<CharacterView>();
                view.LoadCharacter(icon);
                view.characterBox = m_charaBox;
            };
            m_charaBox.onReturnCallback = delegate () {
                m_page1Obj.SetActive(true);
                m_page2Obj.SetActive(false);
                m_charaBox.VisibleCharacterBox(false);
            };
        }

        /// <summary>
        /// Builds a display-only copy of a cell under parent; turning off raycastTarget keeps the
        /// copy from taking pointer events.
        /// </summary>
        private CharacterCell CreateIcon(CharacterCell cell, Transform parent) {
            GameObject obj = Instantiate(m_iconPrefab);
            CharacterCell icon = obj.GetComponent<CharacterCell>();
            icon.data = cell.data;
            obj.transform.SetParent(parent, false);
            obj.GetComponent<Image>().raycastTarget = false;
            icon.UpdateIcon();

            return icon;
        }

        /// <summary>
        /// Base stats come from the given level, which may be a previewed one, while the level
        /// passed to InitStatus and the bonuses come from the stored record.
        /// </summary>
        private void UpdateStatus(int level) {
            int baseLife = 0;
            int baseAttack = 0;
            float baseSpeed = 0.0f;
            m_masterDB.CalcCharacterStatus(m_target.data.ID, level, ref baseLife, ref baseAttack, ref baseSpeed);
            var charaData = m_masterDB.GetBoxCharacter(m_target.data.GUID);
            m_status.InitStatus(m_target.data.ID, charaData.level, baseLife, baseAttack, baseSpeed, charaData.addLife, charaData.addAttack, charaData.addSpeed);
        }

        /// <summary>
        /// Shows stored luck and the luck after the current materials, capped by the rank maximum,
        /// e.g. label:3-&gt;5 for luck 3, material luck 4 and cap 5; the text goes to m_powerText.
        /// </summary>
        private void UpdateLuckText() {
            TextManager textMgr = TextManager.Instance;

            var chara = m_masterDB.GetCharacter(m_target.data.ID);
            var charaData = m_masterDB.GetBoxCharacter(m_target.data.GUID);
            int luckValue = m_materialBox.CalcLuck(chara.CharaID) + charaData.luck;
            int maxLuck = m_masterDB.GetCharacterMaxLuck(chara.Rank);
            if (luckValue > maxLuck) {
                luckValue = maxLuck;
            }
            m_powerText.text = textMgr.GetText("Luck") + ":" + charaData.luck.ToString() + "->" + luckValue.ToString();
        }

        /// <summary>
        /// Previews the level reached by adding exp, sets the level label, experience text and
        /// gauge, and returns that level to the caller.
        /// </summary>
        private int UpdateNextLevel(int exp) {
            int nextLevel = 1;
            int remainderExp = 0;       //     残りの経験値
            m_masterDB.LevelUp(m_target.data.GUID, exp, ref nextLevel, ref remainderExp);
            var charaData = m_masterDB.GetBoxCharacter(m_target.data.GUID);
            // Max->Max with a full gauge is shown only when both the stored level and the
            // previewed level are at max.
            if (m_masterDB.IsLevelMax(m_target.data.ID, charaData.level)
                    && m_masterDB.IsLevelMax(m_target.data.ID, nextLevel)) {
                m_levelText.text = "Lv:Max->Max";
                m_expGage.value = 1.0f;
                m_expText.text = "0";
                return nextLevel;
            }
            
            if (m_masterDB.IsLevelMax(m_target.data.ID, nextLevel)) {
                m_levelText.text =  "Lv:" + charaData.level.ToString() + "->Max";
            } else {
                m_levelText.text =  "Lv:" + charaData.level.ToString() + "->" + nextLevel.ToString();
            }
            m_expText.text = exp.ToString();
            // The gauge shows leftover experience as a fraction of what the reached level needs.
            int nextExp = m_masterDB.GetNextLevelExp(nextLevel);
            StartCoroutine(MoveGage(remainderExp, nextExp));
            return nextLevel;
        }

        /// <summary>
        /// Fills the gauge from 0 to remainderExp/nextExp; t grows by twice the frame time, so the
        /// fill takes about half a second, and e.g. 30 of 120 ends at 0.25.
        /// </summary>
        private IEnumerator MoveGage(float remainderExp, float nextExp) {
            float t = 0;
            float end = remainderExp / nextExp;
            while (true) {
                m_expGage.value = Mathf.Lerp(0, end, t);
                t += Time.deltaTime * 2;
                if (t > 1) {
                    // Clamping t and setting the value once more makes the gauge end exactly on
                    // the target fraction.
                    t = 1;
                    m_expGage.value = Mathf.Lerp(0, end, t);
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Price is EXP_PRICE per material times the stored level plus luck; e.g. 3 materials at
        /// level 10 with luck 2 give 300*10 + 300*2 = 3600, and no materials give 0.
        /// </summary>
        private void UpdatePrice() {
            int materialPrice = 0;
            m_price = 0;
            for (int i = 0; i < m_materialBox.materialList.Count; i++) {
                materialPrice += EXP_PRICE;
            }
            var charaData = m_masterDB.GetBoxCharacter(m_target.data.GUID);
            m_price += materialPrice * charaData.level;
            m_price += materialPrice * charaData.luck;
            m_priceText.text = m_price.ToString();
            // Red text marks a price above the player's current coins.
            if (m_masterDB.GetCoin() < m_price) {
                m_priceText.color = Color.red;
            } else {
                m_priceText.color = Color.white;
            }
        }

        /// <summary>
        /// A percent of 0 never succeeds and 100 always does.
        /// </summary>
        private bool DetectFromPercent(int percent) {
            // The int overload excludes the upper bound, so the result is 0..99. The chance is
            // therefore percent/100.
            return Random.Range(0, 100) < percent;
        }
    }
}
