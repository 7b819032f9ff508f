/*
 * Base for the game's pop-up dialogs. A static counter of live dialogs is raised in Awake and
 * lowered in OnDestroy. Start plays the opening sound, keeps the object across scene loads and can
 * scale the content in horizontally. Close either plays the closing animation, which destroys the
 * object when it ends, or destroys it at once. Subclasses that override Awake, Start or OnDestroy
 * must call the base method to keep the count and the opening behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace	MelmeRa.BridavoUI
{
	/// <summary>
	/// ダイアログ基底クラス
	/// </summary>
	public class DialogBase : MonoBehaviour
	{
		/// <summary>
		/// ダイアログボックスのカウント
		/// </summary>
		private	static	int	g_dlgCount = 0;

		/// <summary>
		/// アニメーションの対象となるオブジェクト
		/// </summary>
		[SerializeField]
		protected RectTransform m_contents;
		/// <summary>
		/// 拡大縮小アニメーションを付けるかどうか
		/// </summary>
		[SerializeField]
		private	bool		m_animation;
		private Coroutine	m_openAnimation;
		private Coroutine	m_closeAnimation;
		/// <summary>
		/// アニメーションの時間
		/// </summary>
		[SerializeField]
		private float m_animationTime = 0.2f;

		/// <summary>
		/// ダイアログボックスのカウント
		/// </summary>
		public	static	int	dialogCount { get { return	g_dlgCount; } }

		/// <summary>
		/// ダイアログボックスを生成する
		/// </summary>
		/// <param name="prefab">プレハブ</param>
		/// <returns>生成したオブジェクトのDialogBase</returns>
		public static DialogBase Create(GameObject prefab)
		{
			// GetComponent returns null when the prefab's root has no DialogBase.
			var obj = GameObject.Instantiate(prefab);
			return	obj.GetComponent<DialogBase>();
		}

		public static T Create<T>(GameObject prefab)
		{
			var obj = GameObject.Instantiate(prefab);
			return	obj.GetComponent<T>();
		}

		protected virtual void Awake()
		{
			g_dlgCount++;
		}
		protected	virtual void Start()
		{
			//開くときのSE
			SingletonMonoBehaviour<GameAudioManager>.Instance.showSE.Play();

			// Because of this, a dialog survives scene changes and has to be closed or destroyed
			// explicitly.
			DontDestroyOnLoad(this.gameObject);
			if (m_animation)
			{
				m_openAnimation = this.StartCoroutine(OpenDialogAnimation(m_animationTime));
			}
		}


		protected virtual void OnDestroy()
		{
			g_dlgCount--;
		}

		protected virtual IEnumerator OpenDialogAnimation(float animationTime)
		{
			var t = 0.0f;
			// The content grows from zero width to its current scale. At 0.2 s and 60 fps, t rises
			// by about 0.083 per frame, so the animation takes about 12 frames.
			var start = m_contents.localScale;
			start.x = 0f;
			var end = m_contents.localScale;

			while (t < 1.0f)
			{
				t += Time.deltaTime / animationTime;
				// The clamp makes the last frame land exactly on the end scale.
				if (t > 1.0f)
					t = 1.0f;
				
				m_contents.localScale = Vector3.Lerp(start, end, t);

				yield return null;
			}
		}

		protected virtual IEnumerator ClosedDialogAnimation(float animationTime)
		{
			var t = 0.0f;
			// The animation starts from the current scale, so closing during the opening shrinks
			// from wherever the opening stopped.
			var start = m_contents.localScale;
			var end = m_contents.localScale;
			end.x = 0f;
			while(t < 1.0f)
			{
				t += Time.deltaTime / animationTime;
				if (t > 1.0f)
					t = 1.0f;
				
				m_contents.localScale = Vector3.Lerp(start, end, t);
				
				yield return null;
			}

			// The object is destroyed only after the shrink reaches zero width.
			GameObject.Destroy(this.gameObject);
		}

		public virtual void Close()
		{
			if (m_animation)
			{
				if (m_openAnimation != null)
				{
					// Stopping the opening avoids two coroutines writing localScale at the same
					// time.
					this.StopCoroutine(m_openAnimation);
				}
				m_closeAnimation = this.StartCoroutine(ClosedDialogAnimation(m_animationTime));
			}
			else
			{
				GameObject.Destroy(this.gameObject);
			}
		}
	}
}
