/*
 * Sets single or multi play mode on GameMaster and moves to quest type selection or multiplayer
 * role selection.
 */
using UnityEngine;

namespace MelmeRa.BridavoScene
{
	public class PlayModeSelectPage : PageBase
	{
		public void OnSinglePlay()
		{
			GameMaster.Instance.isMultiPlay = false;
			PageManager.Instance.PageChange("QuestTypeSelectPage");
		}

		public void OnMultiPlay()
		{
			GameMaster.Instance.isMultiPlay = true;
			PageManager.Instance.PageChange("MultiPlaySelectPage");
		}
	}
}
