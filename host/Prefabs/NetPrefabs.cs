using UnityEngine;
using UnityEngine.Networking;
using MelmeRa.NetworkLobby;

namespace Bridavo.Host
{
	/// <summary>The lobby's prefabs (lobby player, game player) and the LobbyManager's inspector values.</summary>
	public static class NetPrefabs
	{
		/// <summary>Gives the LobbyManager its prefabs and scenes.</summary>
		public static void Wire(LobbyManager lobby)
		{
			GameObject player = UiKit.Root("LobbyPlayer", true);
			LobbyPlayer lobbyPlayer = player.AddComponent<LobbyPlayer>();
			UiKit.Wire(lobbyPlayer);
			lobby.lobbyPlayerPrefab = lobbyPlayer;

			GameObject gamePlayer = UiKit.Root("GamePlayer", true);
			lobby.gamePlayerPrefab = gamePlayer;
			lobby.lobbyScene = "Main";
			// The loading scene, as in single play: it hides the hub (MainScene) and loads GamePlay, and the
			// battle's ways back to Main show the hub again.
			lobby.playScene = "NowLoading";
		}
	}
}
