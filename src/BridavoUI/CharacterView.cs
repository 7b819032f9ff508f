/*
 * Drives a character detail dialog. LoadCharacter takes a CharacterCell, looks up its master
 * record, and fills the name, weapon, bomb, skill, type and ability texts, the stat gauges, the
 * rank stars and the portrait and ball images. It also spawns an attribute effect in the world.
 * The cell's GUID is kept so the like and lock buttons can toggle flags on the box record fetched
 * from MasterDB and then refresh characterBox when one is set. The attribute effect belongs to
 * this dialog and is destroyed when another character loads or the dialog is destroyed.
 */
namespace MelmeRa.BridavoUI {
	using MelmeRa.Manager;
	using MelmeRa.THStrike;
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// キャラクター画面
	/// </summary>
	public class CharacterView : DialogBase
	{
		/// <summary>
		/// Groups the texts for one named item with up to two comment lines; skills never set
		/// Comment2, and abilities use only Name.
		/// </summary>
		[Serializable]
		public struct NameAndComment
		{
			public Text Name;
			public Text Comment;
			public Text Comment2;
		}

		private MasterDB m_masterDB;
		/// <summary>
		/// Set by OnApplicationQuit so that OnDestroy skips destroying the effect during shutdown.
		/// </summary>
		private bool m_isAppQuit;

		/// <summary>
		/// Effect spawned on each load with no parent, so it must be destroyed explicitly.
		/// </summary>
		private GameObject m_attributeEffect;
		private string m_charaGUID;

		[SerializeField]
		private GameObject m_infoObj = null;
		[SerializeField]
		private GameObject m_lockAndLikeButtonObj = null;
		[SerializeField]
		private CharacterStatus m_status = null;
		[SerializeField]
		private CharacterRank m_charaRank = null;

		[SerializeField, Space]
		private Sprite m_refrectionIcon = null;
		[SerializeField]
		private Sprite m_gageRefrectionIcon = null;
		[SerializeField]
		private Sprite m_penetrationIcon = null;
		[SerializeField]
		private Sprite m_gagePenetrationIcon = null;
		[SerializeField]
		private Sprite[] m_attributeIcons = null;

		[SerializeField, Space]
		private RectTransform m_characterImageParent = null;
		[SerializeField]
		private RectTransform m_characterIconParent = null;

		[SerializeField, Space]
		private Image m_attributeIcon = null;
		[SerializeField]
		private Image m_physicsIcon = null;
		[SerializeField]
		private Image m_likeImage = null;
		[SerializeField]
		private Image m_lockImage = null;

		[SerializeField, Space]
		private NameAndComment m_ability;

		[SerializeField]
		private NameAndComment m_bomb;
		[SerializeField]
		private NameAndComment m_skill;
		[SerializeField]
		private NameAndComment m_weapon;
		[SerializeField]
		private NameAndComment m_subWeapon;


		[SerializeField, Space]
		private Text m_nameText = null;

		[SerializeField]
		private Text m_typeText = null;

		[SerializeField]
		private Text m_battleTypeText = null;

		[SerializeField]
		private Text m_maxLevelText = null;
		[SerializeField]
		private Text m_levelText = null;

		[SerializeField]
		private Text m_luckText;

		public CharacterBox characterBox { get; set; }


		protected override void Awake()
		{
			base.Awake();

			m_masterDB = MasterDB.Instance;
			// Points the canvas at the main camera, which needs a Canvas on the same object.
			GetComponent<Canvas>().worldCamera = Camera.main;
		}

		void OnApplicationQuit()
		{
			m_isAppQuit = true;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (!m_isAppQuit)
			{
				Destroy(m_attributeEffect);
			}
		}

