/*
 * Tests menu components directly in the engine process instead of through host commands. Some open
 * the shipped master data and build components on bare GameObjects; others reset the engine and
 * drive frames, pointer events and mouse buttons by hand. The "Engine" collection makes xUnit run
 * these tests one at a time rather than in parallel with each other. Needs folds an evolution
 * row's five item slots into per-item totals, and Owned reads an item that is not held as a count
 * of zero.
 */
using System.Collections.Generic;
using System.Linq;
using Bridavo.Host;
using MelmeRa;
using MelmeRa.BridavoMath;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// Rules of the menu parts: the gacha generator, the strengthen materials and the evolution
	/// items, on the shipped master data; the rank stars, the slide box, the touch panel and the
	/// character box's refresh.
	/// </summary>
	[Collection("Engine")]
	public class MenuPartsTests
	{
		[Fact]
		public void XorShift128_RepeatsItsSequenceFromASavedState()
		{
			// Marsaglia's seed gives the published first values of xorshift128.
			RandomXorShift128 random = new RandomXorShift128();
			Assert.Equal(new uint[] { 3701687786, 458299110, 2500872618 }, new uint[] { random.Next(), random.Next(), random.Next() });

			// The state is seeded, then moved five draws along, so the saved words come from the
			// middle of a sequence rather than from the seed.
			random.InitState(11, 22, 33, 44);
			for (int i = 0; i < 5; i++)
			{
				random.Range(0, 100);
			}
			// X, Y, Z and W are the whole state: a new generator given them must yield the same
			// next 20 values.
			uint x = random.X, y = random.Y, z = random.Z, w = random.W;
			List<int> first = Enumerable.Range(0, 20).Select(i => random.Range(0, 100)).ToList();

			RandomXorShift128 restored = new RandomXorShift128();
			restored.InitState(x, y, z, w);
			List<int> second = Enumerable.Range(0, 20).Select(i => restored.Range(0, 100)).ToList();

			Assert.Equal(first, second);
			// Range(0, 100) excludes its upper bound, so every value falls in 0 to 99.
			Assert.All(first, v => Assert.InRange(v, 0, 99));
		}

		[Fact]
		public void MaterialBox_GivesMoreExpForHigherRanksAndLuckOnlyForTheSameSpecies()
		{
			MasterDB db = OpenMasterDB();
			List<CharacterTable> charas = db.GetCharacters().Where(c => c.Tag == "Character").ToList();
			CharacterTable low = charas.OrderBy(c => c.Rank).First();
			CharacterTable high = charas.OrderByDescending(c => c.Rank).First();
			// Guards against master data where every character has one rank, which would make the
			// comparison below meaningless.
			Assert.True(high.Rank > low.Rank);

			MaterialBox box = new GameObject("MaterialBox").AddComponent<MaterialBox>();
			box.Add(CreateCell(low.ID, 1), 0);
			int lowExp = box.CalcExp(1.0f);
			box.RemoveAll();
			box.Add(CreateCell(high.ID, 1), 0);
			Assert.True(box.CalcExp(1.0f) > lowExp);
			// CalcExp is linear in its multiplier: at 2.0 it gives exactly twice the exp it gives
			// at 1.0.
			Assert.Equal(box.CalcExp(1.0f) * 2, box.CalcExp(2.0f));

			CharacterTable target = charas.First();
			CharacterTable other = charas.First(c => c.CharaID != target.CharaID);
			box.RemoveAll();
			box.Add(CreateCell(target.ID, 3), 0);
			box.Add(CreateCell(other.ID, 4), 1);
			// Luck counts only cells of the same species: the target gets 3, not the 7 of both
			// cells together.
			Assert.Equal(3, box.CalcLuck(target.CharaID));
			Assert.Equal(4, box.CalcLuck(other.CharaID));
		}

		[Fact]
		public void ItemMaterialBox_DoneUsesUpExactlyTheListedItems()
		{
			MasterDB db = OpenMasterDB();
			CharacterTable chara = db.GetCharacters().First(c => Needs(db.GetEvolutionMaterial(c.ID)).Count > 0);
			Dictionary<int, int> needs = Needs(db.GetEvolutionMaterial(chara.ID));
			const int OTHER_ITEM = 987654;
			foreach (KeyValuePair<int, int> need in needs)
			{
				// Adds whatever brings each needed item to its count plus 2, so a correct Done
				// leaves exactly 2 of each.
				db.AddItem(need.Key, need.Value + 2 - Owned(db, need.Key));
			}
			// An item that is in no slot, held 5 times, must come through Done untouched.
			db.AddItem(OTHER_ITEM, 5 - Owned(db, OTHER_ITEM));

			ItemMaterialBox box = new GameObject("ItemMaterialBox").AddComponent<ItemMaterialBox>();
			box.SetMaterial(chara.ID);
			Assert.True(box.flag);
			box.Done();

			foreach (KeyValuePair<int, int> need in needs)
			{
				Assert.Equal(2, Owned(db, need.Key));
			}
			Assert.Equal(5, Owned(db, OTHER_ITEM));
		}

		[Fact]
		public void CharacterRank_RankOneAfterRankZero_ShowsTheStar()
		{
			CharacterRank rank = new GameObject("Rank").AddComponent<CharacterRank>();
			GameObject star = UiKit.Child(rank.transform, "Star");
			UiKit.Set(rank, "m_starObj", star);
			// Rank 0 is set first so that the star shows on a change from zero and not just on a
			// first call.
			rank.SetRank(0);
			rank.SetRank(1);
			Assert.True(star.activeSelf);
		}

		[Fact]
		public void SlideBox_TwoPages_DragShowsTheOtherPageAndReleaseParksItBeside()
		{
			EngineHost.Reset();
			SlideBox box = UiKit.Child<SlideBox>(new GameObject("Canvas").transform, "SlideBox");
			Transform first = UiKit.Child(box.transform, "Page0").transform;
			Transform second = UiKit.Child(box.transform, "Page1").transform;
			// One frame lets the box's start-up code place its pages before the drag begins.
			EngineHost.Step();

			// A drag of 60 to the left, short of the 100 that turns the page: the next page comes in from the right.
			box.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(300f, 500f) });
			Input.SetMousePosition(new Vector2(240f, 500f));
			EngineHost.Step();
			Assert.True(second.gameObject.activeSelf);
			// The pointer moved from 300 to 240, a drag of 60, so the second page sits at 100 - 60
			// = 40.
			Assert.Equal(40f, second.localPosition.x, 3);

			box.OnPointerUp(new PointerEventData(EventSystem.current) { position = new Vector2(240f, 500f) });
			// Released short of 100, the box keeps index 0, brings the first page back to 0 and
			// parks the second at 100 beside it.
			EngineHost.Run(2f);
			Assert.Equal(0, box.index);
			Assert.Equal(0f, first.localPosition.x, 1);
			Assert.Equal(100f, second.localPosition.x, 1);
		}

		[Fact]
		public void TouchPanel_TwoButtonsReleasedInOneFrame_BothEnd()
		{
			EngineHost.Reset();
			TouchPanel panel = new GameObject("TouchPanel").AddComponent<TouchPanel>();
			List<int> ends = new List<int>();
			TouchPanel._TouchEvent end = new TouchPanel._TouchEvent();
			end.AddListener(e => ends.Add(e.touchID));
			UiKit.Set(panel, "m_OnTouchEndCallback", end);

			Input.SetMouseButton(0, true);
			EngineHost.Step();
			Input.SetMouseButton(1, true);
			EngineHost.Step();
			Input.SetMouseButton(0, false);
			Input.SetMouseButton(1, false);
			EngineHost.Step();
			// Both buttons released in the same frame must each fire the end callback, in button
			// order.
			Assert.Equal(new[] { 11, 12 }, ends);
		}

		[Fact]
		public void CharacterBox_SortConfirmedDuringALargeRefresh_LeavesNoWaitDialog()
		{
			// A box of more than 20 characters takes more than one frame to refresh.
			List<CharacterData> characters = InProcessBattle.BootNewPlayer().GetBoxCharacters();
			// Thirty copies of the first character push the new player's box well past 20, so its
			// refresh spans several frames.
			for (int i = 0; i < 30; i++)
			{
				characters.Add(new CharacterData(characters[0]));
			}
			SceneManager.LoadSceneNow("Main");
			EngineHost.Run(1f);

			CharacterBox.Instance.VisibleCharacterBox(true);
			CharacterBox.Instance.OnSortOptionButton();
			// Confirming the sort starts another refresh while the first is still running; after a
			// second of frames no wait dialog may remain.
			Object.FindObjectOfType<SortOptionDialog>().OnOKButtonClick();
			EngineHost.Run(1f);
			Assert.Empty(Object.FindObjectsOfType<WaitDialogBox>());
		}

		private static MasterDB OpenMasterDB()
		{
			// Reuses the MasterDB singleton if one exists, otherwise creates one; either way the
			// master data is opened.
			MasterDB db = MasterDB.Instance;
			if (db == null)
			{
				db = new GameObject("MasterDB").AddComponent<MasterDB>();
			}
			db.OpenMasterData();
			return db;
		}

		/// <summary>
		/// A box cell that is never shown: made on an inactive object so its Awake does not run.
		/// </summary>
		private static CharacterCell CreateCell(int id, int luck)
		{
			GameObject obj = new GameObject("Cell");
			obj.SetActive(false);
			CharacterCell cell = obj.AddComponent<CharacterCell>();
			CharacterData data = new CharacterData();
			data.ID = id;
			data.luck = luck;
			cell.data = data;
			return cell;
		}

		private static Dictionary<int, int> Needs(EvolutionMaterialTable table)
		{
			Dictionary<int, int> needs = new Dictionary<int, int>();
			if (table == null)
			{
				return needs;
			}
			// Slots with a zero count are skipped, and an item in two slots is summed: item 7 in
			// slot 1 with count 2 and in slot 3 with count 1 gives 7 → 3.
			int[] items = { table.Item_1, table.Item_2, table.Item_3, table.Item_4, table.Item_5 };
			int[] counts = { table.Count_1, table.Count_2, table.Count_3, table.Count_4, table.Count_5 };
			for (int i = 0; i < items.Length; i++)
			{
				if (counts[i] > 0)
				{
					needs[items[i]] = (needs.ContainsKey(items[i]) ? needs[items[i]] : 0) + counts[i];
				}
			}
			return needs;
		}

		private static int Owned(MasterDB db, int itemID)
		{
			ItemData item = db.GetItem(itemID);
			return (item != null) ? item.Count : 0;
		}
	}
}
