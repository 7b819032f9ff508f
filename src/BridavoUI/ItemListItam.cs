using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Row of the owned item list: an item's name and how many are owned.
	/// </summary>
	public class ItemListItam : MonoBehaviour
	{
		/// <summary>
		/// Text that shows the item's name.
		/// </summary>
		[SerializeField]
		private Text m_nameText = null;

		/// <summary>
		/// Text that shows the count owned.
		/// </summary>
		[SerializeField]
		private Text m_countText = null;

		/// <summary>
		/// Shows the item (its name from the material master data) and its count.
		/// </summary>
		public void Init(int itemID, int count)
		{
			MaterialTable item = MasterDB.Instance.GetMaterialData(itemID);
			if (m_nameText != null)
			{
				m_nameText.text = (item != null) ? item.Name : itemID.ToString();
			}
			if (m_countText != null)
			{
				m_countText.text = "x" + count;
			}
		}
	}
}
