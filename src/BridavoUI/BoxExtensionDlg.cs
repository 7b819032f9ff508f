/*
 * Lets the player spend gold coins to enlarge the box capacity at five slots per coin. Awake
 * writes each option's label from a localized format using its slot count and coin cost. OnButton
 * receives the coin cost of the pressed option and runs three checks against MasterDB: box already
 * at maximum, not enough coins, and box would pass the maximum. Each failed check opens an error
 * DialogBox and stops. Otherwise a confirmation opens, and its OK button deducts the coins, adds
 * the slots, refreshes the main scene's coin display, shows a result dialog and saves.
 */
using UnityEngine;
using UnityEngine.UI;

using MelmeRa.Manager;
using MelmeRa.BridavoScene;

namespace MelmeRa.BridavoUI
{
	public class BoxExtensionDlg : DialogBase
	{
		[System.Serializable]
		public struct ItemData
		{
			public Text m_text;
			public int m_coinCounc;
		}

		/// <summary>
		/// ゴールドコイン1枚で拡張する枠数
		/// </summary>
		private const int ADD_BOX = 5;

		[SerializeField]
		private ItemData[]	m_itemData;
		[SerializeField]
		private GameObject	m_dialogPrefab;

		protected override void Awake()
		{
			base.Awake();

			var textMgr = TextManager.Instance;
			foreach(var itemData in m_itemData)
			{
				// The format receives the slot count as {0} and the coin cost as {1}. For example,
				// m_coinCounc 2 gives 10 and 2.
				itemData.m_text.text = string.Format(textMgr.GetText("BoxExtensionMsg"), ADD_BOX * itemData.m_coinCounc, itemData.m_coinCounc);
			}
		}

		public void OnClose()
		{
			Close();
		}

		public void OnButton(int coin)
		{			
			var masterDB = SingletonMonoBehaviour<MasterDB>.Instance;
			var textMgr = TextManager.Instance;
			// addBox is five slots per coin spent, so coin 3 gives 15.
			int addBox = ADD_BOX * coin;

			//最大数だった場合は拡張不可
			if (masterDB.GetBoxSize() == MasterDB.MAX_BOX_SIZE)
			{
				// This case is checked before the balance, so a full box reports that it is full
				// whatever the coin count.
				var dlgObj = GameObject.Instantiate(m_dialogPrefab);
				var dlg = dlgObj.GetComponent<DialogBox>();
				dlg.leftButtonText = textMgr.GetText("OK");
				dlg.rightButtonEnable = false;
				dlg.caption = textMgr.GetText("Error");
				dlg.message = textMgr.GetText("DlgMessage21");

				return;
			}

			//ゴールドコイン不足
			if (masterDB.GetGCoin() < coin)	
			{
				var dlgObj = GameObject.Instantiate(m_dialogPrefab);
				var dlg = dlgObj.GetComponent<DialogBox>();
				dlg.leftButtonText = textMgr.GetText("OK");
				dlg.rightButtonEnable = false;
				dlg.caption = textMgr.GetText("Error");
				dlg.message = textMgr.GetText("DlgMessage6");

				return;
			}

			//拡張したとき最大値を超えてしまうのか
			if (masterDB.GetBoxSize() + addBox > MasterDB.MAX_BOX_SIZE)
			{
				// Example: a box three slots below the maximum with coin 1 (addBox 5) ends here
				// even though the coins suffice.
				var dlgObj = GameObject.Instantiate(m_dialogPrefab);
				var dlg = dlgObj.GetComponent<DialogBox>();
				dlg.leftButtonText = textMgr.GetText("OK");
				dlg.rightButtonEnable = false;
				dlg.caption = textMgr.GetText("Error");
				dlg.message = textMgr.GetText("DlgMessage19");

				return;
			}

			//購入確認ダイアログをだす
			if (masterDB.GetGCoin() >= coin)
			{
				// The shortfall case has already returned, so this branch runs whenever the
				// earlier checks pass.
				var dlgObj = GameObject.Instantiate(m_dialogPrefab);
				var dlg = dlgObj.GetComponent<DialogBox>();
				dlg.leftButtonText = textMgr.GetText("OK");
				dlg.rightButtonText = textMgr.GetText("Cancel");
				dlg.caption = textMgr.GetText("Confirmation");
				dlg.message = string.Format(textMgr.GetText("DlgMessage22"), addBox.ToString());
				// The callback runs for either button, and only the left (OK) button commits. dlg
				// is captured so the closure can read which side was pressed.
				dlg.onButtonClickCallback = delegate() 
				{
					if (dlg.isLeftButton)
					{
						// Coins are spent by adding the negative cost.
						masterDB.AddGCoin(-coin);
						masterDB.AddBoxSize(addBox);
						// Refreshes the main scene's coin count so the display matches the
						// deduction.
						SingletonMonoBehaviour<MainScene>.Instance.UpdateGatyaCoinCount();

						var lastDlgObj = GameObject.Instantiate(m_dialogPrefab);
						var lastDlg = lastDlgObj.GetComponent<DialogBox>();
						lastDlg.leftButtonText = textMgr.GetText("OK");
						lastDlg.rightButtonEnable = false;
						lastDlg.caption = textMgr.GetText("Confirmation");
						lastDlg.message = string.Format(textMgr.GetText("DlgMessage23"), addBox.ToString());
						// Saves once both the coin and box changes are applied.
						SingletonMonoBehaviour<MasterDB>.Instance.Save();
					}
				};
			}
		}
	}
}
