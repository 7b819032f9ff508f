/*
 * Opens the StageEditor scene and deactivates the lobby manager object once loading calls back.
 */
using UnityEngine;
using MelmeRa.Manager;
using MelmeRa.NetworkLobby;
using USM = MelmeRa.Manager.BridavoSceneManager;

namespace MelmeRa.BridavoScene
{
	public class OtherPage : PageBase
	{
		public void OnLevelEditor()
		{
			USM.Instance.LoadScene("StageEditor", () => {
				LobbyManager.Instance.gameObject.SetActive(false);
			});
		}
    }
}
