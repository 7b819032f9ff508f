using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoScene;

namespace Bridavo.Host
{
	/// <summary>Scene "NowLoading": the loading screen (quest title and the black fill) that loads GamePlay.</summary>
	public static class NowLoadingSceneBuilder
	{
		public static void Build()
		{
			Camera camera = Scenes.Camera();
			GameObject root = UiKit.Root("NowLoadingCanvas", false);
			root.AddComponent<Canvas>().worldCamera = camera;
			NowLoading loading = root.AddComponent<NowLoading>();
			UiKit.Wire(loading);
			Scenes.Activate(camera, Scenes.EventSystem(), root.transform);
		}
	}
}
