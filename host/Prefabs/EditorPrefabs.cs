/*
 * Builds the level editor's prefabs: stage, enemy and life rows, and the enemy marker, each
 * registered with UiKit.PrefabForField under a serialized field name. Stage rows get a row-wide
 * tap plus named Delete and Duplicate buttons, while enemy and life rows get their buttons from
 * UiKit.MethodButtons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MelmeRa.UserLevelEditor;

namespace Bridavo.Host
{
	/// <summary>The level editor's prefabs: stage rows, enemy rows, life rows, and the enemy marker on the canvas.</summary>
	public static class EditorPrefabs
	{
		public static void Register()
		{
			GameObject stageItem = UiPrefabs.Row<StageItem>("StageItem");
			StageItem stage = stageItem.GetComponent<StageItem>();
			// A tap on the row selects its stage.
			stageItem.AddComponent<Button>().onClick.AddListener(stage.OnClick);
			UiKit.Button(stageItem.transform, "Delete", stage.OnDelete);
			UiKit.Button(stageItem.transform, "Duplicate", stage.OnDuplicate);
			UiKit.PrefabForField("m_stageItemPrefab", stageItem);

			GameObject enemyItem = UiPrefabs.Row<EnemyItem>("EnemyItem");
			UiKit.MethodButtons(enemyItem.GetComponent<EnemyItem>());
			UiKit.PrefabForField("m_enemyItemPrefab", enemyItem);

			GameObject lifeItem = UiPrefabs.Row<EnemyLifeItem>("EnemyLifeItem");
			EnemyLifeItem life = lifeItem.GetComponent<EnemyLifeItem>();
			UiKit.MethodButtons(life);
			// Pattern index and life are applied when an edit ends, not on each keystroke.
			life.patternText.onEndEdit.AddListener(life.OnEditEnd_PatternIndex);
			life.valueText.onEndEdit.AddListener(life.OnEditEnd_Life);
			UiKit.PrefabForField("m_enemyLifeItemPrefab", lifeItem);

			// This one mesh prefab is wired as both the circle and the rect mesh prefab of
			// EditEnemy.
			GameObject mesh = EngineHost.CreatePrefab("Mesh");
			mesh.AddComponent<MeshFilter>();
			GameObject editEnemy = EngineHost.CreatePrefab("EditEnemy");
			// Same 0.4 radius as the battle's enemies (ACTOR_RADIUS in GamePrefabs).
			editEnemy.AddComponent<CircleCollider2D>().radius = 0.4f;
			UiKit.Wire(editEnemy.AddComponent<EditEnemy>(), "m_circleMeshPrefab", mesh, "m_rectMeshPrefab", mesh);
			UiKit.PrefabForField("m_editEnemyPrefab", editEnemy);
		}
	}
}
