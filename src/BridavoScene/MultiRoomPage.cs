/*
 * Runs the multiplayer room screen. On a non-client, Start starts a lobby host and shows the local
 * IP. Start also locks the main menu while the room is open. The start button toggles the local
 * lobby player's ready state and its color. Leaving the page unlocks the menu and stops the
 * network unless the player is still marked ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using MelmeRa.NetworkLobby;
using MelmeRa.THStrike;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;

namespace MelmeRa.BridavoScene
{
	public class MultiRoomPage : PageBase
	{
		[SerializeField] private Text m_ip = null;
		[SerializeField] private GameObject m_startButtonObj = null;
		[SerializeField] private Color m_readyColor;
		[SerializeField] private Transform m_itemParent = null;
		[SerializeField] private GameObject m_itemPrefab = null;
		[SerializeField] private GameObject m_iconPrefab = null;
		[SerializeField] private GameObject m_dialogPrefab = null;
		/// <summary>
		/// True while ready; when the page is destroyed in this state, the connection is left
		/// running.
		/// </summary>
		private bool m_ready;
		/// <summary>
		/// Set on quit so OnDestroy skips the menu and network calls during shutdown.
		/// </summary>
		private bool m_appQuit;
		private MasterDB m_masterDB;
		private GameMaster m_gm;
		private Color m_notReadyColor;

		protected override void Start()
		{
			base.Start();

			m_masterDB = MasterDB.Instance;
			m_gm = GameMaster.Instance;

			if (!m_gm.isClient)
			{
				TextManager textMgr = TextManager.Instance;
				m_startButtonObj.GetComponentInChildren<Text>().text = textMgr.GetText("Start");
				m_ip.text = "LocalIP:" + Network.player.ipAddress;
				LobbyManager.Instance.StartHost();
			}
			else
			{
				m_ip.text = string.Empty;
			}

			MainMenu.Instance.SetInteractable(false);
			// The button's initial color is cached as the not-ready color that is restored when
			// readiness is withdrawn.
			m_notReadyColor = m_startButtonObj.GetComponent<Image>().color;
		}

		private void OnApplicationQuit()
		{
			m_appQuit = true;
		}

		private void OnDestroy()
		{
			if (!m_appQuit)
			{
				MainMenu.Instance.SetInteractable(true);
				if (!m_ready)
				{
					NetworkStop();
				}
			}
		}


		public void OnGameStartButton()
		{
			TextManager textMgr = TextManager.Instance;

			List<LobbyPlayer> lobbyPlayerList = LobbyPlayerList.Instance.lobbyPlayerList;
			// The local player is the lobby entry whose playerControllerId matches LobbyManager's
			// playerID.
			LobbyPlayer myLobbyPlayer = lobbyPlayerList.Find( player => player.playerControllerId == LobbyManager.Instance.playerID );
			
			if (m_ready)
			{
				myLobbyPlayer.SendNotReadyToBeginMessage();
				m_startButtonObj.GetComponent<Image>().color = m_notReadyColor;
			}
			else
			{
				myLobbyPlayer.SendReadyToBeginMessage();
				m_startButtonObj.GetComponent<Image>().color = m_readyColor;
			}

			m_ready = !m_ready;
		}

		public void OnCancelButton()
		{
			// Clearing ready first makes OnDestroy stop the network once the page is left.
			m_ready = false;
			OnReturnPage();
		}

		/// <summary>
		/// Ends the room's session: the host stops its host, a client its client.
		/// </summary>
		public static void NetworkStop()
		{
			if (GameMaster.Instance.isClient)
			{
				LobbyManager.Instance.StopClient();
			}
			else
			{
				LobbyManager.Instance.StopHost();
			}
		}
	}
}