		public void LoadCharacter(CharacterCell cell)
		{
			// Kept for the like and lock buttons, which look the record up again by this GUID.
			m_charaGUID = cell.data.GUID;

			var character = m_masterDB.GetCharacter(cell.data.ID);
			var textManager = TextManager.Instance;

			// Removes the previous character's effect so that repeated loads do not stack effects.
			if (m_attributeEffect != null)
			{
				Destroy(m_attributeEffect);
			}

			GameObject effect = null;

			int maxLevel = 0;
			int level = cell.data.level;
			BattleType battleType = (BattleType)character.BattleType;
			float atkScale = GameMath.GetBattleTypeAtkScale(battleType);

			m_attributeIcon.sprite = m_attributeIcons[character.Attribute1];
			effect = Resources.Load<GameObject>("Prefab/Effect/Attribute/" + character.Attribute1);
			m_attributeEffect = Instantiate(effect, new Vector3(0, 1, 0), Quaternion.identity);

			var characterImageObj = Resources.Load<GameObject>("Prefab/Image/CharacterImage/" + cell.data.ID);
			// Old children are cleared only when a new prefab is found; otherwise the previous
			// portrait stays.
			if (characterImageObj != null)
			{
				foreach (Transform obj in m_characterImageParent)
				{
					Destroy(obj.gameObject);
				}
				Instantiate(characterImageObj, m_characterImageParent, false);
			}
			// キャラ直属のアイコンを表示
			var characterObj = Resources.Load<GameObject>("Prefab/Image/Ball/" + cell.data.ID);
			if (characterObj != null)
			{
				foreach (Transform obj in m_characterIconParent)
				{
					Destroy(obj.gameObject);
				}
				Instantiate(characterObj, m_characterIconParent, false);
			}

			var attack1 = "無属性";
			var attack2 = "無属性";
			var attribute = m_masterDB.GetAttribute((MelmeRa.THStrike.Attribute)character.Attribute2);
			attack1 = attribute.Name;
			attribute = m_masterDB.GetAttribute((MelmeRa.THStrike.Attribute)character.Attribute3);
			attack2 = attribute.Name;

			// 画面の文字列設定
			m_nameText.text = string.Format("No.{0} {1}", character.ID, character.Name.Replace("\r", string.Empty).Replace("\n", string.Empty));
			BombTable bomb = m_masterDB.GetBomb(character.BombID);
			m_bomb.Name.text = bomb.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			m_bomb.Comment.text = bomb.Comment;
			m_bomb.Comment2.text = textManager.GetText("Turn") + ":" + bomb.Turn;
			var skill = m_masterDB.GetSkill(character.SkillID);
			m_skill.Name.text = skill.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			m_skill.Comment.text = skill.Comment;
			WeaponTable weapon = m_masterDB.GetWeapon(character.WeaponID);
			// Weapon attack scales linearly with level from Attack toward MaxAttack at level 99,
			// then by the battle type's scale, and is truncated both times. Example: Attack 100,
			// MaxAttack 298 and level 50 give 100 + 198 × 50/99 = 200. Mathf.Lerp clamps its
			// fraction, so levels past 99 give MaxAttack.
			int weaponAttack = (int)Mathf.Lerp(weapon.Attack, weapon.MaxAttack, (level / 99.0f));
			m_weapon.Name.text = weapon.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			m_weapon.Comment.text = string.Format(weapon.Comment, attack1);
			m_weapon.Comment2.text =
				textManager.GetText("Attack") + ":" + (int)(weaponAttack * atkScale);

			WeaponTable subWeapon = m_masterDB.GetWeapon(character.SubWeaponID);
			int subWeaponAttack = (int)Mathf.Lerp(subWeapon.Attack, subWeapon.MaxAttack, (level / 99.0f));
			m_subWeapon.Name.text = subWeapon.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			m_subWeapon.Comment.text = string.Format(subWeapon.Comment, attack2);
			m_subWeapon.Comment2.text =
				 textManager.GetText("Attack") + ":" + (int)(subWeaponAttack * atkScale);

			TypeTable type = m_masterDB.GetCharacterType(character.Type);
			m_typeText.text = type.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);

			maxLevel = m_masterDB.GetCharacterMaxLevel(character.Rank);
			m_maxLevelText.text = "MaxLv" + maxLevel;
			m_levelText.text = "Lv" + level;

			m_luckText.text = textManager.GetText("Luck") + ":" + cell.data.luck;

			BattleTypeTable battletype = m_masterDB.GetBattleType(character.BattleType);
			m_battleTypeText.text = battletype.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);


			int life = 0;
			int attack = 0;
			float speed = 0;
			// Base stats come back through the ref parameters and go to the gauges together with
			// the box record's bonuses.
			m_masterDB.CalcCharacterStatus(cell.data.ID, level, ref life, ref attack, ref speed);
			m_status.InitStatus(cell.data.ID, level, life, attack, speed, cell.data.addLife, cell.data.addAttack, cell.data.addSpeed);




