using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The level editor (scene StageEditor, opened from the hub's other page), run through the host as the player does:
	/// a level made, saved, opened again and found under the user quests; and the refusals its code checks.
	/// </summary>
	public class EditorTests
	{
		private const string EDITOR = "call MainScene.OnMenuButton OtherPage\nwait 1\ncall OtherPage.OnLevelEditor\nwait 3\n";
		private const string YES = "call DialogBox.OnLeftButtonClick\n";
		private const string OPEN_FIRST_FILE = "call LevelEditor.Menu_Open\ntap FileViewItem#0\ncall LevelEditor.OnLoad\n" + YES;
		private const string TITLE = "EditorCanvas/ToolBox/SavePanel/levelTitle [input]: ";
		private const string ROWS = "EnemyEditor/enemyListPanel/enemyItemParent/EnemyItem(Clone)/editName: ";

		[Fact]
		public void Level_TwoStagesWithAnEnemyEach_IsSavedReopenedAndPlayedFromUserQuests()
		{
			HostRun host = new HostRun();
			string output = host.RunFromHub(EDITOR
				// Stage 0 gets Alpha (with a second life), stage 1 gets Beta; the boss comes at stage 1.
				+ "call StageEditor.OnAddStage\ncall LevelEditor.OnEditEnemy\n"
				+ "drag 360 640 420 760\ncall EnemyEditor.OnAddEnemy\ntap EnemyItem#0\n"
				+ "call EnemyEditor.OnEndEdit_EnemyName Alpha\ncall EnemyEditor.OnAddLife\ncall EnemyEditor.OnReturnButton\n"
				+ "call LevelEditor.OnEditStage\ntap StageItem#1\ncall LevelEditor.OnEditEnemy\n"
				+ "drag 360 640 200 400\ncall EnemyEditor.OnAddEnemy\ntap EnemyItem#0\n"
				+ "call EnemyEditor.OnEndEdit_EnemyName Beta\ncall EnemyEditor.OnReturnButton\nshow\n"
				+ "call LevelEditor.OnEditSetting\ncall SettingEditor.OnValueChange_StartBossStage 1\n"
				+ "call LevelEditor.Menu_Save\ncall LevelEditor.OnClick_TitleGen\ncall LevelEditor.OnSave\nshow\n" + YES
				// A new level, then the saved one opened again: each stage shows its own enemy.
				+ "call LevelEditor.OnNewLevel\n" + YES + OPEN_FIRST_FILE + "show\n"
				+ "call LevelEditor.OnEditStage\ntap StageItem#0\ncall LevelEditor.OnEditEnemy\nshow\n"
				+ "call LevelEditor.OnEditStage\ntap StageItem#1\ncall LevelEditor.OnEditEnemy\ntap EnemyItem#0\nshow\n"
				+ "call LevelEditor.OnEditSetting\nshow\n"
				// Back to the hub: the level is a user quest and its battle starts.
				+ "call LevelEditor.Menu_Return\n" + YES + "wait 3\n"
				+ "call MainScene.OnMenuButton PlayModeSelectPage\ncall PlayModeSelectPage.OnSinglePlay\n"
				+ "call QuestTypeSelect.OnUserEditQuestButton\ntap QuestAreaItem#0\ntap QuestAreaItem#0\nshow\n"
				+ "tap QuestItem#0\ncall TeamSelectPage.OnOkButtonClick\nwait 8\nshow\n");
			string[] screens = HostRun.Screens(output, 8);
			// No exception in the editor nor on the way to the battle.
			Assert.DoesNotContain("Exception", output.Substring(0, output.LastIndexOf("scene: ")));

			Assert.StartsWith("StageEditor", screens[0]);
			Assert.Equal(new[] { "Beta" }, Rows(screens[0]));
			Assert.Contains("DialogBox(Clone)/messageText: 保存しました", screens[1]);
			string title = Line(screens[1], TITLE);
			Assert.NotEqual("無題", title);

			// Saved in the editor's own format: encrypted, not the JSON it holds.
			byte[] file = File.ReadAllBytes(Path.Combine(host.dataPath, "LevelData", "Untitled.level"));
			Assert.DoesNotContain("Alpha", Encoding.UTF8.GetString(file));

			Assert.Contains("StageEditor/stageItemParent/StageItem(Clone)/stageText: ステージ[1]", screens[2]);
			Assert.Equal(new[] { "Alpha" }, Rows(screens[3]));
			Assert.Contains("EnemyEditor/enemyPropPanel/enemyNameText [input]: Beta", screens[4]);
			Assert.Contains("EditorCanvas/EditEnemyStatus/name: Beta", screens[4]);
			Assert.Contains("SettingEditor/startBossStage [dropdown]: 1 ステージ[1]", screens[5]);

			Assert.StartsWith("Main", screens[6]);
			Assert.Contains("QuestDifficultySelectPage(Clone)/itemParent/QuestItem(Clone)/titleText: " + title, screens[6]);
			Assert.StartsWith("GamePlay", screens[7]);
		}

		[Fact]
		public void Refusals_LockedLevelOfAnotherUserAndTheStageLimit()
		{
			// The author locks the level: the author may open it again; 20 stages are the most a level holds.
			HostRun author = new HostRun();
			string output = author.RunFromHub(EDITOR
				+ "call LevelEditor.OnEditSetting\ncall SettingEditor.OnValueChange_EditLock true\n"
				+ "call LevelEditor.Menu_Save\ncall LevelEditor.OnSave\n" + YES
				+ "call LevelEditor.OnNewLevel\n" + YES + OPEN_FIRST_FILE + "call LevelEditor.OnEditSetting\nshow\n"
				+ "call LevelEditor.OnEditStage\n" + string.Concat(Enumerable.Repeat("call StageEditor.OnAddStage\n", 20)) + "show\n");
			string[] screens = HostRun.Screens(output, 2);
			Assert.Contains("SettingEditor/editLock [toggle]: on", screens[0]);
			Assert.DoesNotContain("編集できません", output);
			Assert.Contains("StageItem(Clone)/stageText: ステージ[19]", screens[1]);
			Assert.DoesNotContain("ステージ[20]", screens[1]);
			Assert.Contains("DialogBox(Clone)/messageText: これ以上増やせません", screens[1]);

			// Another player (a save of its own) gets the file: it is refused and a new level is shown.
			HostRun other = new HostRun();
			Directory.CreateDirectory(Path.Combine(other.dataPath, "LevelData"));
			File.Copy(Path.Combine(author.dataPath, "LevelData", "Untitled.level"), Path.Combine(other.dataPath, "LevelData", "Untitled.level"));
			output = other.RunFromHub(EDITOR + OPEN_FIRST_FILE + "call LevelEditor.OnEditSetting\nshow\n");
			screens = HostRun.Screens(output, 1);
			Assert.Contains("DialogBox(Clone)/messageText: 編集できません", screens[0]);
			Assert.Contains("SettingEditor/editLock [toggle]: off", screens[0]);
		}

		[Fact]
		public void Save_EmptyFileNameRefused_NameWithDotsAndTypedBossPositionKept()
		{
			// A cleared file name is refused; the file name and the boss's position typed in stay after saving and opening again.
			string output = new HostRun().RunFromHub(EDITOR + "call LevelEditor.OnEditEnemy\ncall EnemyEditor.OnEditBoss\n"
				+ "type Vector2InputField 1.5\ncall EnemyEditor.OnReturnButton\ncall LevelEditor.Menu_Save\n"
				+ "type InputField#0\ncall LevelEditor.OnSave\nshow\n" + YES + "type InputField#0 boss.v2\ncall LevelEditor.OnSave\n" + YES
				+ "call LevelEditor.OnNewLevel\n" + YES + OPEN_FIRST_FILE + "call LevelEditor.OnEditEnemy\ncall EnemyEditor.OnEditBoss\nshow\n"
				+ "call LevelEditor.Menu_Save\nshow\n");
			string[] screens = HostRun.Screens(output, 3);
			Assert.Contains("DialogBox(Clone)/messageText: ファイル名が短すぎます", screens[0]);
			Assert.Contains("EnemyEditor/enemyPropPanel/enemyPos/inputX [input]: 1.50", screens[1]);
			Assert.Contains("SavePanel/fileName [input]: boss.v2", screens[2]);
		}

		[Fact]
		public void OpenPanel_ParentAndUndo_ClimbToTheRootAndStayThere()
		{
			// From the level folder: up to the data folder, into a folder of it, Undo back, up to the folder holding the
			// data folder, then up past the root.
			HostRun host = new HostRun();
			string parent = "call FileView.MoveToParent\n";
			int depth = host.dataPath.Split('/', StringSplitOptions.RemoveEmptyEntries).Length;
			string output = host.RunFromHub(EDITOR + "call LevelEditor.Menu_Open\n" + parent + "tap FileViewItem#0\ncall FileView.Undo\n"
				+ parent + "show\n" + string.Concat(Enumerable.Repeat(parent, depth)) + "show\n");
			string[] screens = HostRun.Screens(output, 2);
			Assert.Contains("FileViewItem(Clone)/text: " + Path.GetFileName(host.dataPath) + "\n", screens[0]);
			Assert.Contains("FileViewItem(Clone)/text: " + host.dataPath.Split('/', StringSplitOptions.RemoveEmptyEntries)[0] + "\n", screens[1]);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void Edits_ChildPlacementFromItsOwner_LifeOfALoneMinus_ConditionsAddedTwice()
		{
			// The enemy stands at (1.5, 2) and the cursor at (-1.5, 1): a child placement set there is stored from the
			// enemy; a life ended as a lone minus sign stores the least life; each added condition gets its row.
			string output = new HostRun().Run("call LevelEditor.OnEditEnemy\ndrag 360 640 560 940\ncall EnemyEditor.OnAddEnemy\ntap EnemyItem#0\n"
				+ "drag 360 640 160 770\ncall EnemyEditor.OnAddEnemyGimmick\ncall EnemyGimmickItem.OnValueChange_GimmickType 1\n"
				+ "call EnemyGimmickItem.OnClick_AddGimmickProp\ncall EnemyGimmickItem.OnValueChange_IsChild true\n"
				+ "call EnemyGimmickItem.OnClick_SetSetupPosition\ntype EnemyLifeItem#0 -\nshow\n"
				+ "call LevelEditor.OnEditSetting\ncall SettingEditor.OnClick_AddCondition\ncall SettingEditor.OnClick_AddCondition\nshow\n", "StageEditor");
			string[] screens = HostRun.Screens(output, 2);
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("gimmickItem/mainPanel/setupPositionX [input]: -3.00", screens[0]);
			Assert.Contains("gimmickItem/mainPanel/setupPositionY [input]: -1.00", screens[0]);
			Assert.Contains("EnemyLifeItem(Clone)/valueText [input]: 1\n", screens[0]);
			Assert.Equal(2, screens[1].Split('\n').Count(l => l.Contains("conditionItemParent/ConditionItemTemp(Clone)/guidInputField")));
		}

		/// <summary>The names in the enemy list of a screen.</summary>
		private static string[] Rows(string screen)
		{
			return screen.Split('\n').Where(l => l.Contains(ROWS)).Select(l => l.Substring(l.IndexOf(ROWS) + ROWS.Length).Trim()).ToArray();
		}

		/// <summary>The rest of the line starting with prefix.</summary>
		private static string Line(string screen, string prefix)
		{
			return screen.Split('\n').First(l => l.StartsWith(prefix)).Substring(prefix.Length).TrimEnd('\r');
		}
	}
}
