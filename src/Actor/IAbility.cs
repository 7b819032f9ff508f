/*
 * Declares four settable Ability slots: ability1, ability2 and the two gageAbility slots.
 */
using UnityEngine;
using MelmeRa.THStrike;

namespace MelmeRa.Actor {
	//------------------------------------------------------------------------------
	public interface IAbility {
		Ability ability1{ get; set; }
		Ability ability2{ get; set; }
		Ability gageAbility1{ get; set; }
		Ability gageAbility2{ get; set; }
	}
}
