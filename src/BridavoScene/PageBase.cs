using UnityEngine;
using MelmeRa.BridavoUI;

namespace MelmeRa.BridavoScene
{
	public class PageBase : MonoBehaviour
	{
		[SerializeField] private string m_clickedMenuButtonName = string.Empty;
		[SerializeField] private string m_returnPageName = "HomePage";
		public string returnPageName
		{
			get { return m_returnPageName; }
			set { m_returnPageName = value; }
		}

		protected virtual void Start()
		{
			// An empty name means no menu button gets highlighted.
			if (m_clickedMenuButtonName.Length > 0)
			{
				MainMenu.Instance.Clicked(m_clickedMenuButtonName);
			}
		}

		protected virtual void Update()
		{
			// Escape goes back only when no dialog is open, so it doesn't close a page that has a
			// dialog on top; an empty return name turns it off, as for the return button.
			if (DialogBase.dialogCount == 0
				&& m_returnPageName.Length > 0
				&& Input.GetKeyDown(KeyCode.Escape))
			{
				PageManager.Instance.Return(m_returnPageName);
			}
		}

		public void OnPageChange(string name)
		{
			PageManager.Instance.PageChange(name);
		}

		public void OnReturnPage()
		{
			// An empty return name turns off going back through this button.
			if (m_returnPageName.Length == 0)
			{
				return;
			}
			PageManager.Instance.Return(m_returnPageName);
		}

		public Transform GetMainUITransform()
		{
			GameObject parent = GameObject.FindWithTag("UI_Main");
			if (parent == null)
			{
				return null;
			}
			return parent.transform;
		}
	}
}
