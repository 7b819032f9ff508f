/*
 * Extends Unity's networking lobby manager and exposes itself through a static Instance set in
 * Start. It records the match ID when matchmaking creates a match, stops matchmaker and host when
 * the match is destroyed, and moves all players to the play scene as soon as the lobby reports
 * everyone ready. Server-side player creation instantiates the configured prefabs, and a LobbyHook
 * on the same object, if present, receives the lobby-to-game player handoff. On client disconnect
 * it returns to the Main scene and its connect page.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using MelmeRa.Manager;
using MelmeRa.BridavoScene;

namespace MelmeRa.NetworkLobby
{
    public class LobbyManager : NetworkLobbyManager
    {

        private static LobbyManager s_instance;
        private bool m_isMatch;
        private UInt64 m_currentMatchID;
        protected LobbyHook m_hook;
        /// <summary>
        /// Holds the controller ID of the most recent lobby player created on the server; each
        /// creation overwrites it.
        /// </summary>
        public short playerID { get; private set; }

        public static LobbyManager Instance
        {
            get { return s_instance; }
        }

        void Start()
        {
            s_instance = this;

            // May be null; the scene-loaded callback checks it before use.
            m_hook = GetComponent<LobbyHook>();
        }

        public override void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            base.OnMatchCreate(success, extendedInfo, matchInfo);
            // A failed create brings no match info and makes no match.
            if (success)
            {
                m_currentMatchID = (System.UInt64)matchInfo.networkId;
                m_isMatch = true;
            }
        }

        public override void OnDestroyMatch(bool success, string extendedInfo)
        {
            base.OnDestroyMatch(success, extendedInfo);
            // After the base handles the result, matchmaking and the host are stopped whether or
            // not the destroy succeeded.
            StopMatchMaker();
            StopHost();
        }

        public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            if (m_hook)
            {
                m_hook.OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer, gamePlayer);
            }

            // Returns true whether or not a hook is attached.
            return true;
        }

        /// <summary>
        /// This and the other overrides that only call the base leave the base behaviour unchanged.
        /// </summary>
        public override void OnLobbyServerConnect(NetworkConnection conn)
        {
            base.OnLobbyServerConnect(conn);
        }

        public override void OnLobbyServerDisconnect(NetworkConnection conn)
        {
            base.OnLobbyServerDisconnect(conn);
        }

        public override GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
        {
            // Instantiated straight from the configured prefab, with no per-player setup.
            GameObject gamePlayer = GameObject.Instantiate(base.gamePlayerPrefab);
            return gamePlayer;
        }

        public override GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId)
        {
            playerID = playerControllerId;
            // The lobby prefab is held as a component, so its GameObject is what gets
            // instantiated.
            GameObject lobbyPlayer = Instantiate(base.lobbyPlayerPrefab.gameObject);
            return lobbyPlayer;
        }

        public override void OnLobbyServerPlayerRemoved(NetworkConnection conn, short playerControllerId)
        {
            base.OnLobbyServerPlayerRemoved(conn, playerControllerId);
        }

        public override void OnLobbyServerPlayersReady()
        {
            // Changes scene at once, without calling the base.
            ServerChangeScene(playScene);
        }

        public override void OnLobbyServerSceneChanged(string sceneName)
        {
            base.OnLobbyServerSceneChanged(sceneName);
        }

        public override void OnLobbyStartHost()
        {
            base.OnLobbyStartHost();
        }

        public override void OnLobbyStopHost()
        {
            base.OnLobbyStopHost();
        }

        public override void OnLobbyStartServer()
        {
            base.OnLobbyStartServer();
        }

        public override void OnLobbyClientEnter()
        {
            base.OnLobbyClientEnter();
        }

        public override void OnLobbyClientExit()
        {
            base.OnLobbyClientExit();
        }

        public override void OnLobbyClientConnect(NetworkConnection conn)
        {
            base.OnLobbyClientConnect(conn);
        }

        public override void OnLobbyClientDisconnect(NetworkConnection conn)
        {
            base.OnLobbyClientDisconnect(conn);
            // The callback runs after Main has loaded; it reactivates the main scene object and
            // opens the connect page, so both must exist in Main.
            BridavoSceneManager.Instance.LoadScene("Main", () =>
            {
                MainScene.Instance.gameObject.SetActive(true);
                PageManager.Instance.PageChange("ConnectPage");
            });
        }

        public override void OnLobbyClientSceneChanged(NetworkConnection conn)
        {
            base.OnLobbyClientSceneChanged(conn);
        }

        public override void OnLobbyClientAddPlayerFailed()
        {
            base.OnLobbyClientAddPlayerFailed();
        }

        public override void OnLobbyStartClient(NetworkClient lobbyClient)
        {
            base.OnLobbyStartClient(lobbyClient);
        }

        public override void OnLobbyStopClient()
        {
            base.OnLobbyStopClient();
        }
    }
}
