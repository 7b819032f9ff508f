/*
 * Declares the contracts for battle actors. IActorInterface covers life, attack and defense buffs,
 * attribute and character type, ability and ailment data, healing, damage and escape, and a
 * per-turn coroutine. Damage has four overloads, taking either actors or attributes, and two of
 * them carry a killer flag passed by reference. IAilment exposes the list of status ailments an
 * actor holds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.BridavoMath;
using MelmeRa.THStrike;

namespace MelmeRa.Actor {
	public interface IActorInterface {
		IEnumerator TurnUpdate();
		int life { get; set; }
		float attackBuf { get; }
		float defenseBuf { get; }
		string actorTag { get; set; }
		Attribute attribute { get; set; }
		CharacterType characterType { get; set; }
		CharacterType lastDamageEnemyType{ get; set; }
		AbilityData ability1 { get; set; }
		AbilityData ability2 { get; set; }
		AbilityData gageAbility1 { get; set; }
		AbilityData gageAbility2 { get; set; }
		bool gageSuccessFlag { get; set; }
		StatusAilmentData attackAilment { get; set; }
		void Healing(int heal);
		void GrantStatusAilment(StatusAilmentData ailment);
		void Damage(int damage, IActorInterface attacker, ref bool killer);
		void Damage(int damage, IActorInterface receiver, IActorInterface attacker, ref bool killer);
		void Damage(int damage, Attribute attacker);
		void Damage(int damage, Attribute receiver, Attribute attacker);
		void Escape();
	}
	//------------------------------------------------------------------------------
	public interface IAilment {
		List<StatusAilmentData> statusAilments { get; set; }
	}
}
