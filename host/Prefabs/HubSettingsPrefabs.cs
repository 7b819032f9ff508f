using System;
using UnityEngine;
using UnityEngine.Audio;
using MelmeRa.BridavoScene;

namespace Bridavo.Host
{
	/// <summary>
	/// The inspector values of the hub's menu and settings pages: the main menu button each page marks, the page the
	/// settings pages return to (OtherPage), the project's one audio mixer (MainScene and SoundPage share it), the rank
	/// star of the home page and the text asset of the text page.
	/// </summary>
	public static class HubSettingsPrefabs
	{
		/// <summary>The project's audio mixer asset, whose exposed parameters are BGMVol and SEVol.</summary>
		public static readonly AudioMixer mixer = (AudioMixer)Activator.CreateInstance(typeof(AudioMixer), true);

		/// <summary>Resources path of the text the text page shows.</summary>
		private const string TEXT_RESOURCE = "Text/About";

		/// <summary>Page, the menu button it marks, the page its return and Escape go to (null: keep HomePage).</summary>
		private static readonly string[,] PAGES =
		{
			{ "HomePage", "HomeButton", null },
			{ "PlayModeSelectPage", "QuestButton", null },
			{ "CharacterBoxPage", "CharacterButton", null },
			{ "GatyaSelectPage", "GatyaButton", null },
			{ "ShopPage", "ShopButton", null },
			{ "OtherPage", "OtherButton", null },
			{ "NamePage", "OtherButton", "OtherPage" },
			{ "SoundPage", "OtherButton", "OtherPage" },
			{ "LanguagePage", "OtherButton", "OtherPage" },
			{ "ScorePage", "OtherButton", "OtherPage" },
			{ "VersionPage", "OtherButton", "OtherPage" },
			{ "TextPage", "OtherButton", "OtherPage" },
			{ "AdsPage", "OtherButton", "OtherPage" },
		};

		/// <summary>Sets what the page prefab's inspector holds for these pages (called once the page is wired).</summary>
		public static void Dress(PageBase page)
		{
			string name = page.gameObject.name;
			for (int i = 0; i < PAGES.GetLength(0); i++)
			{
				if (PAGES[i, 0] == name)
				{
					UiKit.Set(page, "m_clickedMenuButtonName", PAGES[i, 1]);
					if (PAGES[i, 2] != null)
					{
						page.returnPageName = PAGES[i, 2];
					}
				}
			}
			if (page is HomePage)
			{
				// The rank's star picture, as a text in place of the art.
				UiKit.Text(((GameObject)UiKit.Get(UiKit.Get(page, "m_rank"), "m_starObj")).transform, "Star", "★");
			}
			else if (page is SoundPage)
			{
				UiKit.Set(page, "m_audioMix", mixer);
			}
			else if (page is TextPage)
			{
				UiKit.Set(page, "m_resourceName", TEXT_RESOURCE);
			}
		}
	}
}
