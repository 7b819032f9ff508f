using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Bridavo.Host
{
	/// <summary>Registers the scene builders (one per scene of the game) and the parts every scene holds.</summary>
	public static class Scenes
	{
		public static void RegisterAll()
		{
			SceneManager.RegisterScene("Title", TitleSceneBuilder.Build);
			SceneManager.RegisterScene("Main", MainSceneBuilder.Build);
			SceneManager.RegisterScene("NowLoading", NowLoadingSceneBuilder.Build);
			SceneManager.RegisterScene("GamePlay", GamePlaySceneBuilder.Build);
			SceneManager.RegisterScene("GameResult", GameResultSceneBuilder.Build);
			SceneManager.RegisterScene("StageEditor", StageEditorSceneBuilder.Build);
			SceneManager.RegisterScene(NovelSceneBuilder.SCENE, NovelSceneBuilder.Build);
		}

		/// <summary>The scene's camera, tagged MainCamera (inactive until the scene is activated).</summary>
		public static Camera Camera()
		{
			GameObject go = new GameObject("Main Camera");
			go.SetActive(false);
			go.tag = "MainCamera";
			return go.AddComponent<Camera>();
		}

		/// <summary>The scene's EventSystem (inactive until the scene is activated).</summary>
		public static EventSystem EventSystem()
		{
			GameObject go = new GameObject("EventSystem");
			go.SetActive(false);
			return go.AddComponent<EventSystem>();
		}

		/// <summary>Activates the roots built inactive, in order (Awake and OnEnable run now, as at a scene load).</summary>
		public static void Activate(params Component[] roots)
		{
			foreach (Component c in roots)
			{
				if (c != null)
				{
					c.gameObject.SetActive(true);
				}
			}
		}
	}
}
