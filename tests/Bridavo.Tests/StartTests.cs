/*
 * Drives the host from the title to the hub: touch, show, wait three seconds, touch again, wait,
 * show, then checks both screens and the hub's header values.
 */
using Xunit;

namespace Bridavo.Tests
{
	public class StartTests
	{
		[Fact]
		public void Title_TouchAfterAnimation_OpensHubWithHeader()
		{
			string output = new HostRun().Run("call TitleScene.OnTouch\nshow\nwait 3\ncall TitleScene.OnTouch\nwait 2\nshow\n");
			string[] screens = output.Split("scene: ");
			// Two shows give three parts, the first being the text before any "scene: "; the whole
			// output is the failure message.
			Assert.True(screens.Length == 3, output);
			Assert.StartsWith("Title", screens[1]);
			Assert.StartsWith("Main", screens[2]);
			Assert.Contains("Canvas/Header/Coin: 1000000c", output);
			Assert.Contains("Canvas/Header/UserName: User", output);
			Assert.Contains("HomePage(Clone)/level: Lv10", output);
		}
	}
}
