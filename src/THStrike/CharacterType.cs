/*
 * Character race categories carried by actors and copied onto bullets; Unknown is zero, so an
 * unset field reads as Unknown.
 */
using UnityEngine;

namespace MelmeRa.THStrike {
	public enum CharacterType {
		Unknown,
		Human,
		Fairy,
		Apparition,
		God,
		Miko,
		Magician,
		Saint,
		Shikigami,
		Beast,
		Vampire,
		Ogre,
		Ghost,
		HumanGhost,
		Zombie,
		Heaven,
		Hermit,
		Genie,
		Demon,
		HumanApparition,
		Reaper,
		Enma,
		Moon,
		Shield,
		Stone,		
	}
}
