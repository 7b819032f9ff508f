using System.Linq;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The LAN lobby, run through the host as the player does: hosting a room up to the multiplay battle, and the
	/// refusals of joining by IP when no host is reachable.
	/// </summary>
	public class LobbyTests
	{
		private const string MULTI = "call MainScene.OnMenuButton PlayModeSelectPage\ncall PlayModeSelectPage.OnMultiPlay\n";
		private const string ROW = "Canvas/UI_Parent/MultiRoomPage(Clone)/LobbyPlayerList/playerListContents/LobbyPlayer(Clone)/";

		[Fact]
		public void HostRoom_ReadyStartsTheBattleInMultiplay_AndAgainAfterLeavingIt()
		{
			const string ROOM = "call MultiPlaySelectPage.OnCreateRoomButton\n"
				+ "call QuestTypeSelect.OnNormalQuestButton\ntap QuestAreaItem\ntap QuestAreaItem\ntap QuestItem\n"
				+ "call TeamSelectPage.OnOkButtonClick\nshow\ncall MultiRoomPage.OnGameStartButton\nshow\nwait 10\nshow\n";
			string output = new HostRun().RunFromHub(MULTI + ROOM + "drag 360 640 410 440\nwait 1\nshow\n"
				+ "call GameUI.OnMenuButtonClick\ncall GameMenu.OnBackToTitle\ncall DialogBox.OnLeftButtonClick\nwait 3\nshow\n" + ROOM);
			string[] screens = HostRun.Screens(output, 8);

			// The room: the host's own row with the name and the team's two characters sent through the commands,
			// their icons only.
			foreach (string room in new[] { screens[0], screens[5] })
			{
				Assert.StartsWith("Main", room);
				Assert.Single(room.Split('\n'), l => l.StartsWith(ROW + "userNameText: User"));
				Assert.Contains(ROW + "statusText: Not ready", room);
				Assert.Equal(new[] { "5(Clone)/Name: Shrine Apprentice", "6(Clone)/Name: Forest Witch" },
					room.Split('\n').Where(l => l.StartsWith(ROW + "iconParent/") && l.Contains("/Name: "))
					.Select(l => l.Substring((ROW + "iconParent/CharacterCell(Clone)/charaIconParent/").Length)));
			}
			// Left through the menu: the hub, where the room hosted again starts the battle again.
			Assert.StartsWith("Main", screens[4]);
			Assert.DoesNotContain("MultiRoomPage", screens[4]);
			Assert.StartsWith("GamePlay", screens[7]);
			Assert.Contains("MultiRoomPage(Clone)/StartButton/Label: Start", screens[0]);
			Assert.Contains("MultiRoomPage(Clone)/ip: LocalIP:127.0.0.1", screens[0]);
			// The only player is ready: the play scene loads the quest, the hub hidden.
			Assert.StartsWith("NowLoading", screens[1]);
			Assert.Contains("NowLoadingCanvas/title: Fairy Meadow", screens[1]);
			Assert.DoesNotContain("Canvas/Header", screens[1]);
			Assert.StartsWith("GamePlay", screens[2]);
			Assert.Contains("ballIconObjects0/CharacterCell(Clone)/charaIconParent/5(Clone)/Name: Shrine Apprentice", screens[2]);
			// The host is the server, so its hits apply.
			Assert.Matches(@"GameCanvas/uiObj/DamageCounter\(Clone\): [1-9]", screens[3]);
			Assert.DoesNotContain("[Exception]", output);
		}

		[Fact]
		public void JoinByIp_MalformedAddressOrNoHost_IsRefused()
		{
			string output = new HostRun().RunFromHub(MULTI + "call MultiPlaySelectPage.OnConnectionButton\n"
				+ "call TeamSelectPage.OnOkButtonClick\nshow\n"
				+ "type ConnectPage 300.1.2.3\ncall ConnectPage.OnConnectButtonClick\nshow\ncall DialogBox.OnLeftButtonClick\n"
				+ "type ConnectPage 127.0.0.2\ncall ConnectPage.OnConnectButtonClick\nwait 3\nshow\nwait 2\nshow\n"
				+ "call DialogBox.OnLeftButtonClick\ncall ConnectPage.OnReturnPage\nshow\n");
			string[] screens = HostRun.Screens(output, 5);

			// A joining player has chosen no quest: the team page still leads to the connect page.
			Assert.Contains("Canvas/UI_Parent/ConnectPage(Clone)/ipAddress [input]: 127.0.0.1", screens[0]);
			Assert.Contains("DialogBox(Clone)/messageText: That IP address is not valid.", screens[1]);
			Assert.DoesNotContain("WaitDialogBox", screens[1]);
			// No host is reachable: the wait goes on for its 5 seconds, then the error.
			Assert.Contains("WaitDialogBox(Clone)/messageText: Connecting...", screens[2]);
			Assert.DoesNotContain("Could not connect", screens[2]);
			Assert.Contains("DialogBox(Clone)/messageText: Could not connect to the host.", screens[3]);
			Assert.DoesNotContain("WaitDialogBox", screens[3]);
			// Leaving returns to the hub's pages.
			Assert.Contains("Canvas/UI_Parent/HomePage(Clone)/", screens[4]);
			Assert.DoesNotContain("DialogBox", screens[4]);
			Assert.DoesNotContain("[Exception]", output);
		}
	}
}
