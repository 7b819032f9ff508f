using UnityEngine;
using UnityEngine.UI;
using MelmeRa;
using MelmeRa.BridavoScene;
using MelmeRa.Manager;
using MelmeRa.NetworkLobby;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "Title": the boot singletons kept across scenes (made once) and the title screen, whose touch panel calls
	/// TitleScene.OnTouch and whose title clip raises TitleScene.OnAnimationEnd at its end.
	/// </summary>
	public static class TitleSceneBuilder
	{
		/// <summary>Length of the title animation.</summary>
		private const float TITLE_CLIP_TIME = 2f;

		public static void Build()
		{
			if (Object.FindObjectOfType<MasterDB>() == null)
			{
				Boot();
			}
			Camera camera = Scenes.Camera();
			GameObject root = UiKit.Root("TitleCanvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			TitleScene title = root.AddComponent<TitleScene>();
			ClipEvent.Add(root, TITLE_CLIP_TIME, title.OnAnimationEnd);
			UiKit.Button(root.transform, "TouchPanel", title.OnTouch);
			Scenes.Activate(camera, Scenes.EventSystem(), root.transform);
		}

		/// <summary>
		/// MasterDB, GameMaster, LevelManager, BridavoSceneManager, GameAudioManager, LobbyManager (also made before a
		/// first scene other than Title, as if the game had booted).
		/// </summary>
		public static void Boot()
		{
			MasterDB db = Single<MasterDB>("MasterDB");
			GameMaster gm = Single<GameMaster>("GameMaster");
			UiKit.Wire(gm);
			LevelManager levels = Single<LevelManager>("LevelManager");

			BridavoSceneManager scenes = Single<BridavoSceneManager>("BridavoSceneManager");
			scenes.gameObject.AddComponent<Canvas>().sortingOrder = 100;
			Image black = UiKit.Image(scenes.transform, "BlackImage");
			black.color = Color.black;
			UiKit.Set(scenes, "m_blackImage", black);

			GameAudioManager audio = Single<GameAudioManager>("GameAudioManager");
			UiKit.Wire(audio);

			GameObject lobbyObj = UiKit.Root("LobbyManager", false);
			LobbyManager lobby = lobbyObj.AddComponent<LobbyManager>();
			lobbyObj.AddComponent<MyGameLobbyHook>();
			NetPrefabs.Wire(lobby);

			Scenes.Activate(db, gm, levels, scenes, audio, lobby);
		}

		private static T Single<T>(string name) where T : Component
		{
			return UiKit.Root(name, false).AddComponent<T>();
		}
	}
}
