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
		public void HostRoom_ReadyStartsTheBattleInMultiplay()
		{
			string output = new HostRun().RunFromHub(MULTI + "call MultiPlaySelectPage.OnCreateRoomButton\n"
				+ "call QuestTypeSelect.OnNormalQuestButton\ntap QuestAreaItem\ntap QuestAreaItem\ntap QuestItem\n"
				+ "call TeamSelectPage.OnOkButtonClick\nshow\ncall MultiRoomPage.OnGameStartButton\nshow\nwait 10\nshow\n"
				+ "drag 360 640 410 440\nwait 1\nshow\n");
			string[] screens = output.Split("scene: ");
			Assert.True(screens.Length == 5, output);

			// The room: the host's own row with the name and team's first character sent through the commands.
			Assert.StartsWith("Main", screens[1]);
			Assert.Contains(ROW + "userNameText: User", screens[1]);
			Assert.Contains(ROW + "statusText: Not ready", screens[1]);
			Assert.Contains(ROW + "iconParent/CharacterCell(Clone)/charaIconParent/5(Clone)/Name: Shrine Apprentice", screens[1]);
			Assert.Contains("MultiRoomPage(Clone)/StartButton/Label: Start", screens[1]);
			Assert.Contains("MultiRoomPage(Clone)/ip: LocalIP:127.0.0.1", screens[1]);
			// The only player is ready: the play scene loads the quest, the hub hidden.
			Assert.StartsWith("NowLoading", screens[2]);
			Assert.Contains("NowLoadingCanvas/title: Fairy Meadow", screens[2]);
			Assert.DoesNotContain("Canvas/Header", screens[2]);
			Assert.StartsWith("GamePlay", screens[3]);
			Assert.Contains("ballIconObjects0/CharacterCell(Clone)/charaIconParent/5(Clone)/Name: Shrine Apprentice", screens[3]);
			// The host is the server, so its hits apply.
			Assert.Contains("GameCanvas/uiObj/DamageCounter(Clone): 2,250", screens[4]);
			Assert.DoesNotContain("[Exception]", output);
		}

		[Fact]
		public void JoinByIp_MalformedAddressOrNoHost_IsRefused()
		{
			string output = new HostRun().RunFromHub(MULTI + "call MultiPlaySelectPage.OnConnectionButton\n"
				+ "call TeamSelectPage.OnOkButtonClick\nshow\n"
				+ "type ConnectPage 300.1.2.3\ncall ConnectPage.OnConnectButtonClick\nshow\ncall DialogBox.OnLeftButtonClick\n"
				+ "type ConnectPage 192.168.0.9\ncall ConnectPage.OnConnectButtonClick\nwait 3\nshow\nwait 2\nshow\n"
				+ "call DialogBox.OnLeftButtonClick\ncall ConnectPage.OnReturnPage\nshow\n");
			string[] screens = output.Split("scene: ");
			Assert.True(screens.Length == 6, output);

			// A joining player has chosen no quest: the team page still leads to the connect page.
			Assert.Contains("Canvas/UI_Parent/ConnectPage(Clone)/ipAddress [input]: 127.0.0.1", screens[1]);
			Assert.Contains("DialogBox(Clone)/messageText: That IP address is not valid.", screens[2]);
			Assert.DoesNotContain("WaitDialogBox", screens[2]);
			// No host is reachable: the wait goes on for its 5 seconds, then the error.
			Assert.Contains("WaitDialogBox(Clone)/messageText: Connecting...", screens[3]);
			Assert.DoesNotContain("Could not connect", screens[3]);
			Assert.Contains("DialogBox(Clone)/messageText: Could not connect to the host.", screens[4]);
			Assert.DoesNotContain("WaitDialogBox", screens[4]);
			// Leaving returns to the hub's pages.
			Assert.Contains("Canvas/UI_Parent/HomePage(Clone)/", screens[5]);
			Assert.DoesNotContain("DialogBox", screens[5]);
			Assert.DoesNotContain("[Exception]", output);
		}
	}
}
