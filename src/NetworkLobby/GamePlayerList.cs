/*
 * Keeps a shared list of player GameObjects, reached through Instance once Start has run; before
 * that, Instance is null. Adding the same player twice has no effect, and playerList hands out the
 * live list, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.NetworkLobby
{
    public class GamePlayerList : MonoBehaviour
    {

        private static GamePlayerList s_instance;

        private List<GameObject> m_players = new List<GameObject>();

        public static GamePlayerList Instance
        {
            get { return s_instance; }
        }

        // Use this for initialization
        private void Start()
        {
            s_instance = this;
        }

        public void AddPlayer(GameObject player)
        {
            if (m_players.Contains(player))
            {
                return;
            }

            m_players.Add(player);
        }

        public void RemovePlayer(GameObject player)
        {
            // Removing a player that is not in the list does nothing.
            m_players.Remove(player);
        }

        public List<GameObject> playerList
        {
            get { return m_players; }
        }
    }
}
