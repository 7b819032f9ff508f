using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "Novel", a novel scene: a canvas with NovelEngine, its name and talk texts, the next button and the choice
	/// menu (hidden until a select), the parent of the character sprites, a character prefab (SpriteRenderer) and a
	/// choice-item prefab (TalkItem with its Button and Text). It loads the script file named after the scene name on
	/// the command line (`Novel &lt;script file&gt;`; by default Novel/example.txt beside the host) and plays it.
	/// </summary>
	public static class NovelSceneBuilder
	{
		/// <summary>Name of the scene.</summary>
		public const string SCENE = "Novel";
		/// <summary>Typing speed of the scene, so a line is typed within the moment the host runs after a command.</summary>
		private const float TALK_SPEED = 10f;

		public static void Build()
		{
			Camera camera = Scenes.Camera();
			GameObject charas = new GameObject("Characters");
			charas.SetActive(false);
			GameObject root = UiKit.Root("NovelCanvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			NovelEngine engine = root.AddComponent<NovelEngine>();
			Text name = UiKit.Text(root.transform, "Name", "");
			Text talk = UiKit.Text(root.transform, "Talk", "");
			GameObject menu = UiKit.Child(root.transform, "SelectMenu");
			menu.SetActive(false);

			GameObject chara = UiKit.Root("Character", true);
			chara.AddComponent<SpriteRenderer>();
			GameObject item = UiKit.Root("TalkItem", true);
			item.AddComponent<Image>();
			item.AddComponent<Button>();
			UiKit.Set(item.AddComponent<TalkItem>(), "m_text", UiKit.Text(item.transform, "Text", ""));

			UiKit.Wire(engine, "m_talk", talk, "m_name", name, "m_talkSpeed", TALK_SPEED,
				"m_charaImageParent", charas.transform, "m_selectMenuParent", menu.transform,
				"m_charaPrefab", chara, "m_selectMenuItemPrefab", item);
			UiKit.MethodButtons(engine);
			engine.LoadFromFile(ScriptPath());
			Scenes.Activate(camera, Scenes.EventSystem(), charas.transform, root.transform);
			engine.StartCoroutine(Play(engine));
		}

		/// <summary>The argument after the scene name on the command line, else the example shipped with the host.</summary>
		private static string ScriptPath()
		{
			string[] args = Environment.GetCommandLineArgs();
			for (int i = 1; i + 1 < args.Length; i++)
			{
				if (args[i] == SCENE)
				{
					return args[i + 1];
				}
			}
			return Path.Combine(AppContext.BaseDirectory, "Novel", "example.txt");
		}

		/// <summary>Runs the script from the first frame on, once NovelEngine.Start has registered its commands.</summary>
		private static IEnumerator Play(NovelEngine engine)
		{
			yield return null;
			yield return engine.StartCoroutine(engine.Next());
		}
	}
}
