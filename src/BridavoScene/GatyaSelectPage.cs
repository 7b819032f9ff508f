/*
 * Starts a gacha from the selection screen, with four button handlers for one or ten draws, paid
 * in gold coins or ordinary coins. Each handler runs a check that the box is not over its size and
 * that the balance covers the cost, then shows a confirmation dialog. On OK it instantiates a
 * gacha page prefab, runs the draws on it and parents it under the main UI. Gold-coin handlers use
 * m_gatyaPagePrefab with GatyaCheck; coin handlers use m_moneyGatyaPrefab with MoneyGatyaCheck.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;

namespace MelmeRa.BridavoScene
{
    public class GatyaSelectPage : PageBase
    {
        /// <summary>
        /// A check method invokes this only when every condition passes.
        /// </summary>
        public delegate void GatyaCallback();

        [SerializeField]
        GameObject      m_moneyGatyaObj;
        [SerializeField]
        GameObject      m_dialogPrefab;
        [SerializeField]
        GameObject      m_gatyaPagePrefab;
        [SerializeField]
        GameObject      m_moneyGatyaPrefab;
        [SerializeField]
        GameObject      m_probabilityPrefab;

        /// <summary>
        /// Coin cost per draw, used here only for the balance check and the dialog text. GatyaPage
        /// charges with its own constants, so changing one side without the other makes the check
        /// and the charge differ.
        /// </summary>
        const int       GATYA_COIN = 1000;
        /// <summary>
        /// Gold-coin cost per draw, likewise used here only for checks and messages.
        /// </summary>
        const int       GOLD_GATYA_COIN = 5;
        bool            m_run;

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// 通常
        /// </summary>
        public void OnSingle()
        {
            var textMgr = TextManager.Instance;
            GatyaCheck(GOLD_GATYA_COIN, () =>
            {
                // フラグたて
                m_run = true;

                var prefab = Instantiate(m_dialogPrefab);
                var dlg = prefab.GetComponent<DialogBox>();
                // The cost goes into the localized text as the first format argument: 5 for a
                // single gold-coin draw.
                dlg.message = string.Format(textMgr.GetText("DlgMessage17"), GOLD_GATYA_COIN);
                dlg.caption = textMgr.GetText("Confirmation");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonText = textMgr.GetText("Cancel");
                // Only the left button starts the draw. Cancel leads to no action in this handler.
                dlg.onButtonClickCallback += () =>
                {
                    if (dlg.isLeftButton)
                    {
                        // フラグを戻す
                        m_run = false;

                        var gatyaObj = Instantiate(m_gatyaPagePrefab);
                        var gatyaPage = gatyaObj.GetComponent<GatyaPage>();
                        // SingleGatya is called right after Instantiate. By then the page's Awake
                        // has already bound its draw method.
                        gatyaPage.SingleGatya();

                        gatyaObj.transform.SetParent(GetMainUITransform(), false);
                    }
                };
            });
        }

        /// <summary>
        /// お小遣い
        /// </summary>
        public void OnSingleMoney()
        {
            var textMgr = TextManager.Instance;

            MoneyGatyaCheck(GATYA_COIN, () =>
            {
                // フラグたて
                m_run = true;

                var prefab = Instantiate(m_dialogPrefab);
                var dlg = prefab.GetComponent<DialogBox>();
                dlg.message = string.Format(textMgr.GetText("DlgMessage15"), GATYA_COIN);
                dlg.caption = textMgr.GetText("Confirmation");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonText = textMgr.GetText("Cancel");
                dlg.onButtonClickCallback += () =>
                {
                    if (dlg.isLeftButton)
                    {
                        // フラグを戻す
                        m_run = false;

                        var gatyaObj = Instantiate(m_moneyGatyaPrefab);
                        var gatyaPage = gatyaObj.GetComponent<GatyaPage>();
                        gatyaPage.SingleGatya();

                        gatyaObj.transform.SetParent(GetMainUITransform(), false);
                    }
                };
            });
        }

        /// <summary>
        /// 通常
        /// </summary>
        public void OnRapid10()
        {
            var textMgr = TextManager.Instance;

            // Ten draws cost ten times the single price, 5 × 10 = 50 gold coins, and the whole
            // amount is checked before the dialog appears.
            GatyaCheck(GOLD_GATYA_COIN * 10, () =>
            {
                // フラグたて
                m_run = true;

                // ガチャを開始していいかどうか聞く
                var prefab = Instantiate(m_dialogPrefab);
                var dlg = prefab.GetComponent<DialogBox>();
                dlg.message = string.Format(textMgr.GetText("DlgMessage18"), GOLD_GATYA_COIN * 10);
                dlg.caption = textMgr.GetText("Confirmation");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonText = textMgr.GetText("Cancel");
                dlg.onButtonClickCallback += () =>
                {
                    if (dlg.isLeftButton)
                    {
                        // フラグを戻す
                        m_run = false;

                        var gachaObj = Instantiate(m_gatyaPagePrefab);
                        var gatyaPage = gachaObj.GetComponent<GatyaPage>();
                        gatyaPage.Rapid10Gatya();
                        gachaObj.transform.SetParent(GetMainUITransform(), false);
                    }
                };
            });
        }

        /// <summary>
        /// お小遣い
        /// </summary>
        public void OnRapid10Money()
        {
            var textMgr = TextManager.Instance;

            // The player must hold 10 × 1000 = 10000 coins before the confirmation appears.
            MoneyGatyaCheck(GATYA_COIN * 10, () =>
            {
                // フラグたて
                m_run = true;

                var prefab = Instantiate(m_dialogPrefab);
                var dlg = prefab.GetComponent<DialogBox>();
                dlg.message = string.Format(textMgr.GetText("DlgMessage16"), GATYA_COIN * 10);
                dlg.caption = textMgr.GetText("Confirmation");
                dlg.leftButtonText = textMgr.GetText("OK");
                dlg.rightButtonText = textMgr.GetText("Cancel");
                dlg.onButtonClickCallback += () =>
                {
                    if (dlg.isLeftButton)
                    {
                        // フラグを戻す
                        m_run = false;

                        var gatyaObj = Instantiate(m_moneyGatyaPrefab);
                        var gatyaPage = gatyaObj.GetComponent<GatyaPage>();
                        gatyaPage.Rapid10Gatya();

                        gatyaObj.transform.SetParent(GetMainUITransform(), false);
                    }
                };
            });
        }

        /// <summary>
        /// The checks run in order: box capacity first, then the gold-coin balance. Either failure
        /// shows an error dialog with only an OK button and skips the callback.
        /// </summary>
        public void GatyaCheck(int gatyaCoinCount, GatyaCallback callback)
        {
            var master = SingletonMonoBehaviour<MasterDB>.Instance;
            var textMgr = TextManager.Instance;

            // もしも箱のキャラの数が箱のサイズより多いなら遷移をしない
            if (master.GetBoxCharacterCount() > master.GetBoxSize())
            {
                // The test is strictly greater. For a box size of 100, a count of 100 continues
                // and a count of 101 stops here.
                var dlgObj = Instantiate(m_dialogPrefab);
                var box = dlgObj.GetComponent<DialogBox>();
                box.message = textMgr.GetText("DlgMessage19");
                box.caption = textMgr.GetText("Error");
                box.leftButtonText = textMgr.GetText("OK");
                box.rightButtonEnable = false;
            }
            // もし現在のコインがこのガチャに必要な分のコインを持っていない場合は引けない
            else if(master.GetGCoin() < gatyaCoinCount)
            {
                var dlgObj = Instantiate(m_dialogPrefab);
                var box = dlgObj.GetComponent<DialogBox>();
                box.message = textMgr.GetText("DlgMessage20");
                box.caption = textMgr.GetText("Error");
                box.leftButtonText = textMgr.GetText("OK");
                box.rightButtonEnable = false;
            }
            else
            {
                // Reached only when both checks pass. The callback then opens the confirmation
                // dialog.
                callback();
            }
        }

        /// <summary>
        /// ノーマルガチャオマケモードのチェック
        /// </summary>
        public void MoneyGatyaCheck(int coinCount, GatyaCallback callback)
        {
            var master = SingletonMonoBehaviour<MasterDB>.Instance;
            var textMgr = TextManager.Instance;

            // もしも箱のキャラの数が箱のサイズより多いなら遷移をしない
            if (master.GetBoxCharacterCount() > master.GetBoxSize())
            {
                var dlgObj = Instantiate(m_dialogPrefab);
                var box = dlgObj.GetComponent<DialogBox>();
                box.message = textMgr.GetText("DlgMessage19");
                box.caption = textMgr.GetText("Error");
                box.leftButtonText = textMgr.GetText("OK");
                box.rightButtonEnable = false;
            }
            // もし現在のコインがこのガチャに必要な分のコインを持っていない場合は引けない
            else if (master.GetCoin() < coinCount)
            {
                var dlgObj = Instantiate(m_dialogPrefab);
                var box = dlgObj.GetComponent<DialogBox>();
                box.message = textMgr.GetText("DlgMessage6");
                box.caption = textMgr.GetText("Error");
                box.leftButtonText = textMgr.GetText("OK");
                box.rightButtonEnable = false;
            }
            else
            {
                callback();
            }
        }


        public void OnProbability()
        {
            // The probability view is instantiated with no parent and no further setup.
            Instantiate(m_probabilityPrefab);
        }

    }

}
