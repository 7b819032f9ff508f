/*
 * In-game menu dialog. Back to game just closes it. Back to title asks for confirmation; on Yes it
 * loads the Main scene, reactivates the main scene object once loading completes, and closes the
 * menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using MelmeRa.BridavoScene;
using MelmeRa.Manager;

namespace MelmeRa.BridavoUI
{
	public class GameMenu : DialogBase
	{
		[SerializeField]
		private GameObject m_dialogPrefab;
		protected override void Start()
		{
			base.Start();
		}

		public void OnBackToTitle()
		{
			var textMgr = TextManager.Instance;
			var dlgObj = GameObject.Instantiate(m_dialogPrefab);
			var dlg = dlgObj.GetComponent<DialogBox>();
			dlg.caption = textMgr.GetText("Confirmation");
			dlg.message = textMgr.GetText("DlgMessage26");
			dlg.leftButtonText = textMgr.GetText("Yes");
			dlg.rightButtonText = textMgr.GetText("No");
			dlg.onButtonClickCallback = delegate() 
			{
				if (dlg.isLeftButton)
				{
					SingletonMonoBehaviour<BridavoSceneManager>.Instance.LoadScene("Main", delegate() 
					{
						// This runs as the load-completion callback, so the MainScene instance is
						// reached after the scene is loaded.
						SingletonMonoBehaviour<MainScene>.Instance.gameObject.SetActive(true);
					});
					// The menu persists across scene loads through DialogBase, so it must be
					// closed explicitly here.
					this.Close();
				}
			};
		}

		public void OnBackToGame()
		{
			this.Close();
		}
	}
}
