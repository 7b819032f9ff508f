/*
 * Switches UI pages by loading page prefabs from Resources and sliding them across the screen.
 * PageChange and Return both start _PageChange, differing only in sound and slide direction. Both
 * ignore requests while a slide runs or when the page is already active. The first page appears in
 * place; later ones slide in while the old one slides out and is then destroyed. InitPageMgr sets
 * the off-screen bounds and clears any page and running change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.BridavoUI;

namespace MelmeRa.BridavoScene
{
	public class PageManager : SingletonMonoBehaviour<PageManager>
	{
		[SerializeField] private float m_pageScrollSpeed = 4f;
		[SerializeField] private string m_parentTag = "UI_Parent";
		[SerializeField] private string m_resourcePath = "Prefab/Page/";
		[SerializeField] private string m_homePageName = "HomePage";

		private enum PageMoveDir
		{
			LeftToRight,
			RightToLeft
		}

		private bool				m_pageChanging;

		private bool m_dialogFlag;
		private GameObject			m_activePageObj;		// 現在表示されているページのPrefab
		private GameObject			m_newActivePageObj;		// 今から表示するページのPrefab
		private float				m_left;					// 画面左端の座標
		private float				m_right;				// 画面右端の座標
		private string				m_activePage;
		private Coroutine			m_pageChange;

		protected override void Awake()
		{
			// Only the first instance survives and persists across scene loads; duplicates destroy
			// themselves.
			if (! CheckInstance())
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);
		}

		public void InitPageMgr()
		{
			Vector3 view = new Vector3(Screen.width, 0, 0);
			// The off-screen bounds are the world x of twice the screen width and its negative, so
			// pages that slide out land beyond either edge.
			m_right = Camera.main.ScreenToWorldPoint(view * 2.0f).x;
			m_left = -Camera.main.ScreenToWorldPoint(view * 2.0f).x;

			// Stopping a running slide and clearing m_pageChanging here lets a new change start
			// right away.
			if (m_pageChange != null)
			{
				StopCoroutine(m_pageChange);
			}

			m_pageChanging = false;
			if (m_activePageObj != null)
			{
				Destroy(m_activePageObj);
			}
			if (m_newActivePageObj != null)
			{
				Destroy(m_newActivePageObj);
			}

			m_activePageObj = null;
			m_newActivePageObj = null;
			m_activePage = string.Empty;
		}

		public void ReloadPage()
		{
			PageChange(m_activePage);
		}

		public void Return(string pageName)
		{
			GameAudioManager.Instance.pageBackSE.Play();

			// A request made during a slide or for the current page is dropped, though the sound
			// still plays and the character box is still hidden.
			if (!m_pageChanging && m_activePage != pageName)
			{
				m_activePage = pageName;
				m_pageChange = StartCoroutine(_PageChange(pageName, PageMoveDir.RightToLeft));
			}
			
			// プレイヤー選択ダイアログを非表示にする
			CharacterBox.Instance.VisibleCharacterBox(false);
		}

		public void PageChange(string pageName)
		{
			GameAudioManager.Instance.pageNextSE.Play();

			if (!m_pageChanging && m_activePage != pageName)
			{
				m_activePage = pageName;
				m_pageChange = StartCoroutine(_PageChange(pageName, PageMoveDir.LeftToRight));
			}

			// プレイヤー選択ダイアログを非表示にする
			CharacterBox.Instance.VisibleCharacterBox(false);
		}

		private IEnumerator _PageChange(string pageName, PageMoveDir dir)
		{
			GameObject pagePrefab = Resources.Load<GameObject>(m_resourcePath + pageName);
			if (pagePrefab == null)
			{
				Debug.LogWarning("存在しないページです");
				yield break;
			}

			GameObject ui_parent = GameObject.FindWithTag(m_parentTag);
			if (ui_parent == null)
			{
				Debug.LogWarning("UIの親オブジェクトがみつかりませんでした");
				yield break;
			}

			// When no page is shown yet, the new page is placed without sliding and m_pageChanging
			// is never set.
			if (m_activePageObj == null)
			{
				m_activePageObj = Instantiate<GameObject>(pagePrefab);
				m_activePageObj.transform.SetParent(ui_parent.transform, false);
				yield break;
			}

			m_pageChanging = true;
			float t = 0.0f;

			m_newActivePageObj = Instantiate<GameObject>(pagePrefab);
			m_newActivePageObj.transform.SetParent(ui_parent.transform, false);

			Vector3 activePagePos = m_activePageObj.transform.position;
			Vector3 newActivePagePos = m_newActivePageObj.transform.position;

			if (dir == PageMoveDir.LeftToRight)
			{
				while(t < 1.0f)
				{
					// If InitPageMgr destroyed either page mid-slide, the coroutine ends without
					// swapping.
					if (m_activePageObj == null || m_newActivePageObj == null)
					{
						yield break;
					}

					// t runs from 0 to 1 at m_pageScrollSpeed per second, so the default of 4
					// finishes in about a quarter second. Clamping t to 1 ends both pages exactly
					// at their targets.
					t += Time.deltaTime * m_pageScrollSpeed;
					if (t > 1.0f)
					{
						t = 1.0f;
					}
					// In the forward slide, the old page moves from x 0 to the right bound while
					// the new one comes from the left bound to 0; only x changes.
					activePagePos.x = Mathf.Lerp(0.0f, m_right, t);
					newActivePagePos.x = Mathf.Lerp(m_left, 0.0f, t);
					m_activePageObj.transform.position = activePagePos;
					m_newActivePageObj.transform.position = newActivePagePos;
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				while(t < 1.0f)
				{
					if (m_activePageObj == null || m_newActivePageObj == null)
					{
						yield break;
					}

					t += Time.deltaTime * m_pageScrollSpeed;
					if (t > 1.0f)
					{
						t = 1.0f;
					}
					// The back slide mirrors the forward one: the old page leaves to the left and
					// the new one enters from the right.
					activePagePos.x = Mathf.Lerp(0.0f, m_left, t);
					newActivePagePos.x = Mathf.Lerp(m_right, 0.0f, t);
					m_activePageObj.transform.position = activePagePos;
					m_newActivePageObj.transform.position = newActivePagePos;
					yield return new WaitForEndOfFrame();
				}
			}

			// The new page becomes the active one only after the slide, and then further changes
			// are accepted again.
			Destroy(m_activePageObj);
			m_activePageObj = m_newActivePageObj;
			m_pageChanging = false;
			yield break;
		}

		public bool isHomePage()
		{
			if (m_activePage == m_homePageName)
			{
				return true;
			}
			return false;
		}

		public string activePageName
		{
			get { return m_activePage; }
		}
	}
}
