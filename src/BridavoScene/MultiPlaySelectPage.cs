/*
 * Chooses the multiplayer role: joining sets isClient and goes to team selection, while creating a
 * room clears it and goes to quest type selection.
 */
using UnityEngine;

namespace MelmeRa.BridavoScene
{
	public class MultiPlaySelectPage : PageBase
	{
		protected override void Start()
		{
			base.Start();
		}

		public void OnConnectionButton()
		{
			GameMaster.Instance.isClient = true;
			PageManager.Instance.PageChange("TeamSelectPage");
		}

		public void OnCreateRoomButton()
		{
			GameMaster.Instance.isClient = false;
			PageManager.Instance.PageChange("QuestTypeSelectPage");
		}
	}
}
