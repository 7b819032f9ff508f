using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Materials chosen to strengthen a character, shown as icons in the box's slots, and what
	/// feeding them gives: exp from each material's rank, luck from materials of the target's
	/// species, and bonus status from status-up ("Add") materials.
	/// </summary>
	public class MaterialBox : MonoBehaviour
	{
		/// <summary>
		/// Master Tag of the exp-material characters, which give GetExpCharacterExp.
		/// </summary>
		private const string EXP_TAG = "Exp";

		/// <summary>
		/// Master Tag of the status-up characters, which give their AddLife, AddAttack and
		/// AddSpeed.
		/// </summary>
		private const string ADD_TAG = "Add";

		/// <summary>
		/// Parents of the icons, one per slot in order.
		/// </summary>
		[SerializeField]
		private Transform[] m_slots = new Transform[0];

		/// <summary>
		/// Icon prefab (a CharacterCell) shown in a slot.
		/// </summary>
		[SerializeField]
		private GameObject m_iconPrefab = null;

		private List<CharacterCell> m_materialList = new List<CharacterCell>();
		private List<GameObject> m_icons = new List<GameObject>();

		/// <summary>
		/// Chosen materials (the cells of the character box).
		/// </summary>
		public List<CharacterCell> materialList
		{
			get { return m_materialList; }
		}

		/// <summary>
		/// Adds a material and shows its icon in slot index.
		/// </summary>
		public void Add(CharacterCell cell, int index)
		{
			m_materialList.Add(cell);
			if (m_iconPrefab == null || index < 0 || index >= m_slots.Length || m_slots[index] == null)
			{
				return;
			}
			GameObject obj = Instantiate(m_iconPrefab);
			CharacterCell icon = obj.GetComponent<CharacterCell>();
			icon.data = cell.data;
			obj.transform.SetParent(m_slots[index], false);
			// The icon takes no clicks, so a tap goes to the box.
			Image image = obj.GetComponent<Image>();
			if (image != null)
			{
				image.raycastTarget = false;
			}
			icon.UpdateIcon();
			m_icons.Add(obj);
		}

		/// <summary>
		/// Removes every material and its icon.
		/// </summary>
		public void RemoveAll()
		{
			foreach (GameObject icon in m_icons)
			{
				Destroy(icon);
			}
			m_icons.Clear();
			m_materialList.Clear();
		}

		/// <summary>
		/// Exp the materials give, times mag: GetCharacterExp of each material's rank, or
		/// GetExpCharacterExp for an exp-material character.
		/// </summary>
		public int CalcExp(float mag)
		{
			MasterDB masterDB = MasterDB.Instance;
			int exp = 0;
			foreach (CharacterCell cell in m_materialList)
			{
				CharacterTable chara = masterDB.GetCharacter(cell.data.ID);
				if (chara == null)
				{
					continue;
				}
				if (chara.Tag == EXP_TAG)
				{
					exp += masterDB.GetExpCharacterExp(chara.Rank);
				}
				else
				{
					exp += masterDB.GetCharacterExp(chara.Rank);
				}
			}
			return (int)(exp * mag);
		}

		/// <summary>
		/// Luck the materials give a character of species charaID (CharacterTable.CharaID): each
		/// material of that species gives its own luck, at least 1; others give none.
		/// </summary>
		public int CalcLuck(int charaID)
		{
			MasterDB masterDB = MasterDB.Instance;
			int luck = 0;
			foreach (CharacterCell cell in m_materialList)
			{
				CharacterTable chara = masterDB.GetCharacter(cell.data.ID);
				if (chara != null && chara.CharaID == charaID)
				{
					luck += Mathf.Max(1, cell.data.luck);
				}
			}
			return luck;
		}

		/// <summary>
		/// Adds to life, attack and speed the AddLife, AddAttack and AddSpeed of each status-up
		/// material, times mag, kept within the target's own AddLife, AddAttack and AddSpeed.
		/// </summary>
		public void CalcStatusUp(int targetID, ref int life, ref int attack, ref float speed, float mag)
		{
			MasterDB masterDB = MasterDB.Instance;
			bool added = false;
			foreach (CharacterCell cell in m_materialList)
			{
				CharacterTable chara = masterDB.GetCharacter(cell.data.ID);
				if (chara == null || chara.Tag != ADD_TAG)
				{
					continue;
				}
				life += (int)(chara.AddLife * mag);
				attack += (int)(chara.AddAttack * mag);
				speed += chara.AddSpeed * mag;
				added = true;
			}

			CharacterTable target = masterDB.GetCharacter(targetID);
			if (!added || target == null)
			{
				return;
			}
			life = Mathf.Min(life, target.AddLife);
			attack = Mathf.Min(attack, target.AddAttack);
			speed = Mathf.Min(speed, target.AddSpeed);
		}
	}
}
