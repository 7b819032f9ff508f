using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoUI;

namespace Bridavo.Host
{
	/// <summary>The hub's UI prefabs: dialogs, character cells and views, list rows, the team box.</summary>
	public static class UiPrefabs
	{
		/// <summary>The character icon (CharacterCell with a BridavoButton) used by the box, teams and lists.</summary>
		public static GameObject cell;
		/// <summary>The character view dialog.</summary>
		public static GameObject characterView;
		/// <summary>The two-button dialog.</summary>
		public static GameObject dialogBox;
		/// <summary>The wait dialog.</summary>
		public static GameObject waitDialog;
		/// <summary>Row of the file view (FileViewItem).</summary>
		public static GameObject fileViewItem;
		/// <summary>Row of the item list (ItemListItam).</summary>
		public static GameObject itemListItem;

		/// <summary>The gold coins of the box extension dialog's offers (5 slots each).</summary>
		private static readonly int[] BOX_EXTENSION_COINS = { 1, 5, 10 };

		public static void Register()
		{
			dialogBox = Prefabs.At("Prefab/Dlg/DialogBox", Prefabs.Make<DialogBox>("DialogBox").gameObject);
			UiKit.PrefabForField("m_dialogPrefab", dialogBox);
			UiKit.PrefabForField("m_dialogBoxPrefab", dialogBox);

			waitDialog = Prefabs.Make<WaitDialogBox>("WaitDialogBox").gameObject;
			UiKit.PrefabForField("m_waitDlgPrefab", waitDialog);
			UiKit.PrefabForField("m_waitDialogPrefab", waitDialog);

			GameObject toggle = UiKit.Root("Toggle", true);
			toggle.AddComponent<Image>();
			toggle.AddComponent<Toggle>();
			UiKit.Text(toggle.transform, "Label", "");
			UiKit.PrefabForField("m_togglePrefab", toggle);
			UiKit.PrefabForField("m_optionPrefab", Prefabs.Make<SortOptionDialog>("SortOptionDialog").gameObject);

			cell = UiKit.Root("CharacterCell", true);
			cell.AddComponent<Image>();
			cell.AddComponent<BridavoButton>();
			UiKit.Wire(cell.AddComponent<CharacterCell>());
			UiKit.Text(((GameObject)UiKit.Get(cell.GetComponent<CharacterCell>(), "m_selectImageObj")).transform, "Mark", "selected");
			UiKit.PrefabForField("m_iconPrefab", cell);
			UiKit.PrefabForField("m_charaIconPrefab", cell);
			Resources.RegisterPrefabPrefix("Prefab/Image/CharacterIcon/", CharacterIcon);

			characterView = UiKit.Root("CharacterView", true);
			characterView.AddComponent<Canvas>();
			CharacterView view = characterView.AddComponent<CharacterView>();
			UiKit.Wire(view);
			UiKit.MethodButtons(view);
			UiKit.Text(((GameObject)UiKit.Get(UiKit.Get(view, "m_charaRank"), "m_starObj")).transform, "Star", "★");
			UiKit.PrefabForField("m_characterViewPrefab", characterView);
			UiKit.PrefabForField("m_charaViewPrefab", characterView);

			UiKit.PrefabForField("m_teamBoxPrefab", Prefabs.Make<TeamMemberBox>("TeamMemberBox", "m_iconParents", 4).gameObject);
			BoxExtensionDlg boxExtension = Prefabs.Make<BoxExtensionDlg>("BoxExtensionDlg", "m_itemData", BOX_EXTENSION_COINS.Length);
			BoxExtensionDlg.ItemData[] offers = (BoxExtensionDlg.ItemData[])UiKit.Get(boxExtension, "m_itemData");
			for (int i = 0; i < offers.Length; i++)
			{
				offers[i].m_coinCounc = BOX_EXTENSION_COINS[i];
			}
			UiKit.PrefabForField("m_boxExtensionPrefab", boxExtension.gameObject);
			UiKit.PrefabForField("m_probabilityPrefab", Prefabs.Make<ProbabilityDlg>("ProbabilityDlg", "texts", 6).gameObject);
			Prefabs.Make<QuestDifficultySelectDialog>("QuestDifficultySelectDialog");

			fileViewItem = Row<FileViewItem>("FileViewItem");
			UiKit.PrefabForField("m_fileViewPrefab", Prefabs.Make<FileView>("FileView", "m_itemPrefab", fileViewItem).gameObject);

			UiKit.PrefabForField("m_questAreaItemPrefab", Row<QuestAreaItem>("QuestAreaItem"));
			UiKit.PrefabForField("m_questItemPrefab", Row<QuestItem>("QuestItem"));
			GameObject mission = Row<MissionItem>("MissionItem");
			UiKit.Text(((GameObject)UiKit.Get(mission.GetComponent<MissionItem>(), "m_clearMark")).transform, "Label", "Clear!");
			UiKit.PrefabForField("m_missionItemPrefab", mission);
			UiKit.PrefabForField("m_tradeItemPrefab", Row<TradeItem>("TradeItem"));
			UiKit.PrefabForField("m_textItemPrefab", Row<ImageTextMenuItem>("ImageTextMenuItem"));
			itemListItem = Row<ItemListItam>("ItemListItam");
		}

		/// <summary>The icon art of a character (Prefab/Image/CharacterIcon/&lt;ID&gt;): an Image, and its name as a Text in place of the picture.</summary>
		private static GameObject CharacterIcon(string path)
		{
			GameObject go = Prefabs.Blank(path);
			int id;
			MelmeRa.CharacterTable chara = int.TryParse(go.name, out id) && MelmeRa.MasterDB.Instance != null ? MelmeRa.MasterDB.Instance.GetCharacter(id) : null;
			UiKit.Text(go.transform, "Name", chara != null ? chara.Name : go.name);
			return go;
		}

		/// <summary>A list row: an Image and the row component (its own Button, if it needs one), wired.</summary>
		public static GameObject Row<T>(string name) where T : Component
		{
			GameObject go = UiKit.Root(name, true);
			go.AddComponent<Image>();
			UiKit.Wire(go.AddComponent<T>());
			return go;
		}
	}
}
