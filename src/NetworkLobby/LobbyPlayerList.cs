/*
 * Keeps the list of lobby players shown in the lobby UI and exposes it through a static Instance.
 * LobbyPlayer entries add themselves when they enter the lobby and remove themselves when
 * destroyed. Adding an entry also moves it under the list's content transform.
 */
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelmeRa.NetworkLobby
{
    public class LobbyPlayerList : MonoBehaviour
    {
        static LobbyPlayerList s_instance = null;

        [SerializeField]
        RectTransform m_playerListContents = null;

        List<LobbyPlayer> m_players = new List<LobbyPlayer>();

        public static LobbyPlayerList Instance
        {
            get
            {
                return s_instance;
            }
        }

        void Start()
        {
            // Instance stays null until Start runs, and a later LobbyPlayerList that starts
            // replaces it.
            s_instance = this;
        }

        public void AddPlayer(LobbyPlayer lobbyPlayer)
        {
            // A duplicate add is ignored, so the player is neither listed twice nor reparented
            // again.
            if (m_players.Contains(lobbyPlayer))
                return;

            m_players.Add(lobbyPlayer);
            lobbyPlayer.transform.SetParent(m_playerListContents, false);
        }

        public void RemovePlayer(LobbyPlayer player)
        {
            // Removing a player that is not in the list does nothing.
            m_players.Remove(player);
        }

        public List<LobbyPlayer> lobbyPlayerList
        {
            get
            {
                // The live list is returned, so callers see later adds and removals and can change
                // it.
                return m_players;
            }
        }
    }
}
