using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoScene;

namespace Bridavo.Host
{
	/// <summary>
	/// Scene "GameResult": GameScoreScene with its texts, the item box parent, the inactive item template (an Image
	/// and a Count text) and the OK button.
	/// </summary>
	public static class GameResultSceneBuilder
	{
		public static void Build()
		{
			Camera camera = Scenes.Camera();
			GameObject root = UiKit.Root("GameResultCanvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			GameScoreScene score = root.AddComponent<GameScoreScene>();
			GameObject temp = UiKit.Child(root.transform, "ItemTemp");
			UiKit.Image(temp.transform, "Image");
			UiKit.Text(temp.transform, "Count", "");
			temp.SetActive(false);
			UiKit.Wire(score, "m_itemTemp", temp);
			UiKit.MethodButtons(score);
			Scenes.Activate(camera, Scenes.EventSystem(), root.transform);
		}
	}
}
