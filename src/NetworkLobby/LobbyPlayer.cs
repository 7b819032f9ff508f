/*
 * One player's entry in a UNET network lobby, with its name, ready status and two-character icon
 * row. On start, the local player sends its user name and its team's two characters to the server
 * through Commands. The server writes them into SyncVars, and on clients the hooks store each new
 * value and update the name text, the status text and the icons. When the entry enters the lobby
 * it registers with LobbyPlayerList and runs the hooks by hand. Ready changes send the localized
 * status text, and destroying the object unregisters it.
 */
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace MelmeRa.NetworkLobby
{
    public class LobbyPlayer : NetworkLobbyPlayer
    {
        /// <summary>
        /// In UNET a SyncVar with a hook does not assign the field on clients by itself; the hook
        /// receives the new value, so each hook here stores it before updating the UI.
        /// </summary>
        [SerializeField, SyncVar(hook = "OnCharacter1")]
        CharacterData m_character1;
        [SerializeField, SyncVar(hook = "OnCharacter2")]
        CharacterData m_character2;

        [SerializeField]
        Text m_userNameText;
        [SerializeField]
        Text m_statusText;
        [SerializeField]
        RectTransform m_iconParent;
        [SerializeField]
        GameObject m_iconPrefab;
        [SerializeField]
        GameObject m_characterViewPrefab;

        [SyncVar(hook = "OnQuestTitle")]
        string m_questTitle = "QuestTitle";
        [SerializeField, SyncVar(hook = "OnUserName")]
        string m_userName = "Unknown";
        [SerializeField, SyncVar(hook = "OnState")]
        string m_state = "NotReady";


        public CharacterData character1
        {
            get
            {
                return m_character1;
            }
        }
        public CharacterData character2
        {
            get
            {
                return m_character2;
            }
        }

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            MasterDB masterDB = MasterDB.Instance;

            // Commands can be sent only from an object the client has authority over, so the name
            // and characters are sent once this object becomes the local player.
            CmdChangeUserName(masterDB.GetUserName());
            TeamID teamID = masterDB.GetTeam(masterDB.GetTeamID());
            // The team's two GUIDs pick the two box characters that are shown in this player's
            // icon row.
            CharacterData chara1 = masterDB.GetBoxCharacter(teamID.GUID_A);
            CharacterData chara2 = masterDB.GetBoxCharacter(teamID.GUID_B);

            // New CharacterData objects built from the box entries are sent, not the box entries
            // themselves.
            CmdSetCharacterInfo(new CharacterData(chara1), new CharacterData(chara2));
        }

        /// <summary>
        /// SyncVar hooks fire only on later changes, so they are run here by hand to show values
        /// already present when this player appears in the lobby. The status shows the synced
        /// state, or the local not-ready text while m_state still holds its default key.
        /// </summary>
        public override void OnClientEnterLobby()
        {
            Manager.TextManager textManager = Manager.TextManager.Instance;
            base.OnClientEnterLobby();
            LobbyPlayerList.Instance.AddPlayer(this);
            OnQuestTitle(GameMaster.Instance.levelData.title);
            OnUserName(m_userName);
            OnCharacter1(m_character1);
            OnCharacter2(m_character2);
            OnState(textManager.GetText(m_state));
        }

        public override void OnClientReady(bool readyState)
        {
            Manager.TextManager textManager = Manager.TextManager.Instance;
            base.OnClientReady(readyState);

            if (readyState)
            {
                // The localized text itself is synced, so every client shows the words that the
                // sending client's TextManager produced.
                CmdChangeState(textManager.GetText("Ready"));
            }
            else
            {
                CmdChangeState(textManager.GetText("NotReady"));
            }
        }

        public void OnDestroy()
        {
            // Depends on a LobbyPlayerList having run Start, because Instance is set there.
            LobbyPlayerList.Instance.RemovePlayer(this);
        }

        private void CreateIcon(CharacterData info)
        {
            GameObject obj = Instantiate(m_iconPrefab);
            RectTransform rectTransform = obj.transform as RectTransform;
            CharacterCell cell = obj.GetComponent<CharacterCell>();
            cell.data = info;
            cell.runAnimationLockAndLikeIcon = false;
            cell.markVisible = false;
            cell.UpdateIcon();
            // The icon is configured first and then parented with false, so it takes its layout
            // from m_iconParent.
            obj.transform.SetParent(m_iconParent, false);

            // Each click on the icon opens a new CharacterView for that icon's data. Nothing here
            // closes or reuses a view opened earlier.
            cell.onClick += c =>
            {
                GameObject cobj = Instantiate(m_characterViewPrefab);
                CharacterView cv = cobj.GetComponent<CharacterView>();
                cv.LoadCharacter(c);
                cv.visibleLockAndLike = false;
            };
        }

        public void OnQuestTitle(string newTitle)
        {
            m_questTitle = newTitle;
        }
        public void OnUserName(string newName)
        {
            m_userName = newName;
            m_userNameText.text = m_userName;
        }
        /// <summary>
        /// The row shows the current pair: character 1 clears the old icons, character 2 follows it.
        /// </summary>
        public void OnCharacter1(CharacterData info)
        {
            m_character1 = info;
            foreach (Transform child in m_iconParent)
            {
                Destroy(child.gameObject);
            }
            CreateIcon(info);
        }
        public void OnCharacter2(CharacterData info)
        {
            m_character2 = info;
            CreateIcon(info);
        }
        public void OnState(string newState)
        {
            m_state = newState;
            m_statusText.text = m_state;
        }

        /// <summary>
        /// Commands run on the server, and assigning the SyncVar there sends the value to clients,
        /// whose hook updates the UI.
        /// </summary>
        [Command]
        public void CmdChangeQuestTitle(string newTitle)
        {
            m_questTitle = newTitle;
        }

        [Command]
        public void CmdChangeUserName(string newName)
        {
            m_userName = newName;
        }
        [Command]
        public void CmdChangeState(string newState)
        {
            m_state = newState;
        }
        [Command]
        public void CmdSetCharacterInfo(CharacterData chara1, CharacterData chara2)
        {
            m_character1 = chara1;
            m_character2 = chara2;
        }
    }
}
