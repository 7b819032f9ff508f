using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Row of the trade list: shows one trade (its reward and the rank and luck a character needs
	/// to be given for it) and raises onItemClick with itself when tapped.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class TradeItem : MonoBehaviour
	{
		/// <summary>
		/// Event raised with the tapped row.
		/// </summary>
		[System.Serializable]
		public class Callback : UnityEvent<TradeItem> { }

		/// <summary>
		/// Text that shows the reward and its count.
		/// </summary>
		[SerializeField]
		private Text m_nameText = null;

		/// <summary>
		/// Text that shows the rank and luck needed.
		/// </summary>
		[SerializeField]
		private Text m_conditionText = null;

		/// <summary>
		/// Raised with this row when it is tapped.
		/// </summary>
		public Callback onItemClick = new Callback();

		/// <summary>
		/// Least rank of the character to give.
		/// </summary>
		public int rank { get; private set; }

		/// <summary>
		/// Least luck of the character to give.
		/// </summary>
		public int luck { get; private set; }

		/// <summary>
		/// Kind of reward.
		/// </summary>
		public ItemType itemType { get; private set; }

		/// <summary>
		/// Character or item ID of the reward.
		/// </summary>
		public int id { get; private set; }

		/// <summary>
		/// Number of rewards.
		/// </summary>
		public int count { get; private set; }

		/// <summary>
		/// Name of the reward.
		/// </summary>
		public string itemName { get; private set; }

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Shows the trade on the row.
		/// </summary>
		public void SetTradeData(TradeTable trade)
		{
			rank = trade.TargetRank;
			luck = trade.TargetLuck;
			itemType = (ItemType)trade.Type;
			id = trade.ItemID;
			count = trade.Count;
			itemName = MissionItem.GetItemName(itemType, id);

			if (m_nameText != null)
			{
				m_nameText.text = itemName + " x" + count;
			}
			if (m_conditionText != null)
			{
				TextManager textMgr = TextManager.Instance;
				m_conditionText.text = textMgr.GetText("Rank") + ":" + rank + " " + textMgr.GetText("Luck") + ":" + luck;
			}
		}

		/// <summary>
		/// Raised by the row's Button.
		/// </summary>
		private void OnClick()
		{
			onItemClick.Invoke(this);
		}
	}
}
