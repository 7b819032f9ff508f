/*
 * Shows one character as a clickable cell. UpdateIcon reads the character's master record to pick
 * the icon prefab, the attribute and frame sprites, the like and lock images and the level text.
 * The BridavoButton on the same object routes clicks and holds to the onClick and onClickStay
 * callbacks. When runAnimationLockAndLikeIcon is set at enable time, a coroutine cross-fades the
 * like and lock images while the character is both liked and locked. Copy pushes this cell's
 * sprites, icon, text and a new CharacterData built from its data into another cell.
 */
namespace MelmeRa.BridavoUI
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using MelmeRa.Manager;
	using MelmeRa.THStrike;

	public class CharacterCell : MonoBehaviour
	{
		/// <summary>
		/// Cross-fade position from 0 (lock image fully shown) to 1 (like image fully shown); m_add
		/// is its signed rate and flips sign at each end.
		/// </summary>
		private float m_t = 0;
		private float m_add = 0.1f;
		private float m_markImgAlpha;
		private GameObject m_characterIconObj;
		[SerializeField, Space]
		private RectTransform m_charaIconParent;
		[SerializeField, Space]
		private Image m_attributeIcon;
		[SerializeField]
		private Image m_frame;
		[SerializeField]
		private Image m_lockImage;
		[SerializeField]
		private Image m_likeImage;
		[SerializeField, Space]
		private Text m_text;

		[Space, SerializeField]
		private GameObject m_selectImageObj;
		[SerializeField]
		private GameObject m_markObj;
		[SerializeField, Space]
		private Sprite[] m_attributeIcons;
		[SerializeField]
		private Sprite[] m_frames;

		[SerializeField]
		private bool m_runAnimationLockAndLikeIcon = true;
		public bool runAnimationLockAndLikeIcon
		{
			get { return m_runAnimationLockAndLikeIcon; }
			set { m_runAnimationLockAndLikeIcon = value; }
		}

		private Coroutine m_update = null;

		public UnityAction<CharacterCell> onClick { get; set; }
		public UnityAction<CharacterCell> onClickStay { get; set; }
		public CharacterData data { get; set; }
		public object UserData { get; set; }

		void Awake()
		{
			m_selectImageObj.SetActive(false);
		}

		void Start()
		{
			// Needs a BridavoButton on the same GameObject; the listeners are added once here, not
			// on each enable.
			var button = GetComponent<BridavoButton>();
			button.onClick.AddListener(OnClick);
			button.onStay.AddListener(OnClickStay);
		}

		void OnEnable()
		{
			// Read only when the object is enabled, so a later change to
			// runAnimationLockAndLikeIcon takes effect on the next enable.
			if (m_runAnimationLockAndLikeIcon)
			{
				m_update = StartCoroutine(_Update());
			}
		}

		IEnumerator _Update()
		{
			while (true)
			{
				if (data != null && data.likeFlag && data.lockFlag)
				{
					var c = m_likeImage.color;
					c.a = Mathf.Lerp(0, 1, m_t);
					m_likeImage.color = c;
					c = m_lockImage.color;
					c.a = Mathf.Lerp(1, 0, m_t);
					m_lockImage.color = c;
					// An m_add of 0.1 times 10 moves m_t one unit per second, so one fade takes
					// about a second; at 60 fps each frame adds about 0.0167.
					m_t += m_add * Time.deltaTime * 10.0f;
					if (m_t >= 1.0f)
					{
						m_t = 1.0f;
						m_add *= -1.0f;
					}
					else if (m_t <= 0)
					{
						m_t = 0.0f;
						m_add *= -1.0f;
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}

		public void Copy(CharacterCell target)
		{
			target.m_frame.sprite = m_frame.sprite;
			target.m_attributeIcon.sprite = m_attributeIcon.sprite;
			Destroy(target.m_characterIconObj);

			if (m_characterIconObj)
			{
				target.m_characterIconObj = Instantiate(m_characterIconObj);
				target.m_characterIconObj.transform.SetParent(target.m_charaIconParent, false);
			}
			// The target gets a new CharacterData constructed from this cell's data, not the same
			// reference.
			target.data = new MelmeRa.THStrike.CharacterData(data);
			target.m_text.text = m_text.text;
		}

		public void UpdateIcon()
		{
			var masterDB = MasterDB.Instance;
			var character = masterDB.GetCharacter(data.ID);
			var attribute = character.Attribute1;

			Destroy(m_characterIconObj);
			var characterObj = Resources.Load<GameObject>("Prefab/Image/CharacterIcon/" + data.ID);
			if (characterObj != null)
			{
				m_characterIconObj = Instantiate(characterObj);
				m_characterIconObj.transform.SetParent(m_charaIconParent, false);
			}
			// Attribute1 indexes both sprite arrays, so each array needs an entry for every
			// attribute value.
			m_attributeIcon.sprite = m_attributeIcons[attribute];
			m_frame.sprite = m_frames[attribute];

			if (data.likeFlag)
			{
				m_likeImage.color = new Color(1, 1, 1, 1);
			}
			else
			{
				m_likeImage.color = new Color(1, 1, 1, 0);
			}

			if (data.lockFlag)
			{
				// A locked character cannot stay selected, so loading a locked record clears the
				// selection mark.
				selected = false;
				m_lockImage.color = new Color(1, 1, 1, 1);
			}
			else
			{
				m_lockImage.color = new Color(1, 1, 1, 0);
			}


			if (masterDB.IsLevelMax(data.ID, data.level))
			{
				m_text.text = "LvMax";
			}
			else
			{
				m_text.text = "Lv" + data.level;
			}
		}

		public void OnClick()
		{
			if (onClick != null)
			{
				onClick(this);
			}
		}

		public void OnClickStay()
		{
			if (onClickStay != null)
			{
				onClickStay(this);
			}
		}

		public bool selected
		{
			get { return m_selectImageObj.activeSelf; }
			set { m_selectImageObj.SetActive(value); }
		}

		public bool markVisible
		{
			get { return m_markObj.activeSelf; }
			set { m_markObj.SetActive(value); }
		}

		public bool visibleText
		{
			get { return m_text.gameObject.activeSelf; }
			set { m_text.gameObject.SetActive(value); }
		}
	}
}
