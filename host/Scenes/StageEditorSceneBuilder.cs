using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoUI;
using MelmeRa.UserLevelEditor;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "StageEditor", the user level editor: a canvas with LevelEditor (panels, inputs, file view, cursor, grid,
	/// BGM), EnemyEditor, StageEditor, SettingEditor and ItemEditor with their inputs, the shared EditEnemyStatus, the
	/// condition row template, and the edit canvas whose pointer events go to LevelEditor and EnemyEditor.
	/// </summary>
	public static class StageEditorSceneBuilder
	{
		/// <summary>Options of the grid size dropdown (SettingEditor needs exactly four).</summary>
		private static readonly string[] GRID_SIZES = { "32", "64", "128", "256" };
		/// <summary>Options of the max rank dropdown (at least seven).</summary>
		private static readonly string[] RANKS = { "1", "2", "3", "4", "5", "6", "7" };
		/// <summary>Options given to the other dropdowns the scene fills (attribute, aim, bullet, shot, target...).</summary>
		private static readonly string[] DEFAULT_OPTIONS = { "0", "1", "2", "3", "4", "5" };

		public static void Build()
		{
			Camera camera = Scenes.Camera();
			camera.transform.position = new Vector3(0f, 0f, -10f);
			GameObject root = UiKit.Root("EditorCanvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			// A screen-space overlay canvas: its centre is the screen's centre, so the cursor's position is in pixels.
			root.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

			GameObject canvas = UiKit.Child(root.transform, "EditCanvas");
			canvas.AddComponent<EditorCanvasInput>();
			GameObject grid = UiKit.Child(root.transform, "Grid");
			grid.AddComponent<MeshFilter>();
			EditCursor cursor = UiKit.Child<EditCursor>(root.transform, "EditCursor");
			UiKit.Wire(cursor);
			FileView fileView = UiKit.Child<FileView>(root.transform, "FileView");
			UiKit.Wire(fileView, "m_itemPrefab", UiPrefabs.fileViewItem);
			UiKit.MethodButtons(fileView);

			LevelEditor level = root.AddComponent<LevelEditor>();
			UiKit.Wire(level, "m_canvasObject", canvas, "m_gridBaseObj", grid, "editCursor", cursor.transform, "m_fileView", fileView);
			UiKit.MethodButtons(level);

			EditEnemyStatus status = UiKit.Child<EditEnemyStatus>(root.transform, "EditEnemyStatus");
			UiKit.Wire(status);

			EnemyEditor enemy = UiKit.Child<EnemyEditor>(root.transform, "EnemyEditor");
			UiKit.Wire(enemy, "m_editEnemyStatus", status);
			UiKit.MethodButtons(enemy);

			StageEditor stage = UiKit.Child<StageEditor>(root.transform, "StageEditor");
			UiKit.Wire(stage);
			UiKit.MethodButtons(stage);

			GameObject conditionTemp = UiKit.Child(root.transform, "ConditionItemTemp");
			ConditionItem condition = conditionTemp.AddComponent<ConditionItem>();
			UiKit.Wire(condition);
			condition.guidInputField.onEndEdit.AddListener(condition.OnEndEdit_Conditions);
			conditionTemp.SetActive(false);
			SettingEditor setting = UiKit.Child<SettingEditor>(root.transform, "SettingEditor");
			UiKit.Wire(setting, "m_editEnemyStatus", status, "m_conditionItemTemp", conditionTemp);
			UiKit.Options((Dropdown)UiKit.Get(setting, "m_gridSize"), GRID_SIZES);
			UiKit.Options((Dropdown)UiKit.Get(setting, "m_maxRank"), RANKS);
			UiKit.MethodButtons(setting);

			ItemEditor item = UiKit.Child<ItemEditor>(root.transform, "ItemEditor");
			UiKit.Wire(item);
			UiKit.MethodButtons(item);

			foreach (Dropdown d in root.GetComponentsInChildren<Dropdown>(true))
			{
				UiKit.Options(d, DEFAULT_OPTIONS);
			}
			Scenes.Activate(camera, Scenes.EventSystem(), root.transform);
		}
	}
}
