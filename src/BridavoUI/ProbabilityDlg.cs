/*
 * Shows the six rank percentages of two gacha types. Start reads them from MasterDB and writes
 * them into two serialized arrays of Text, each of which needs at least six entries.
 */
using UnityEngine;
using UnityEngine.UI;

using MelmeRa.Manager;

namespace	MelmeRa.BridavoUI
{
	public class ProbabilityDlg : DialogBase
	{
		[System.Serializable]
		public class PercentTexts
		{
			public Text[] texts;
		}

		[SerializeField]
		private PercentTexts	m_goldGacha;
		[SerializeField]
		private PercentTexts	m_coinGacha;


		protected override void Start()
		{
			base.Start();

			// The GatyaCoin rates fill m_goldGacha and the Coin rates fill m_coinGacha.
			var goldPT = SingletonMonoBehaviour<MasterDB>.Instance.GetProbability((int)BridavoScene.GatyaPage.GatyaType.GatyaCoin);
			var coinPT = SingletonMonoBehaviour<MasterDB>.Instance.GetProbability((int)BridavoScene.GatyaPage.GatyaType.Coin);

			// Each rank is written as its ToString result followed by "%", with no rounding done
			// here.
			m_goldGacha.texts[0].text = goldPT.Rank1.ToString() + "%";
			m_goldGacha.texts[1].text = goldPT.Rank2.ToString() + "%";
			m_goldGacha.texts[2].text = goldPT.Rank3.ToString() + "%";
			m_goldGacha.texts[3].text = goldPT.Rank4.ToString() + "%";
			m_goldGacha.texts[4].text = goldPT.Rank5.ToString() + "%";
			m_goldGacha.texts[5].text = goldPT.Rank6.ToString() + "%";

			m_coinGacha.texts[0].text = coinPT.Rank1.ToString() + "%";
			m_coinGacha.texts[1].text = coinPT.Rank2.ToString() + "%";
			m_coinGacha.texts[2].text = coinPT.Rank3.ToString() + "%";
			m_coinGacha.texts[3].text = coinPT.Rank4.ToString() + "%";
			m_coinGacha.texts[4].text = coinPT.Rank5.ToString() + "%";
			m_coinGacha.texts[5].text = coinPT.Rank6.ToString() + "%";
		}

		public	void	OnClose()
		{
			this.Close();
		}
	}
}
