/*
 * Declares coroutines that count down, reset and raise an attack counter.
 */
using UnityEngine;
using System.Collections;

namespace MelmeRa.Actor {
	public interface ICharacter {
		IEnumerator AttackCountDown();
		IEnumerator ResetAttackCounter();
		IEnumerator AddAttackCounter(int value);
	}
}
