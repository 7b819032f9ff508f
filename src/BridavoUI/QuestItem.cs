using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Row of the quest difficulty list: shows one level's title and difficulty and raises
	/// onQuestItemClick with itself when tapped.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class QuestItem : MonoBehaviour
	{
		/// <summary>
		/// Event raised with the tapped row.
		/// </summary>
		[System.Serializable]
		public class Callback : UnityEvent<QuestItem> { }

		/// <summary>
		/// Text that shows the level's title.
		/// </summary>
		[SerializeField]
		private Text m_titleText = null;

		/// <summary>
		/// Text that shows the level's difficulty.
		/// </summary>
		[SerializeField]
		private Text m_difficultyText = null;

		private LevelManager.LevelFilePath m_levelFilePath;

		/// <summary>
		/// Raised with this row when it is tapped.
		/// </summary>
		public Callback onQuestItemClick = new Callback();

		/// <summary>
		/// Level the row stands for.
		/// </summary>
		public LevelManager.LevelFilePath levelFilePath
		{
			get { return m_levelFilePath; }
		}

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Shows the level on the row.
		/// </summary>
		public void SetQuest(LevelManager.LevelFilePath levelFilePath)
		{
			m_levelFilePath = levelFilePath;
			if (m_titleText != null)
			{
				m_titleText.text = levelFilePath.title;
			}
			if (m_difficultyText != null)
			{
				m_difficultyText.text = ((Difficulty)levelFilePath.difficulty).ToString();
			}
		}

		/// <summary>
		/// Raised by the row's Button.
		/// </summary>
		private void OnClick()
		{
			onQuestItemClick.Invoke(this);
		}
	}
}
