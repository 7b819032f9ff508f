using System;
using UnityEngine;
using UnityEngine.Events;
using MelmeRa.BridavoScene;
using MelmeRa.BridavoUI;
using MelmeRa.NetworkLobby;

namespace Bridavo.Host
{
	/// <summary>
	/// The hub's pages, registered as Prefab/Page/&lt;name&gt; (the prefab name, which for QuestTypeSelect is
	/// QuestTypeSelectPage), and the overlay pages other pages instantiate (gacha, results).
	/// </summary>
	public static class PagePrefabs
	{
		/// <summary>Length of the gacha reveal and evolution clips.</summary>
		private const float CLIP_TIME = 1f;

		public static void Register()
		{
			GameObject gatyaResult = Page(typeof(GatyaResultPage)).gameObject;
			GameObject gatya = Gatya(GatyaPage.GatyaType.GatyaCoin, gatyaResult);
			GameObject moneyGatya = Gatya(GatyaPage.GatyaType.Coin, gatyaResult);
			GameObject expResult = Page(typeof(ExpResultPage)).gameObject;
			EvolutionResult evolution = (EvolutionResult)Page(typeof(EvolutionResult));
			ClipEvent.Add(evolution.gameObject, CLIP_TIME, evolution.AnimationEnd);

			foreach (Type t in typeof(PageBase).Assembly.GetTypes())
			{
				if (!typeof(PageBase).IsAssignableFrom(t) || t.IsAbstract || t == typeof(GatyaPage) || t == typeof(GatyaResultPage)
					|| t == typeof(ExpResultPage) || t == typeof(EvolutionResult))
				{
					continue;
				}
				string name = t == typeof(QuestTypeSelect) ? "QuestTypeSelectPage" : t.Name;
				Type page = t;
				Resources.RegisterPrefabPrefix("Prefab/Page/" + name, path =>
				{
					if (path != "Prefab/Page/" + name)
					{
						return null;
					}
					return Page(page, "m_gatyaPagePrefab", gatya, "m_moneyGatyaPrefab", moneyGatya,
						"m_expResultPrefab", expResult, "m_evolutionResultPrefab", evolution.gameObject).gameObject;
				});
			}
		}

		/// <summary>A page prefab: the page component wired, its buttons, a return button and the parts some pages hold.</summary>
		private static Component Page(Type type, params object[] overrides)
		{
			GameObject go = UiKit.Root(type == typeof(QuestTypeSelect) ? "QuestTypeSelectPage" : type.Name, true);
			PageBase page = (PageBase)go.AddComponent(type);
			object[] extra = new object[0];
			if (type == typeof(HomePage))
			{
				extra = new object[] { "m_imgParents", 4, "m_boxSlider", Slides(go.transform, "BoxSlider", 4) };
			}
			else if (type == typeof(TeamEditPage))
			{
				SlideBox box = Slides(go.transform, "SlideBox", 0);
				extra = new object[] { "m_slideBox", box, "m_teamBoxParent", box.transform };
			}
			else if (type == typeof(TradePage))
			{
				// The trade list lies on the main panel, which hides while the box is open.
				GameObject panel = UiKit.Child(go.transform, "MainPanel");
				extra = new object[] { "m_mainPanel", panel, "m_contents", UiKit.Child(panel.transform, "Contents").transform };
			}
			else if (type == typeof(ItemPage))
			{
				extra = new object[] { "m_itemPrefab", UiPrefabs.itemListItem };
			}
			else if (type == typeof(MultiRoomPage))
			{
				UiKit.Wire(UiKit.Child<LobbyPlayerList>(go.transform, "LobbyPlayerList"));
				UnityEngine.UI.Button start = UiKit.Button(go.transform, "StartButton", ((MultiRoomPage)page).OnGameStartButton);
				UiKit.Text(start.transform, "Label", "");
				// The ready colour: the main menu's mark colour.
				extra = new object[] { "m_startButtonObj", start.gameObject, "m_readyColor", new Color(1.0f, 0.85f, 0.3f, 1.0f) };
			}
			object[] all = new object[overrides.Length + extra.Length];
			overrides.CopyTo(all, 0);
			extra.CopyTo(all, overrides.Length);
			UiKit.Wire(page, all);
			if (type == typeof(EvolutionPage))
			{
				UiKit.Wire((Component)UiKit.Get(page, "m_itemMaterialBox"), "m_itemTexts", 5);
			}
			else if (type == typeof(ExpPage))
			{
				UiKit.Wire((Component)UiKit.Get(page, "m_materialBox"), "m_slots", 10);
			}
			UiKit.MethodButtons(page);
			UiKit.Button(go.transform, "ReturnButton", page.OnReturnPage);
			HubSettingsPrefabs.Dress(page);
			return page;
		}

		/// <summary>A SlideBox child whose n children are its slides.</summary>
		private static SlideBox Slides(Transform parent, string name, int n)
		{
			SlideBox box = UiKit.Child<SlideBox>(parent, name);
			for (int i = 0; i < n; i++)
			{
				UiKit.Child(box.transform, "Slide" + i);
			}
			return box;
		}

		/// <summary>A gacha overlay of that type, with its reveal clips raised after their time.</summary>
		private static GameObject Gatya(GatyaPage.GatyaType type, GameObject resultPrefab)
		{
			GatyaPage page = (GatyaPage)Page(typeof(GatyaPage), "m_gatyaType", type, "m_resultPagePrefab", resultPrefab);
			Animator animator = (Animator)UiKit.Get(page, "m_gatyaAnimator");
			ClipEvent.Add(page.gameObject, CLIP_TIME, page.OnAnimationEnd, animator, "Run");
			ClipEvent.Add(page.gameObject, CLIP_TIME, page.OnAnimation2End, animator, "Next");
			return page.gameObject;
		}
	}
}
