/*
 * Shows one page of matchmaker matches as rows in a list. Enabling the object requests page 0, and
 * the update button requests again the page last asked for. The matchmaker's reply goes to
 * OnGUIMatchList, which clears the old rows and adds one prefab per returned match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

namespace MelmeRa.NetworkLobby
{
    public class MatchList : MonoBehaviour
    {
        int m_currentPage;

        [SerializeField]
        RectTransform m_matchListContents;
        [SerializeField]
        GameObject m_listItemPrefab;
        [SerializeField]
        int m_resultPageSize = 6;
        [SerializeField]
        string m_matchFilter = string.Empty;

        void OnEnable()
        {
            UpdateMatchList(0);
        }

        public void OnGUIMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
        {
            // Destroy the old list match prefabs
            foreach (Transform child in m_matchListContents)
            {
                Destroy(child.gameObject);
            }

            // A failed request brings no match list: the old rows go and none are added.
            if (!success)
            {
                return;
            }

            // Rows are created one per match, but no match data is given to them here.
            for (int i = 0; i < matches.Count; ++i)
            {
                // Create one list match prefab
                GameObject listItemObj = Instantiate(m_listItemPrefab);
                listItemObj.transform.SetParent(m_matchListContents, false);
            }
        }

        public void UpdateMatchList(int page)
        {
            // The page is saved before the request is made, so a refresh repeats it even if that
            // reply fails.
            m_currentPage = page;

            LobbyManager lobby = LobbyManager.Instance;

            // Asks for up to m_resultPageSize matches on this page whose names fit m_matchFilter,
            // leaving out private matches, with the Elo target and request domain both 0. The
            // result arrives later through OnGUIMatchList.
            lobby.matchMaker.ListMatches(
                page,
                m_resultPageSize,
                m_matchFilter,
                true,
                0,
                0,
                OnGUIMatchList);
        }

        public void OnUpdateButtonClick()
        {
            UpdateMatchList(m_currentPage);
        }
    }
}
