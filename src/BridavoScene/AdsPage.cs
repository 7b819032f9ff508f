/*
 * Plays a Unity Ads rewarded video when the page's button is clicked. When the viewer watches to
 * the end, it credits 10 gold coins and 10000 coins to MasterDB, refreshes the main scene's
 * counters and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;


namespace MelmeRa.BridavoScene
{
  public class AdsPage : PageBase
  {
    [SerializeField]
    Text m_text;

    protected override void Start()
    {
      base.Start();
      m_text.text = "最後まで見ると報酬がもらえます。";
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }

    public void OnClick()
    {
      // The prompt is reset on every click so that the reward or no-ads message from the previous
      // view is cleared.
      m_text.text = "最後まで見ると報酬がもらえます。";
      ShowRewardedVideo();
    }

        private void ShowRewardedVideo()
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;

            Advertisement.Show("rewardedVideo", options);
        }

        private void HandleShowResult(ShowResult result)
        {
            // Only a Finished result pays out. A Skipped result grants nothing and leaves the
            // current text in place.
            if (result == ShowResult.Finished)
            {
                SingletonMonoBehaviour<MasterDB>.Instance.AddGCoin(10);
                SingletonMonoBehaviour<MasterDB>.Instance.AddCoin(10000);
                SingletonMonoBehaviour<MainScene>.Instance.UpdateCoinCount();
                SingletonMonoBehaviour<MainScene>.Instance.UpdateGatyaCoinCount();
                m_text.text = ("金貨 10枚、銅貨 10000枚 入手しました。");
                // Saving comes after both labels are refreshed, so the granted balances are
                // written to storage as well as shown.
                SingletonMonoBehaviour<MasterDB>.Instance.Save();
            }
            else if (result == ShowResult.Skipped)
            {

            }
            else if (result == ShowResult.Failed)
            {
                m_text.text = ("広告の在庫がありません。");
            }
        }
    }
}
