/*
 * Builds the battle scene in code and wires its pieces to one another through UiKit's field
 * setting, then hands control to a PlayMaker graph. The same CharacterBase is given to
 * InitGamePlay, NextStage and CheckGameOver, and one AudioSource to InitGamePlay and NextStage, so
 * those states share the player's life and the music. The graph loops PlayerTurn, ItemUpdate,
 * GimmickUpdate, EnemyTurn, TurnEnd and Check until Check raises ZERO_ENEMYS, WIN or LOSE. Build
 * reads UiPrefabs.cell and the GamePrefabs fields, so those prefabs must be registered before it
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using MelmeRa.Actor;
using MelmeRa.BridavoUI;
using MelmeRa.GameStage;
using MelmeRa.Manager;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "GamePlay" (also the lobby's play scene): camera, GameUI with the combo HitCounter, StageManager with its four walls and
	/// GroundScroll, EnemyManager, GimmickManager, ItemManager, the player-life CharacterBase (inactive until
	/// InitGamePlay) and the battle's PlayMakerFSM (graph of survey fsm-weapon section 5).
	/// </summary>
	public static class GamePlaySceneBuilder
	{
		/// <summary>Half the visible width and height in world units (720x1280 at 100 pixels a unit).</summary>
		public const float HALF_WIDTH = 3.6f;
		public const float HALF_HEIGHT = 6.4f;
		/// <summary>Thickness of the walls.</summary>
		private const float WALL = 1f;

		public static void Build()
		{
			Camera camera = Scenes.Camera();
			camera.orthographicSize = HALF_HEIGHT;
			// At z -10 the camera sits in front of the stage objects at z 0; a half height of 6.4
			// shows 12.8 units top to bottom.
			camera.transform.position = new Vector3(0f, 0f, -10f);

			GameObject uiRoot = UiKit.Root("GameCanvas", false);
			uiRoot.AddComponent<Canvas>().worldCamera = camera;
			GameUI ui = uiRoot.AddComponent<GameUI>();
			LifeGage lifeGage = UiKit.Child<LifeGage>(uiRoot.transform, "PlayerLifeGage");
			UiKit.Wire(lifeGage);
			UiKit.Wire(ui, "m_ballIconObjects", 4, "m_goImages", 4, "m_bombCounts", 4, "m_playerLifeGage", lifeGage,
				"m_iconPrefab", UiPrefabs.cell);
			UiKit.MethodButtons(ui);
			UiKit.Wire(UiKit.Child<HitCounter>(uiRoot.transform, "HitCounter"));
			GameObject warning = UiKit.Child(uiRoot.transform, "Warning");
			warning.SetActive(false);

			GameObject stageRoot = UiKit.Root("StageManager", false);
			StageManager stage = stageRoot.AddComponent<StageManager>();
			GroundScroll ground = UiKit.Child<GroundScroll>(stageRoot.transform, "GroundScroll");
			// The ground scrolls from one screen above (y 12.8) through the centre to one screen
			// below (y -12.8).
			UiKit.Wire(ground, "m_startPos", new Vector3(0f, 2f * HALF_HEIGHT, 0f), "m_centerPos", Vector3.zero,
				"m_endPos", new Vector3(0f, -2f * HALF_HEIGHT, 0f));
			// Each wall's centre lies half a thickness outside the screen, so its inner face is on
			// the edge: the left wall is centred at x -4.1 with its face at -3.6. Side walls are
			// 25.6 high and top and bottom walls 14.4 wide, twice the screen, and each normal
			// points into the play field.
			UiKit.Wire(stage, "m_groundScroll", ground,
				"m_leftWallObj", Wall(stageRoot.transform, "LeftWall", new Vector2(-HALF_WIDTH - WALL / 2f, 0f), new Vector2(WALL, 4f * HALF_HEIGHT), new Vector3(1f, 0f, 0f)),
				"m_rightWallObj", Wall(stageRoot.transform, "RightWall", new Vector2(HALF_WIDTH + WALL / 2f, 0f), new Vector2(WALL, 4f * HALF_HEIGHT), new Vector3(-1f, 0f, 0f)),
				"m_topWallObj", Wall(stageRoot.transform, "TopWall", new Vector2(0f, HALF_HEIGHT + WALL / 2f), new Vector2(4f * HALF_WIDTH, WALL), new Vector3(0f, -1f, 0f)),
				"m_bottomWallObj", Wall(stageRoot.transform, "BottomWall", new Vector2(0f, -HALF_HEIGHT - WALL / 2f), new Vector2(4f * HALF_WIDTH, WALL), new Vector3(0f, 1f, 0f)));

			EnemyManager enemies = new GameObject("EnemyManager").AddComponent<EnemyManager>();
			GimmickManager gimmicks = new GameObject("GimmickManager").AddComponent<GimmickManager>();
			GameObject itemRoot = UiKit.Root("ItemManager", false);
			ItemManager items = itemRoot.AddComponent<ItemManager>();
			// Items are kept inside the visible rectangle, x from -3.6 to 3.6 and y from -6.4 to
			// 6.4.
			UiKit.Wire(items, "m_healingItemPrefab", GamePrefabs.items[0], "m_powerUpItemPrefab", GamePrefabs.items[1],
				"m_speedUpItemPrefab", GamePrefabs.items[2], "m_bombItemPrefab", GamePrefabs.items[3], "m_guideItemPrefab", GamePrefabs.items[4],
				"m_left", -HALF_WIDTH, "m_right", HALF_WIDTH, "m_top", HALF_HEIGHT, "m_bottom", -HALF_HEIGHT);

			GameObject lifeObj = UiKit.Root("PlayerLife", false);
			CharacterBase playerLife = lifeObj.AddComponent<CharacterBase>();
			GamePrefabs.Arm(playerLife);

			GameObject spots = new GameObject("PlayerPositions");
			FsmGameObject[] positions = new FsmGameObject[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject spot = new GameObject("Position" + i);
				spot.transform.SetParent(spots.transform, false);
				// The four start spots sit 1.6 apart at x -2.4, -0.8, 0.8 and 2.4, all at y -4.4,
				// two units above the bottom edge.
				spot.transform.position = new Vector3(-2.4f + 1.6f * i, -HALF_HEIGHT + 2f, 0f);
				positions[i] = new FsmGameObject(spot);
			}
			AudioSource bgm = new GameObject("BGM").AddComponent<AudioSource>();

			GameObject fsmObj = UiKit.Root("BattleFSM", false);
			Fsm fsm = fsmObj.AddComponent<PlayMakerFSM>().Fsm;
			InitGamePlay init = new InitGamePlay();
			init.m_player_positions = positions;
			init.m_audioSource = bgm;
			init.m_playerLife = playerLife;
			init.m_ballPrefab = new FsmGameObject(GamePrefabs.ball);
			init.m_groundScroll = ground;
			NextStage next = new NextStage();
			next.m_playerLife = playerLife;
			// The warning object was hidden at build time; showing it is left to NextStage.
			next.m_warningObject = new FsmGameObject(warning);
			next.m_bgm = bgm;
			TurnEnd turnEnd = new TurnEnd();
			turnEnd.m_nextTurnPrefab = new FsmGameObject(GamePrefabs.nextTurn);
			CheckGameOver check = new CheckGameOver();
			// The same event objects are used as the Check state's transitions below, so each
			// event the action sends names an existing transition.
			check.m_WinEvent = FsmEvent.GetFsmEvent("WIN");
			check.m_LoseEvent = FsmEvent.GetFsmEvent("LOSE");
			check.m_ZeroEnemysEvent = FsmEvent.GetFsmEvent("ZERO_ENEMYS");
			check.m_playerLife = playerLife;
			GameWin gameWin = new GameWin();
			gameWin.m_winPrefab = new FsmGameObject(GamePrefabs.win);
			GameLose gameLose = new GameLose();
			gameLose.m_losePrefab = new FsmGameObject(GamePrefabs.lose);

			fsm.AddState("Init", init);
			fsm.AddState("NextStage", next);
			fsm.AddState("PlayerTurn", new PlayerTurn());
			fsm.AddState("ItemUpdate", new ItemUpdate());
			fsm.AddState("GimmickUpdate", new GimmickUpdate());
			fsm.AddState("EnemyTurn", new EnemyTurn());
			fsm.AddState("TurnEnd", turnEnd);
			fsm.AddState("Check", check);
			fsm.AddState("GameWin", gameWin);
			fsm.AddState("GameLose", gameLose);
			fsm.AddTransition("Init", FsmEvent.Finished, "NextStage");
			fsm.AddTransition("NextStage", FsmEvent.Finished, "PlayerTurn");
			fsm.AddTransition("PlayerTurn", FsmEvent.Finished, "ItemUpdate");
			fsm.AddTransition("ItemUpdate", FsmEvent.Finished, "GimmickUpdate");
			fsm.AddTransition("GimmickUpdate", FsmEvent.Finished, "EnemyTurn");
			fsm.AddTransition("EnemyTurn", FsmEvent.Finished, "TurnEnd");
			fsm.AddTransition("TurnEnd", FsmEvent.Finished, "Check");
			// FINISHED from Check starts another turn; the three named events leave the loop,
			// ZERO_ENEMYS back to NextStage for the next stage.
			fsm.AddTransition("Check", FsmEvent.Finished, "PlayerTurn");
			fsm.AddTransition("Check", check.m_ZeroEnemysEvent, "NextStage");
			fsm.AddTransition("Check", check.m_WinEvent, "GameWin");
			fsm.AddTransition("Check", check.m_LoseEvent, "GameLose");
			// Without a start state the graph would not enter Init, so nothing would set up the
			// battle.
			fsm.StartState = "Init";

			Scenes.Activate(camera, Scenes.EventSystem(), uiRoot.transform, stageRoot.transform, itemRoot.transform, fsmObj.transform);
		}

		/// <summary>A wall: a box collider tagged Wall on layer Wall, with the normal bullets reflect along.</summary>
		private static GameObject Wall(Transform parent, string name, Vector2 position, Vector2 size, Vector3 normal)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.transform.position = position;
			// Both the tag and the layer are set, so lookups by either find the wall.
			go.tag = "Wall";
			go.layer = LayerMask.NameToLayer("Wall");
			go.AddComponent<BoxCollider2D>().size = size;
			// The normal is stored on the Wall component and, per the class comment, gives the
			// direction bullets reflect along.
			UiKit.Set(go.AddComponent<Wall>(), "m_normal", normal);
			return go;
		}
	}
}
