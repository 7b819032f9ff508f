using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Items an evolution needs (EvolutionMaterialTable) against the items owned: one text per
	/// needed item, and flag true when all are owned. Done uses them up.
	/// </summary>
	public class ItemMaterialBox : MonoBehaviour
	{
		/// <summary>
		/// Number of item slots of an EvolutionMaterialTable row.
		/// </summary>
		private const int SLOT_COUNT = 5;

		/// <summary>
		/// One text per slot: "name owned/needed"; texts of unused slots are emptied.
		/// </summary>
		[SerializeField]
		private Text[] m_itemTexts = new Text[0];

		/// <summary>
		/// Colour of a text whose item is owned in full.
		/// </summary>
		[SerializeField]
		private Color m_enoughColor = Color.white;

		/// <summary>
		/// Colour of a text whose item is short.
		/// </summary>
		[SerializeField]
		private Color m_shortColor = Color.red;

		private int m_charaID = -1;
		private List<int> m_itemIDs = new List<int>();
		private List<int> m_counts = new List<int>();

		/// <summary>
		/// True when every needed item is owned in full.
		/// </summary>
		public bool flag { get; private set; }

		/// <summary>
		/// Shows the items the evolution of character charaID needs. A character with no row
		/// needs nothing.
		/// </summary>
		public void SetMaterial(int charaID)
		{
			MasterDB masterDB = MasterDB.Instance;
			m_charaID = charaID;
			m_itemIDs.Clear();
			m_counts.Clear();

			EvolutionMaterialTable table = masterDB.GetEvolutionMaterial(charaID);
			if (table != null)
			{
				AddNeed(table.Item_1, table.Count_1);
				AddNeed(table.Item_2, table.Count_2);
				AddNeed(table.Item_3, table.Count_3);
				AddNeed(table.Item_4, table.Count_4);
				AddNeed(table.Item_5, table.Count_5);
			}

			flag = true;
			for (int i = 0; i < SLOT_COUNT; i++)
			{
				Text text = (i < m_itemTexts.Length) ? m_itemTexts[i] : null;
				if (i >= m_itemIDs.Count)
				{
					if (text != null)
					{
						text.text = string.Empty;
					}
					continue;
				}
				int owned = GetOwnedCount(m_itemIDs[i]);
				bool enough = owned >= m_counts[i];
				if (!enough)
				{
					flag = false;
				}
				if (text != null)
				{
					MaterialTable item = masterDB.GetMaterialData(m_itemIDs[i]);
					string name = (item != null) ? item.Name : m_itemIDs[i].ToString();
					text.text = name + " " + owned + "/" + m_counts[i];
					text.color = enough ? m_enoughColor : m_shortColor;
				}
			}
		}

		/// <summary>
		/// Uses up the needed items when all are owned, then shows what is left.
		/// </summary>
		public void Done()
		{
			if (!flag)
			{
				return;
			}
			MasterDB masterDB = MasterDB.Instance;
			for (int i = 0; i < m_itemIDs.Count; i++)
			{
				masterDB.AddItem(m_itemIDs[i], -m_counts[i]);
			}
			SetMaterial(m_charaID);
		}

		/// <summary>
		/// A slot with a count of 0 or less needs nothing.
		/// </summary>
		private void AddNeed(int itemID, int count)
		{
			if (count > 0)
			{
				m_itemIDs.Add(itemID);
				m_counts.Add(count);
			}
		}

		private int GetOwnedCount(int itemID)
		{
			ItemData item = MasterDB.Instance.GetItem(itemID);
			return (item != null) ? item.Count : 0;
		}
	}
}
