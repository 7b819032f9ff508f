using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MelmeRa.BridavoUI;
using MelmeRa.UserLevelEditor;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "StageEditor", the user level editor. The edit field in world space (background, grid, the placed enemies'
	/// markers), and a screen-space canvas with LevelEditor: the edit canvas whose pointer events go to LevelEditor and
	/// EnemyEditor, the cursor, EditEnemyStatus, and the tool box with the edit panel (tabs StageEditor, EnemyEditor,
	/// ItemEditor, SettingEditor), the save panel (file info inputs) and the open panel (FileView). Each input,
	/// toggle and dropdown calls its editor's OnEndEdit_/OnValueChange_ handler, as the scene file wires them.
	/// </summary>
	public static class StageEditorSceneBuilder
	{
		/// <summary>Options of the grid size dropdown (SettingEditor needs exactly four).</summary>
		private static readonly string[] GRID_SIZES = { "32", "64", "128", "256" };
		/// <summary>Options of the max rank dropdown (at least seven).</summary>
		private static readonly string[] RANKS = { "1", "2", "3", "4", "5", "6", "7" };
		/// <summary>Options of the enemy list filter (EnemyEditor.EnemyFilter).</summary>
		private static readonly string[] FILTERS = { "All", "Enemy", "Object" };
		/// <summary>Options given to the other dropdowns the scene fills (attribute, aim, bullet, shot, target...).</summary>
		private static readonly string[] DEFAULT_OPTIONS = { "0", "1", "2", "3", "4", "5" };
		/// <summary>Height of the tool box when open.</summary>
		private const float TOOLBOX_OPEN = 800f;
		/// <summary>Height of the tool box when folded (scene clicks then pick and drag the placed objects).</summary>
		private const float TOOLBOX_FOLDED = 100f;

		public static void Build()
		{
			Camera camera = Scenes.Camera();
			camera.transform.position = new Vector3(0f, 0f, -10f);

			// The edit field, in world space at the origin.
			GameObject field = new GameObject("EditField");
			field.SetActive(false);
			GameObject background = UiKit.Child(field.transform, "Background");
			GameObject grid = UiKit.Child(field.transform, "Grid");
			grid.AddComponent<MeshFilter>();
			GameObject markers = UiKit.Child(field.transform, "EditEnemies");

			GameObject root = UiKit.Root("EditorCanvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			// A screen-space overlay canvas: its centre is the screen's centre, so the cursor's position is in pixels.
			root.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

			GameObject canvas = UiKit.Child(root.transform, "EditCanvas");
			canvas.AddComponent<EditorCanvasInput>();
			EditCursor cursor = UiKit.Child<EditCursor>(root.transform, "EditCursor");
			UiKit.Wire(cursor);
			EditEnemyStatus status = UiKit.Child<EditEnemyStatus>(root.transform, "EditEnemyStatus");
			UiKit.Wire(status);

			// The tool box: the edit panel with its four tabs, the save panel and the open panel.
			GameObject toolBox = UiKit.Child(root.transform, "ToolBox");
			((RectTransform)toolBox.transform).sizeDelta = new Vector2(Screen.width, TOOLBOX_OPEN);
			GameObject editPanel = UiKit.Child(toolBox.transform, "EditPanel");
			GameObject stagePanel = UiKit.Child(editPanel.transform, "StagePanel");
			GameObject enemyPanel = UiKit.Child(editPanel.transform, "EnemyPanel");
			GameObject itemPanel = UiKit.Child(editPanel.transform, "ItemPanel");
			GameObject settingPanel = UiKit.Child(editPanel.transform, "SettingPanel");
			GameObject savePanel = UiKit.Child(toolBox.transform, "SavePanel");
			GameObject openPanel = UiKit.Child(toolBox.transform, "OpenPanel");

			FileView fileView = UiKit.Child<FileView>(openPanel.transform, "FileView");
			UiKit.Wire(fileView, "m_itemPrefab", UiPrefabs.fileViewItem);
			UiKit.Button(fileView.transform, "Parent", fileView.MoveToParent);
			UiKit.Button(fileView.transform, "Undo", fileView.Undo);

			LevelEditor level = root.AddComponent<LevelEditor>();
			UiKit.Wire(level, "m_canvasObject", canvas, "m_gridBaseObj", grid, "editCursor", cursor.transform, "m_fileView", fileView,
				"m_backgroundParent", background.transform, "m_toolBoxTrans", toolBox.transform,
				"m_dropdownMax", TOOLBOX_OPEN, "m_dropdownMin", TOOLBOX_FOLDED,
				"m_editPanel", editPanel, "m_savePanel", savePanel, "m_openPanel", openPanel,
				"m_editStagePanel", stagePanel, "m_editEnemyPanel", enemyPanel, "m_editItemPanel", itemPanel, "m_settingPanel", settingPanel);
			Move(savePanel, level, "m_fileName", "m_userName", "m_levelTitle", "m_comment", "m_areaName");
			UiKit.MethodButtons(level);

			StageEditor stage = UiKit.Child<StageEditor>(stagePanel.transform, "StageEditor");
			UiKit.Wire(stage);
			UiKit.MethodButtons(stage);

			BuildEnemyEditor(enemyPanel, status, markers);

			ItemEditor item = UiKit.Child<ItemEditor>(itemPanel.transform, "ItemEditor");
			UiKit.Wire(item);
			Bind(item, "m_speedUpIte", "OnValueChange_SpeedUpItem");

			GameObject conditionTemp = UiKit.Child(settingPanel.transform, "ConditionItemTemp");
			ConditionItem condition = conditionTemp.AddComponent<ConditionItem>();
			UiKit.Wire(condition);
			condition.guidInputField.onEndEdit.AddListener(condition.OnEndEdit_Conditions);
			conditionTemp.SetActive(false);
			SettingEditor setting = UiKit.Child<SettingEditor>(settingPanel.transform, "SettingEditor");
			UiKit.Wire(setting, "m_editEnemyStatus", status, "m_conditionItemTemp", conditionTemp);
			// The condition row template sits under the rows' parent, as SettingEditor.UpdateConditionList says.
			conditionTemp.transform.SetParent((Transform)UiKit.Get(setting, "m_conditionItemParent"), false);
			UiKit.Options((Dropdown)UiKit.Get(setting, "m_gridSize"), GRID_SIZES);
			UiKit.Options((Dropdown)UiKit.Get(setting, "m_maxRank"), RANKS);
			UiKit.MethodButtons(setting);
			Bind(setting);

			foreach (Dropdown d in root.GetComponentsInChildren<Dropdown>(true))
			{
				UiKit.Options(d, DEFAULT_OPTIONS);
			}
			Scenes.Activate(camera, Scenes.EventSystem(), field.transform, root.transform);
		}

		/// <summary>
		/// EnemyEditor: the list panel (filter, rows, add and boss buttons) and the property panel (the inputs, the
		/// enemy and object panels, life rows, the weapon, move point, gimmick, weak point, healing and damage link items).
		/// </summary>
		private static void BuildEnemyEditor(GameObject enemyPanel, EditEnemyStatus status, GameObject markers)
		{
			EnemyEditor enemy = UiKit.Child<EnemyEditor>(enemyPanel.transform, "EnemyEditor");
			UiKit.Wire(enemy, "m_editEnemyStatus", status, "m_editEnemyParent", markers);
			UiKit.MethodButtons(enemy);
			GameObject listPanel = (GameObject)UiKit.Get(enemy, "m_enemyListPanel");
			GameObject propPanel = (GameObject)UiKit.Get(enemy, "m_enemyPropPanel");
			foreach (Transform child in new List<Transform>(ChildrenOf(enemy.transform)))
			{
				if (child.gameObject != listPanel && child.gameObject != propPanel)
				{
					child.SetParent(propPanel.transform, false);
				}
			}
			Move(listPanel, enemy, "m_enemyItemParent");
			propPanel.transform.Find("OnAddEnemy").SetParent(listPanel.transform, false);
			propPanel.transform.Find("OnEditBoss").SetParent(listPanel.transform, false);
			Move((GameObject)UiKit.Get(enemy, "m_enemyEditPanel"), enemy, "m_enemyImage", "m_enemyListDropDown", "m_enemyIDText",
				"m_attributeText", "m_typeText", "m_ability1Text", "m_ability2Text");
			Move((GameObject)UiKit.Get(enemy, "m_objectEditPanel"), enemy, "m_objectList");
			Dropdown filter = UiKit.Child<Dropdown>(listPanel.transform, "enemyFilter");
			UiKit.Options(filter, FILTERS);
			filter.onValueChanged.AddListener(enemy.OnValueChange_EnemyFilter);
			Bind(enemy, "m_enemyNameText", "OnEndEdit_EnemyName", "m_enemyTagText", "OnEndEdit_EnemyTag", "m_enemyIDText", "OnEndEdit_EnemyID",
				"m_enemyScaleText", "OnEndEdit_EnemyScale", "m_damageScaleText", "OnEndEdit_DamageScale", "m_angleText", "OnEndEdit_Angle",
				"m_attackText", "OnEndEdit_Attack", "m_escapeTurnText", "OnEndEdit_EscapeTurn", "m_moveLoopStartIdxText", "OnEndEdit_MoveLoopStartIndex",
				"m_enemyPos", "OnEndEdit_Position", "m_enemyKeyToggle", "OnValueChange_Key", "m_enemyFlipToggle", "OnValueChange_Flip",
				"m_moveLoopToggle", "OnValueChange_MoveLoop", "m_enemyListDropDown", "OnValueChange_EnemyID", "m_enemyTypeDropdown", "OnValueChange_EnemyType",
				"m_enemyPatternsDropdown", "OnValueChange_Pattern", "m_enemyMovePointsDropDown", "OnValueChange_ChangeMovePoint",
				"m_enemyWeaponsDropDown", "OnValueChange_Weapon", "m_enemyWeaksDropDown", "OnValueChange_WeakPoint",
				"m_enemyMedicalDropDown", "OnValueChangeMedical", "m_enemyGimmicksDropDown", "OnValueChange_Gimmick",
				"m_objectType", "OnValueChange_ObjectType", "m_objectList", "OnValueChange_ObjectID");

			Item(UiKit.Get(enemy, "m_weaponItem"), "m_weaponType", "OnValueChange_WeaponID", "m_rotateAngle", "OnEndEdit_ShotRotation",
				"m_shotTurn", "OnEndEdit_Turn", "m_firstShotTurn", "OnEndEdit_FirstTurn");
			Item(UiKit.Get(enemy, "m_movePointItem"));
			Item(UiKit.Get(enemy, "m_gimmickItem"), "m_gimmickProps", "OnValueChange_GimmickProp", "m_setupPositionX", "OnEndEdit_SetupPosition_X",
				"m_setupPositionY", "OnEndEdit_SetupPosition_Y", "m_syncToOwnerLife", "OnValueChange_SyncOwnerLife");
			Item(UiKit.Get(enemy, "m_weakPointItem"));
			Item(UiKit.Get(enemy, "m_enemyMedicalItem"));
			// The gimmick and healing items draw their markers on the editor's one EditEnemyStatus.
			foreach (string part in new string[] { "m_gimmickItem", "m_enemyMedicalItem" })
			{
				Component c = (Component)UiKit.Get(enemy, part);
				UnityEngine.Object.DestroyImmediate(((Component)UiKit.Get(c, "m_editEnemyStatus")).gameObject);
				UiKit.Set(c, "m_editEnemyStatus", status);
			}
			Component link = (Component)UiKit.Get(enemy, "m_damageLinkItem");
			Buttons(link);
			Bind(link, "m_targetList", "OnValueChange_DamageLinkTarget");
		}

		/// <summary>
		/// One of the pattern's item panels (weapon, move point, gimmick, weak point, healing): its inputs sit in its
		/// main panel (hidden when folded), its buttons call its On... methods, its inputs their handlers.
		/// </summary>
		private static void Item(object item, params string[] handlers)
		{
			Component c = (Component)item;
			GameObject main = (GameObject)UiKit.Get(c, "m_mainPanel");
			Transform close = ((Component)UiKit.Get(c, "m_closeButtonText")).transform;
			Transform layout = ((Component)UiKit.Get(c, "m_layoutElement")).transform;
			Transform caption = ((Component)UiKit.Get(c, "caption")).transform;
			foreach (Transform child in new List<Transform>(ChildrenOf(c.transform)))
			{
				if (child != main.transform && child != close && child != layout && child != caption)
				{
					child.SetParent(main.transform, false);
				}
			}
			Buttons(c);
			Bind(c, handlers);
		}

		/// <summary>
		/// A Button per public parameterless On... method of a part made by UiKit.Wire (which has already added its
		/// value listeners).
		/// </summary>
		private static void Buttons(Component c)
		{
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (m.Name.StartsWith("On") && m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName)
				{
					UiKit.Button(c.transform, m.Name, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, m));
				}
			}
		}

		/// <summary>Puts the objects of the named fields of c under the panel.</summary>
		private static void Move(GameObject panel, Component c, params string[] fields)
		{
			foreach (string f in fields)
			{
				object part = UiKit.Get(c, f);
				Transform t = part is GameObject ? ((GameObject)part).transform : ((Component)part).transform;
				t.SetParent(panel.transform, false);
			}
		}

		/// <summary>The children of t, in order.</summary>
		private static IEnumerable<Transform> ChildrenOf(Transform t)
		{
			foreach (Transform child in t)
			{
				yield return child;
			}
		}

		/// <summary>
		/// Wires each InputField (onEndEdit), Vector2InputField (onEndEdit of both its fields, then its own), Toggle and
		/// Dropdown (onValueChanged) field of c to c's handler, as the scene file does: the method named in pairs
		/// (field, method), else OnEndEdit_Name or OnValueChange_Name after the field's name; a field with no handler
		/// only shows. A listener already added (UiKit.Listen) is not added twice.
		/// </summary>
		private static void Bind(Component c, params string[] pairs)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					if (!(value is InputField || value is Vector2InputField || value is Toggle || value is Dropdown))
					{
						continue;
					}
					string name = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
					string method = (value is InputField || value is Vector2InputField ? "OnEndEdit_" : "OnValueChange_") + char.ToUpperInvariant(name[0]) + name.Substring(1);
					for (int i = 0; i + 1 < pairs.Length; i += 2)
					{
						if (pairs[i] == f.Name)
						{
							method = pairs[i + 1];
						}
					}
					MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
					if (m == null)
					{
						continue;
					}
					Type action = value is InputField ? typeof(UnityAction<string>) : value is Vector2InputField ? typeof(UnityAction<string, string>)
						: value is Toggle ? typeof(UnityAction<bool>) : typeof(UnityAction<int>);
					Delegate call = Delegate.CreateDelegate(action, c, m, false);
					if (call == null)
					{
						continue;
					}
					if (value is InputField)
					{
						((InputField)value).onEndEdit.RemoveListener((UnityAction<string>)call);
						((InputField)value).onEndEdit.AddListener((UnityAction<string>)call);
					}
					else if (value is Vector2InputField)
					{
						Vector2InputField v = (Vector2InputField)value;
						v.inputX.onEndEdit.RemoveListener(v.OnEditEnd_X);
						v.inputX.onEndEdit.AddListener(v.OnEditEnd_X);
						v.inputY.onEndEdit.RemoveListener(v.OnEditEnd_Y);
						v.inputY.onEndEdit.AddListener(v.OnEditEnd_Y);
						v.onEndEdit.RemoveListener((UnityAction<string, string>)call);
						v.onEndEdit.AddListener((UnityAction<string, string>)call);
					}
					else if (value is Toggle)
					{
						((Toggle)value).onValueChanged.RemoveListener((UnityAction<bool>)call);
						((Toggle)value).onValueChanged.AddListener((UnityAction<bool>)call);
					}
					else
					{
						((Dropdown)value).onValueChanged.RemoveListener((UnityAction<int>)call);
						((Dropdown)value).onValueChanged.AddListener((UnityAction<int>)call);
					}
				}
			}
		}
	}
}
