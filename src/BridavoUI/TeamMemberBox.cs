/*
 * Edits the member slots of the team whose id is TeamID. Init rebuilds the slot icons from the
 * team's guid array in MasterDB. OnClick opens the shared CharacterBox and installs its callbacks.
 * Picking a character puts it in the clicked slot; if that character already sat in another slot,
 * the clicked slot's previous occupant moves there. SetCharacter creates the icon under the slot's
 * parent, writes the GUID into MasterDB and saves. OnDestroy hands the shared box back through
 * HideIfOwnedBy and InteractableAll(true).
 */
using UnityEngine;
using MelmeRa.THStrike;
using System.Collections.Generic;

namespace MelmeRa.BridavoUI
{
    public class TeamMemberBox : MonoBehaviour
    {
        public delegate void OnClickCallback();
        public delegate void OnCloseCallback();
        public OnClickCallback onClickCallback{get;set;}
        public OnCloseCallback onCloseCallback { get; set; }
        public int              TeamID{get;set;}

        private GameObject[] m_iconObjects;
        private CharacterBox m_charaBox;
        public Transform     characterBoxParent { get; set; }
        [SerializeField]
        private List<Transform> m_iconParents;
        [SerializeField]
        private GameObject m_iconPrefab;
        [SerializeField]
        private GameObject m_characterViewPrefab;

        private void Awake()
        {
            m_charaBox = CharacterBox.Instance;
            
        }

        private void OnDestroy()
        {
            m_charaBox.HideIfOwnedBy(this);
            m_charaBox.InteractableAll(true);
        }

        public void Init()
        {
            if (m_iconObjects != null)
            {
                // Destroys the icons from an earlier Init, so calling it again rebuilds the slots
                // instead of stacking new icons.
                for (int i = 0; i < THStrike.TeamID.COUNT; i++)
                    Destroy(m_iconObjects[i]);
            }

            m_iconObjects = new GameObject[THStrike.TeamID.COUNT];
            var team = SingletonMonoBehaviour<MasterDB>.Instance.GetTeam(TeamID);
            for (int i = 0; i < THStrike.TeamID.COUNT; ++i)
            {
                // The guid "0" marks an empty slot, and such a slot gets no icon.
                if (team.guidArray[i] == "0")
                    continue;
                var data = SingletonMonoBehaviour<MasterDB>.Instance.GetBoxCharacter(team.guidArray[i]);
                if (data != null)
                    SetCharacter(i, new CharacterData(data));
            }
        }

        public void OnClick(int number)
        {
            m_charaBox.VisibleCharacterBox(true);
            var team = SingletonMonoBehaviour<MasterDB>.Instance.GetTeam(TeamID);
            // Swap trace: with slots A, B, C, clicking slot 0 and picking C finds C at i = 2. It
            // loads slot 0's character A and sets it into slot 2, then sets C into slot 0, giving
            // C, B, A. If the lookup for the clicked slot's guid returns null, the other slot is
            // cleared instead.
            m_charaBox.onClickIconCallback = (CharacterCell cell) =>
            {
                for(int i = 0; i < THStrike.TeamID.COUNT; ++i)
                {
                    if (team.guidArray[i] == cell.data.GUID)
                    {
                        var data = SingletonMonoBehaviour<MasterDB>.Instance.GetBoxCharacter(team.guidArray[number]);
                        SetCharacter(i, data);
                        break;
                    }
                }
                SetCharacter(number, cell.data);
                
                if (onCloseCallback != null)
                    onCloseCallback();

                m_charaBox.VisibleCharacterBox(false);
            };
            m_charaBox.onReturnCallback = ()=>
            {
                if (onCloseCallback != null)
                    onCloseCallback();

                m_charaBox.VisibleCharacterBox(false);
            };
            
            // Every hold on an icon instantiates a fresh view from m_characterViewPrefab and loads
            // the held cell into it.
            m_charaBox.onClickIconStayCallback = (CharacterCell cell) =>
            {
                var obj = Instantiate(m_characterViewPrefab);
                var view = obj.GetComponent<CharacterView>();
                view.LoadCharacter(cell);
            };
            

            if (onClickCallback != null)
                onClickCallback();
        }

        private void SetCharacter(int number,CharacterData data)
        {
            // Null data clears the slot in MasterDB and destroys its icon; this path does not call
            // Save.
            if(data == null)
            {
                SingletonMonoBehaviour<MasterDB>.Instance.SetTeamMember(number, TeamID, null);
                Destroy(m_iconObjects[number]);
                return;
            }

            if (m_iconObjects[number] != null)
            {
                Destroy(m_iconObjects[number]);
            }
                
            m_iconObjects[number] = Instantiate(m_iconPrefab);
            var cell = m_iconObjects[number].GetComponent<CharacterCell>();
            cell.data = new CharacterData(data);
            cell.UpdateIcon();

            m_iconObjects[number].transform.SetParent(m_iconParents[number], false);
            
            // Turning raycastTarget off keeps the icon out of pointer raycasts, so clicks reach
            // whatever lies beneath it.
            m_iconObjects[number].GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
            SingletonMonoBehaviour<MasterDB>.Instance.SetTeamMember(number, TeamID, data.GUID);
            // Every filled assignment saves MasterDB at once, so a swap between two filled slots
            // saves twice.
            SingletonMonoBehaviour<MasterDB>.Instance.Save();
        }
    }
}
