using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Row of the mission list: shows a mission, its reward and whether its condition is met, and
	/// raises onMissionItemClick with itself when tapped.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class MissionItem : MonoBehaviour
	{
		/// <summary>
		/// Event raised with the tapped row.
		/// </summary>
		[System.Serializable]
		public class Callback : UnityEvent<MissionItem> { }

		/// <summary>
		/// Text that shows the mission's name.
		/// </summary>
		[SerializeField]
		private Text m_nameText = null;

		/// <summary>
		/// Text that shows the reward and its count.
		/// </summary>
		[SerializeField]
		private Text m_rewardText = null;

		/// <summary>
		/// Shown while the mission's condition is met (its reward can be claimed).
		/// </summary>
		[SerializeField]
		private GameObject m_clearMark = null;

		private MissionTable m_mission;
		private string m_itemName = string.Empty;
		private bool m_isClear;

		/// <summary>
		/// Raised with this row when it is tapped.
		/// </summary>
		public Callback onMissionItemClick = new Callback();

		/// <summary>
		/// Mission the row stands for.
		/// </summary>
		public MissionTable mission
		{
			get { return m_mission; }
		}

		/// <summary>
		/// Name of the reward.
		/// </summary>
		public string itemName
		{
			get { return m_itemName; }
		}

		/// <summary>
		/// True when the mission's condition is met.
		/// </summary>
		public bool isClear
		{
			get { return m_isClear; }
			set
			{
				m_isClear = value;
				if (m_clearMark != null)
				{
					m_clearMark.SetActive(value);
				}
			}
		}

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Shows the mission on the row.
		/// </summary>
		public void Load(MissionTable mission)
		{
			m_mission = mission;
			m_itemName = GetItemName((ItemType)mission.ItemType, mission.ItemID);
			if (m_nameText != null)
			{
				m_nameText.text = mission.Name;
			}
			if (m_rewardText != null)
			{
				m_rewardText.text = m_itemName + " x" + mission.ItemCount;
			}
		}

		/// <summary>
		/// Raised by the row's Button.
		/// </summary>
		private void OnClick()
		{
			onMissionItemClick.Invoke(this);
		}

		/// <summary>
		/// Name of a reward: the character's or item's name from the master data, else the text of
		/// its type.
		/// </summary>
		public static string GetItemName(ItemType itemType, int id)
		{
			MasterDB masterDB = MasterDB.Instance;
			switch (itemType)
			{
				case ItemType.Character:
				{
					CharacterTable chara = masterDB.GetCharacter(id);
					if (chara != null)
					{
						return chara.Name;
					}
				}
					break;
				case ItemType.Item:
				{
					MaterialTable item = masterDB.GetMaterialData(id);
					if (item != null)
					{
						return item.Name;
					}
				}
					break;
			}
			return TextManager.Instance.GetText(itemType.ToString());
		}
	}
}
