/*
 * Lists missions as clickable items and pays out their rewards. UpdateList refreshes mission
 * states from MasterDB and shows a wait dialog. It then clears the item parent and builds one
 * MissionItem for each uncleared mission in ID order, marking it claimable when its condition is
 * met. Clicking a claimable item grants the reward by item type, sets the mission's clear flag and
 * saves. It also opens a confirmation dialog whose button reruns UpdateList, so the claimed
 * mission drops out of the list.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.THStrike;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using System.Collections.Generic;
using System.Linq;

namespace MelmeRa.BridavoScene
{
	public class MissionPage : PageBase
	{
		[SerializeField] private RectTransform m_itemParent = null;
		[SerializeField] private GameObject m_missionItemPrefab = null;
		[SerializeField] private GameObject m_dialogPrefab = null;
		[SerializeField] private GameObject m_waitDlgPrefab = null;

		protected override void Start()
		{
			base.Start();
			// The list is built in a coroutine because UpdateList yields once per created item.
			StartCoroutine(UpdateList());
		}

		private IEnumerator UpdateList()
		{
			//------------------------------------------------------------------------------
			// ミッションフラグの更新
			//------------------------------------------------------------------------------
			MasterDB masterDB = MasterDB.Instance;
			// States are refreshed before any clear flag or condition is read below.
			masterDB.UpdateMissionStates();

			TextManager textMgr = TextManager.Instance;
			WaitDialogBox waitDlg = DialogBase.Create(m_waitDlgPrefab) as WaitDialogBox;
			waitDlg.caption = textMgr.GetText("PleaseWait");
			waitDlg.message = textMgr.GetText("DlgMessage35");

			//------------------------------------------------------------------------------
			// 登録されているアイテムを削除
			//------------------------------------------------------------------------------
			foreach(Transform transform in m_itemParent)
			{
				// Unity defers Destroy to the end of the frame, so the enumeration still visits
				// every old child, and the old items disappear while the new ones are being added.
				Destroy(transform.gameObject);
			}

			var missionStates = masterDB.GetMissionStates().OrderBy(data => data.ID);
			foreach(var state in missionStates)
			{
				var mission = masterDB.GetMission(state.ID);
				// Missions already claimed get no item.
				if (IsMissionClear(mission))
				{
					continue;
				}
				// A met condition marks the item claimable; otherwise it is listed but not
				// claimable.
				if (IsMissionClearConditions(mission))
				{
					MissionItem item = CreateItem();
					item.Load(mission);
					item.isClear = true;
					item.onMissionItemClick.AddListener( OnMissionItemClick );
				}
				else
				{
					MissionItem item = CreateItem();
					item.Load(mission);
					item.isClear = false;
					item.onMissionItemClick.AddListener( OnMissionItemClick );
				}

				// Only created items wait a frame, because skipped missions continue before this
				// yield. With 5 states and 2 already cleared, the list takes 3 frames.
				yield return null;
			}

			waitDlg.Close();
		}

		private void OnMissionItemClick(MissionItem item)
		{
			TextManager textMgr = TextManager.Instance;
			MasterDB masterDB = MasterDB.Instance;

			string message = string.Empty;

			if (item.isClear)
			{
				switch((ItemType)item.mission.ItemType)
				{
					case ItemType.Character:

						CharacterTable characterTable = masterDB.GetCharacter(item.mission.ItemID);
						// One CharacterData is added per unit: ItemCount 3 adds three box entries
						// with the same character ID, and 0 adds none.
						for(int i = 0; i < item.mission.ItemCount; i++)
						{
							CharacterData characterData = new CharacterData();
							characterData.ID = characterTable.ID;
							masterDB.AddBoxCharacter(characterData);
						}
						message = string.Format(textMgr.GetText("DlgMessage37"), item.itemName, item.mission.ItemCount);
						break;

					case ItemType.CopperCoin:

						masterDB.AddCoin(item.mission.ItemCount);
						MainScene.Instance.UpdateCoinCount();

						message = string.Format(textMgr.GetText("DlgMessage36"), item.itemName, item.mission.ItemCount);
						break;

					case ItemType.GoldCoin:

						masterDB.AddGCoin(item.mission.ItemCount);
						MainScene.Instance.UpdateGatyaCoinCount();

						message = string.Format(textMgr.GetText("DlgMessage36"), item.itemName, item.mission.ItemCount);
						break;

					case ItemType.Item:

						masterDB.AddItem(item.mission.ItemID, item.mission.ItemCount);

						message = string.Format(textMgr.GetText("DlgMessage36"), item.itemName, item.mission.ItemCount);
						break;
				}

				// ミッションフラグ更新
				var missionState = MasterDB.Instance.GetMissionState(item.mission.ID);
				// The flag is set after the reward so the next UpdateList skips this mission
				// through IsMissionClear.
				missionState.clearFlag = true;

				DialogBox dlg = DialogBase.Create(m_dialogPrefab) as DialogBox;
				dlg.caption = textMgr.GetText("Confirmation");
				dlg.message = message;
				dlg.leftButtonText = textMgr.GetText("OK");
				dlg.rightButtonEnable = false;
				dlg.onButtonClickCallback = () => {
					// The list is rebuilt only when the dialog button is pressed.
					StartCoroutine(UpdateList());
				};

				// Saving after both the reward and the clear flag are set stores them together.
				MasterDB.Instance.Save();
			}
			else
			{

			}
		}

		private MissionItem CreateItem()
		{
			// Passing false for worldPositionStays keeps the prefab's local layout under the item
			// parent.
			GameObject obj = Instantiate(m_missionItemPrefab, m_itemParent, false);

			return obj.GetComponent<MissionItem>();
		}

		private bool IsMissionClear(MissionTable missionTable)
		{
			var state = MasterDB.Instance.GetMissionState(missionTable.ID);
			return state.clearFlag;
		}

		private bool IsMissionClearConditions(MissionTable mission)
		{
			// Mission types other than UserRank and QuestClear never count as met, so their items
			// show as not claimable.
			switch((MissionType)mission.MissionType)
			{
				case MissionType.UserRank:
					return IsMissionClearConditions_UserRank(mission);
				case MissionType.QuestClear:
					return IsMissionClearConditions_QuestClear(mission);
			}
			return false;
		}

		private bool IsMissionClearConditions_UserRank(MissionTable mission)
		{
			int needRank = mission.Value1;

			// The condition is met when the rank reaches Value1: with Value1 5, a rank of 5 or
			// higher passes.
			if (MasterDB.Instance.GetRank() >= needRank)
			{
				return true;
			}

			return false;
		}

		private bool IsMissionClearConditions_QuestClear(MissionTable mission)
		{
			int needCount = mission.Value1;
			int targetLevelID = mission.Value2;

			var state = MasterDB.Instance.GetQuestState(mission.QuestID);
			// The condition is met only when a state exists for the mission's QuestID and is
			// marked clear; with no state yet, it is not met.
			if (state != null)
			{
				if (state.clear == true)
				{
					return true;
				}
			}

			return false;
		}
	}
}
