/*
 * Fills the score screen once in Start from the ScoreData that MasterDB returns. It shows total
 * play time, first and last play dates, clear and play counts per difficulty with their totals,
 * the highest hit and damage counts and the evolution count. Nothing is updated after Start, so
 * the shown play time is fixed at the moment the page opened.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// スコア表示に相当するページクラス
    /// </summary>
    public class ScorePage : PageBase
    {
        [SerializeField] Text m_totalPlayTime;
        [SerializeField] Text m_playStartDateTime;
        [SerializeField] Text m_lastPlayDateTime;

        [SerializeField] Text m_easyClearCount;
        [SerializeField] Text m_normalClearCount;
        [SerializeField] Text m_hardClearCount;
        [SerializeField] Text m_lunaticClearCount;
        [SerializeField] Text m_extraClearCount;
        [SerializeField] Text m_totalClearCount;

        [SerializeField] Text m_easyPlayCount;
        [SerializeField] Text m_normalPlayCount;
        [SerializeField] Text m_hardPlayCount;
        [SerializeField] Text m_lunaticPlayCount;
        [SerializeField] Text m_extraPlayCount;
        [SerializeField] Text m_totalPlayCount;

        [SerializeField] Text m_maxHitCount;
        [SerializeField] Text m_maxDamageCount;
        [SerializeField] Text m_evolutionCount;

        protected override void Start()
        {
            base.Start();

            ScoreData score = SingletonMonoBehaviour<MasterDB>.Instance.GetScore();

            // The saved total is treated as seconds, and the seconds since app launch, truncated
            // by the int cast, are added. Example: 3600 saved plus 125.7 running gives 3725.
            int totalTime = score.TotalPlayTime + (int)Time.realtimeSinceStartup;
            // Hours are totalTime/3600, minutes are whole minutes modulo 60 and seconds are the
            // remainder modulo 60. Example: 3725 shows as 01:02:05. Hours above 99 print with more
            // digits.
            m_totalPlayTime.text = string.Format("{0:00}:{1:00}:{2:00}", totalTime / 60 / 60, totalTime / 60 % 60, totalTime % 60);
            m_playStartDateTime.text = score.PlayStartDateTime;
            m_lastPlayDateTime.text = score.LastPlayDateTime;

            int easyC = score.EasyClearCount;
            int normalC = score.NormalClearCount;
            int hardC = score.HardClearCount;
            int lunaticC = score.LunaticClearCount;
            int extraC = score.ExtraClearCount;

            m_easyClearCount.text = easyC.ToString();
            m_normalClearCount.text = normalC.ToString();
            m_hardClearCount.text = hardC.ToString();
            m_lunaticClearCount.text = lunaticC.ToString();
            m_extraClearCount.text = extraC.ToString();
            // The total is the sum of the five per-difficulty counts, not a stored value.
            m_totalClearCount.text = (easyC + normalC + hardC + lunaticC + extraC).ToString();

            int easyP = score.EasyPlayCount;
            int normalP = score.NormalPlayCount;
            int hardP = score.HardPlayCount;
            int lunaticP = score.LunaticPlayCount;
            int extraP = score.ExtraPlayCount;
            m_easyPlayCount.text = easyP.ToString();
            m_normalPlayCount.text = normalP.ToString();
            m_hardPlayCount.text = hardP.ToString();
            m_lunaticPlayCount.text = lunaticP.ToString();
            m_extraPlayCount.text = extraP.ToString();
            // Play total is summed the same way from the five play counts.
            m_totalPlayCount.text = (easyP + normalP + hardP + lunaticP + extraP).ToString();

            m_maxHitCount.text = score.MaxHitCount.ToString();
            m_maxDamageCount.text = score.MaxDamageCount.ToString();

            m_evolutionCount.text = score.EvolutionCount.ToString();
        }
    }
}
