using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoScene;
using MelmeRa.BridavoUI;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "Main", the hub: a camera, an EventSystem and the canvas root holding MainScene and PageManager (kept across
	/// scenes by PageManager, so it is built only once) with the header texts, the UI_Parent and UI_Main objects, the
	/// CharacterBox and the MainMenu bar.
	/// </summary>
	public static class MainSceneBuilder
	{
		/// <summary>The menu bar: button name and the page it opens.</summary>
		private static readonly string[,] MENU =
		{
			{ "HomeButton", "HomePage" },
			{ "QuestButton", "PlayModeSelectPage" },
			{ "CharacterButton", "CharacterBoxPage" },
			{ "GatyaButton", "GatyaSelectPage" },
			{ "ShopButton", "ShopPage" },
			{ "OtherButton", "OtherPage" },
		};

		public static void Build()
		{
			Camera camera = Scenes.Camera();
			Component es = Scenes.EventSystem();
			if (PageManager.Instance != null)
			{
				Scenes.Activate(camera, es);
				return;
			}
			GameObject root = UiKit.Root("Canvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			MainScene main = root.AddComponent<MainScene>();
			root.AddComponent<PageManager>();

			GameObject parent = UiKit.Child(root.transform, "UI_Parent");
			parent.tag = "UI_Parent";
			GameObject header = UiKit.Child(root.transform, "Header");
			UiKit.Wire(main, "m_audioMix", HubSettingsPrefabs.mixer, "m_coinText", UiKit.Text(header.transform, "Coin", ""),
				"m_gatyaCoinText", UiKit.Text(header.transform, "Gold", ""),
				"m_userNameText", UiKit.Text(header.transform, "UserName", ""),
				"m_rankText", UiKit.Text(header.transform, "Rank", ""),
				"m_rankExpText", UiKit.Text(header.transform, "RankExp", ""),
				"m_rankExpGage", UiKit.Child<Slider>(header.transform, "RankExpGage"));

			CharacterBox box = UiKit.Child<CharacterBox>(root.transform, "CharacterBox");
			UiKit.Wire(box);
			UiKit.MethodButtons(box);

			GameObject menu = UiKit.Child(root.transform, "MainMenu");
			for (int i = 0; i < MENU.GetLength(0); i++)
			{
				string page = MENU[i, 1];
				UiKit.Button(menu.transform, MENU[i, 0], () => main.OnMenuButton(page));
			}
			menu.AddComponent<MainMenu>();

			GameObject overlay = UiKit.Child(root.transform, "UI_Main");
			overlay.tag = "UI_Main";
			Scenes.Activate(camera, es, root.transform);
		}
	}
}
