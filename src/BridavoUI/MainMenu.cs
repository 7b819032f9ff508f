using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Menu bar of the hub. Its buttons are the Buttons under it, named after themselves
	/// ("HomeButton"...); each one's onClick calls MainScene.OnMenuButton with its page name (set
	/// by the scene). The button of the page shown is marked with the selected colour.
	/// </summary>
	public class MainMenu : SingletonMonoBehaviour<MainMenu>
	{
		/// <summary>
		/// Colour of the marked button's image.
		/// </summary>
		[SerializeField]
		private Color m_selectedColor = new Color(1.0f, 0.85f, 0.3f, 1.0f);

		/// <summary>
		/// Colour of the other buttons' images.
		/// </summary>
		[SerializeField]
		private Color m_normalColor = Color.white;

		private Button[] m_buttons = new Button[0];

		protected override void Awake()
		{
			base.Awake();
			m_buttons = GetComponentsInChildren<Button>(true);
		}

		/// <summary>
		/// Marks the button named buttonName and unmarks the others.
		/// </summary>
		public void Clicked(string buttonName)
		{
			foreach (Button button in m_buttons)
			{
				if (button == null)
				{
					continue;
				}
				Image image = button.GetComponent<Image>();
				if (image != null)
				{
					image.color = (button.gameObject.name == buttonName) ? m_selectedColor : m_normalColor;
				}
			}
		}

		/// <summary>
		/// Locks (false) or unlocks (true) every button of the bar.
		/// </summary>
		public void SetInteractable(bool interactable)
		{
			foreach (Button button in m_buttons)
			{
				if (button != null)
				{
					button.interactable = interactable;
				}
			}
		}
	}
}
