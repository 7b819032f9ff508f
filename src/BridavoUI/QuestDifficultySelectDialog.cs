using UnityEngine;

using MelmeRa.THStrike;
using MelmeRa.BridavoScene;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// <para>困難度選択ダイアログ</para>
	/// <para>困難度フラグにより、ボタンの表示を変更する</para>
	/// </summary>
	public	class	QuestDifficultySelectDialog : DialogBase
	{
		/// <summary>
		/// イージーボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_easy;
		/// <summary>
		/// ノーマルボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_normal;
		/// <summary>
		/// ハードボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_hard;
		/// <summary>
		/// ルナティックボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_lunatic;
		/// <summary>
		/// エクストラボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_extra;
		/// <summary>
		/// 処理が完了するときに鳴らすSE
		/// </summary>
		[SerializeField]
		private	SE_LIST			m_okSE	= SE_LIST.Ok;

		/// <summary>
		/// クリックしたときのコールバック
		/// </summary>
		/// <value>The on click button difficulty callback.</value>
		public	UnityEngine.Events.UnityAction<Difficulty>	onClickCallback	{ get; set; }

		protected override void Start()
		{
			//!< ダイアログを開くときのSE
			base.Start();
		}

        /// <summary>
        /// 閉じるボタンのクリック
        /// </summary>
		public	void	OnClose()
		{
			this.Close();
		}

        /// <summary>
        /// 困難度ボタンのクリック
        /// </summary>
        /// <param name="difficulty">選択した困難度</param>
		public	void	OnDifficultyClick(int difficulty)
		{
			// The dialog closes even when no callback is set.
			if (onClickCallback != null)
			{
				this.onClickCallback((Difficulty)difficulty);
			}

			this.Close();
		}

        /// <summary>
        /// 困難度フラグにより、ボタンの表示/非表示を設定する
        /// </summary>
        /// <param name="flags">困難度フラグ(DifficultyFlags)</param>
		public	void	SetDifficultyFlags(DifficultyFlags flags)
		{
			m_easy.SetActive((flags & DifficultyFlags.Easy) != 0);
			m_normal.SetActive((flags & DifficultyFlags.Normal) != 0);
			m_hard.SetActive((flags & DifficultyFlags.Hard) != 0);
			m_lunatic.SetActive((flags & DifficultyFlags.Lunatic) != 0);
			m_extra.SetActive((flags & DifficultyFlags.Extra) != 0);
		}
	}
}
