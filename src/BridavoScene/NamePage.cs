/*
 * Edits the user name: it is loaded from MasterDB at start, written back and shown in the main
 * scene on each change, and saved only when the page is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoScene
{
	public class NamePage : PageBase
	{
		[SerializeField] private InputField m_name = null;

		protected override void Start()
		{
			base.Start();

			m_name.text = MasterDB.Instance.GetUserName();
		}

		private void OnDestroy()
		{
			MasterDB.Instance.Save();
		}

		public void OnValueChange_Name()
		{
			MasterDB.Instance.SetUserName(m_name.text);
			MainScene.Instance.UpdateUserName();
		}
    }
}
