/*
 * Fills a character detail panel from the master data for one CharacterData: rank stars, ability
 * and gauge ability names, bomb and weapon descriptions, and a new CharacterCell icon with its
 * level text hidden. OnClose removes the whole panel.
 */
namespace MelmeRa.BridavoUI {
	using MelmeRa.Manager;
	using MelmeRa.THStrike;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// キャラクター画面
	/// </summary>
	public class CharacterInfo : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_charaIconPrefab = null;
		[SerializeField]
		private CharacterRank m_charaRank = null;
		[SerializeField]
		private Text m_characterName = null;

		[SerializeField]
		private Text m_ability1 = null;
		[SerializeField]
		private Text m_ability2 = null;

		[SerializeField]
		private Text m_bomb = null;
		[SerializeField]
		private Text m_weapon = null;
		[SerializeField]
		private Text m_subWeapon = null;

		[SerializeField]
		private Transform m_iconParent = null;

		void Start()
		{

		}

		public void Init(CharacterData data)
		{
			var masterDB = MasterDB.Instance;
			var chara = masterDB.GetCharacter(data.ID);

			m_charaRank.SetRank(chara.Rank);

			// Abilities are shown as "first/second", and gauge abilities the same way behind a
			// "Gage:" prefix.
			var ability = masterDB.GetAbility(chara.Ability1).Name + "/";
			ability += masterDB.GetAbility(chara.Ability2).Name;
			var gageAbility = masterDB.GetAbility(chara.GageAbility1).Name + "/";
			gageAbility += masterDB.GetAbility(chara.GageAbility2).Name;
			m_ability1.text = ability;
			m_ability2.text = "Gage:" + gageAbility;
			m_bomb.text = masterDB.GetBomb(chara.BombID).Comment;
			// Weapon comments are format strings whose {0} is filled with the name of Attribute2
			// for the main weapon and Attribute3 for the sub weapon.
			m_weapon.text =
				string.Format(masterDB.GetWeapon(chara.WeaponID).Comment, masterDB.GetAttribute((Attribute)chara.Attribute2).Name);
			m_subWeapon.text =
				string.Format(masterDB.GetWeapon(chara.SubWeaponID).Comment, masterDB.GetAttribute((Attribute)chara.Attribute3).Name);

			// アイコンの生成
			var characterIconObj = GameObject.Instantiate(m_charaIconPrefab);
			characterIconObj.transform.SetParent(m_iconParent, false);
			var cell = characterIconObj.GetComponent<CharacterCell>();
			// Data must be set before UpdateIcon, which reads its ID, flags and level.
			cell.data = data;
			cell.visibleText = false;
			cell.UpdateIcon();

			m_characterName.text = chara.Name;
		}

		public void OnClose()
		{
			Destroy(gameObject);
		}
	}
}