			PhysicsType physicsType = (PhysicsType)character.PhysicsType;
			Ability ability1 = (Ability)character.Ability1;
			Ability ability2 = (Ability)character.Ability2;
			Ability gageAbility1 = (Ability)character.GageAbility1;
			Ability gageAbility2 = (Ability)character.GageAbility2;
			// Uses the gauge variant of the physics icon when either gauge ability is set; other
			// physics types leave the previous sprite.
			switch (physicsType)
			{
				case PhysicsType.Reflection:
					if (gageAbility1 != Ability.None || gageAbility2 != Ability.None)
					{
						m_physicsIcon.sprite = m_gageRefrectionIcon;
					}
					else
					{
						m_physicsIcon.sprite = m_refrectionIcon;
					}
					break;
				case PhysicsType.Penetration:
					if (gageAbility1 != Ability.None || gageAbility2 != Ability.None)
					{
						m_physicsIcon.sprite = m_gagePenetrationIcon;
					}
					else
					{
						m_physicsIcon.sprite = m_penetrationIcon;
					}
					break;
			}
			// Two abilities show as "A/B"; otherwise only ability1 is shown, even when it is None.
			if (ability1 != Ability.None && ability2 != Ability.None)
			{
				AbilityTable ability;
				ability = m_masterDB.GetAbility((int)ability1);
				m_ability.Name.text = ability.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
				m_ability.Name.text += "/";
				ability = m_masterDB.GetAbility((int)ability2);
				m_ability.Name.text += ability.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			else
			{
				AbilityTable ability;
				ability = m_masterDB.GetAbility((int)ability1);
				m_ability.Name.text = ability.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			// Adds a second line, "Gage:C/D" or "Gage:C"; when only gageAbility2 is set, no gauge
			// line appears.
			if (gageAbility1 != Ability.None && gageAbility2 != Ability.None)
			{
				m_ability.Name.text += "\nGage:";
				AbilityTable ability;
				ability = m_masterDB.GetAbility((int)gageAbility1);
				m_ability.Name.text += ability.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
				m_ability.Name.text += "/";
				ability = m_masterDB.GetAbility((int)gageAbility2);
				m_ability.Name.text += ability.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			else if (gageAbility1 != Ability.None)
			{
				m_ability.Name.text += "\nGage:";
				AbilityTable ability;
				ability = m_masterDB.GetAbility((int)gageAbility1);
				m_ability.Name.text += ability.Name.Replace("\r", string.Empty).Replace("\n", string.Empty);
			}

			m_charaRank.SetRank(character.Rank);
			// Sets the button images to the loaded flags; each call also refreshes characterBox
			// when one is set.
			UpdateLikeButton(cell.data.likeFlag);
			UpdateLockButton(cell.data.lockFlag);
		}



		public void OnReturnButton()
		{
			Close();
		}

		public void OnClick()
		{
			if (m_infoObj.activeSelf)
			{
				m_infoObj.SetActive(false);
			}
			else
			{
				m_infoObj.SetActive(true);
			}
		}

		public void OnLikeButtonClick()
		{
			// Needs LoadCharacter to have set the GUID; the flag is flipped on the record MasterDB
			// returns, and the image is updated from it.
			var data = m_masterDB.GetBoxCharacter(m_charaGUID);
			data.likeFlag = !data.likeFlag;
			UpdateLikeButton(data.likeFlag);
		}

		public void OnLockButtonClick()
		{
			var data = m_masterDB.GetBoxCharacter(m_charaGUID);
			data.lockFlag = !data.lockFlag;
			UpdateLockButton(data.lockFlag);
		}

		private void UpdateLikeButton(bool likeFlag)
		{
			if (likeFlag)
			{
				m_likeImage.color = new Color(1, 1, 1, 1);
			}
			else
			{
				// The off state is drawn at 0.3 alpha rather than hidden.
				m_likeImage.color = new Color(1, 1, 1, 0.3f);
			}
			if (characterBox != null)
			{
				characterBox.UpdateBox();
			}
		}

		private void UpdateLockButton(bool lockFlag)
		{
			if (lockFlag)
			{
				m_lockImage.color = new Color(1, 1, 1, 1);
			}
			else
			{
				m_lockImage.color = new Color(1, 1, 1, 0.3f);
			}
			if (characterBox != null)
			{
				characterBox.UpdateBox();
			}
		}

		/// <summary>
		/// Shows or hides the like and lock buttons together as one object.
		/// </summary>
		public bool visibleLockAndLike
		{
			get { return m_lockAndLikeButtonObj.activeSelf; }
			set { m_lockAndLikeButtonObj.SetActive(value); }
		}
	}
}
