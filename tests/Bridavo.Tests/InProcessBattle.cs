using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bridavo.Host;
using HutongGames.PlayMaker;
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bridavo.Tests
{
	/// <summary>
	/// A battle (scene GamePlay) built in this process through the host's builders, with the scripts' statics reset,
	/// driven frame by frame and by the host's drag: shared by the tests that play in it.
	/// </summary>
	public abstract class InProcessBattle
	{
		protected static Fsm s_fsm;

		protected static LevelFileData.ObjectData Enemy(float x, float y, int life = 1000000)
		{
			LevelFileData.ObjectData o = new LevelFileData.ObjectData { tag = "Fairy", position = new Vector2(x, y), attack = 100 };
			o.lifes[0].life = life;
			return o;
		}

		/// <summary>Starts a battle of one stage holding the objects (boss far away) with these characters; runs to the first player turn.</summary>
		protected static void Battle(int[] characters, params LevelFileData.ObjectData[] objects)
		{
			Static(typeof(Bullet), "g_bulletCount", 0);
			Static(typeof(DropItem), "s_count", 0);
			Static(typeof(Warp), "s_run", false);
			((IList)Static(typeof(Warp), "s_warpList", null)).Clear();
			((IList)Static(typeof(Block), "s_stayList", null)).Clear();
			MasterDB db = BootNewPlayer();
			TeamID team = db.GetTeam(db.GetTeamID());
			for (int i = 0; i < 4; i++)
			{
				db.GetBoxCharacter(team.guidArray[i]).ID = characters[i];
			}
			LevelFileData level = new LevelFileData { GUID = "weapon-tests" };
			level.stages[0].objects.AddRange(objects);
			level.boss = Enemy(0f, 5f);
			SingletonMonoBehaviour<GameMaster>.Instance.levelData = level;
			SceneManager.LoadSceneNow("GamePlay");
			s_fsm = UnityEngine.Object.FindObjectOfType<PlayMakerFSM>().Fsm;
			Until(() => s_fsm.ActiveStateName == "PlayerTurn");
			EngineHost.Run(1f);
		}

		/// <summary>A new engine with the title's kept objects booted and a new player's save loaded.</summary>
		internal static MasterDB BootNewPlayer()
		{
			EngineHost.Reset();
			// A new player's save: the process's data folder may hold one that another test wrote (HostRun.EditSave).
			File.Delete(Path.Combine(Application.persistentDataPath, "Save.data"));
			Prefabs.RegisterAll();
			Scenes.RegisterAll();
			TitleSceneBuilder.Boot();
			MasterDB db = SingletonMonoBehaviour<MasterDB>.Instance;
			db.OpenMasterData();
			db.Load();
			return db;
		}

		/// <summary>Reads a static field (and sets it when value is not null).</summary>
		private static object Static(Type type, string name, object value)
		{
			FieldInfo f = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
			if (value != null)
			{
				f.SetValue(null, value);
			}
			return f.GetValue(null);
		}

		/// <summary>Runs frames until the condition holds (at most 30 s of game time).</summary>
		protected static void Until(Func<bool> done)
		{
			for (int i = 0; i < 1800 && !done(); i++)
			{
				EngineHost.Step();
			}
		}

		protected static string State()
		{
			return s_fsm.ActiveStateName;
		}

		/// <summary>The player flicks the ball upwards (drags from it straight down), as the host's drag command does.</summary>
		protected static void Flick(Ball ball)
		{
			Vector2 p = (Vector2)ball.transform.position * 100f + new Vector2(360f, 640f);
			typeof(Program).GetMethod("Drag", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { p, p - new Vector2(0f, 140f) });
		}

		protected static List<Enemy> Enemies()
		{
			return UnityEngine.Object.FindObjectsOfType<Enemy>().ToList();
		}
	}
}
