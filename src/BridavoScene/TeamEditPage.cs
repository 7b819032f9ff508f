/*
 * Builds the team editing screen from eight TeamMemberBox entries, one for each team ID from 0 to
 * 7, and a SlideBox that selects the current team. Each box hides the main panel when clicked and
 * shows it again when closed. The slide box starts at the team ID saved in MasterDB and writes
 * each later change back to it.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// チーム編成に相当するページクラス
    /// </summary>
    public class TeamEditPage : PageBase
    {
        private const int TEAM_COUNT = 8;

        private List<TeamMemberBox> m_teamMemberBox;
        [SerializeField] private GameObject m_mainObj;
        [SerializeField] private GameObject m_teamBoxPrefab;
        [SerializeField] private Transform m_teamBoxParent;
        [SerializeField] private Transform m_characterBoxParent;
        [SerializeField] private SlideBox m_slideBox;

        private float m_scrollPoint;
        private int m_scrollIndex;

        protected override void Start()
        {
            base.Start();

            // With eight teams this is 1/8 = 0.125.
            m_scrollPoint = 1f / TEAM_COUNT;

            m_teamMemberBox = new List<TeamMemberBox>();
            for (int i = 0; i < TEAM_COUNT; i++)
            {
                GameObject obj = Instantiate(m_teamBoxPrefab);
                TeamMemberBox member = obj.GetComponent<TeamMemberBox>();

                obj.transform.SetParent(m_teamBoxParent, worldPositionStays: false);
                member.characterBoxParent = m_characterBoxParent;
                member.TeamID = i;
                member.onClickCallback = delegate {
                    m_mainObj.SetActive(false);
                };
                member.onCloseCallback = delegate {
                    m_mainObj.SetActive(true);
                };
                // Init runs after the parent, TeamID and both callbacks are set on the box.
                member.Init();

                m_teamMemberBox.Add(member);
            }

            // The index is set before onValueChangeCallback is attached, so this first set does
            // not reach that callback.
            m_slideBox.SetIndex(SingletonMonoBehaviour<MasterDB>.Instance.GetTeamID());
            m_slideBox.onValueChangeCallback = delegate
            {
                SingletonMonoBehaviour<MasterDB>.Instance.SetTeamID(m_slideBox.index);
            };
        }
    }
}
