/*
 * Runs the Whip attack to completion and then heals the player.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon.Bomb
{
    /// <summary>
    /// 吸魂
    /// </summary>
    public class Suction : Whip
    {
        public GameObject m_healingEffectPrefab;

        public override IEnumerator Fire(Ball ball, float angle)
        {
			// Healing waits for the whole inherited attack to finish.
			yield return StartCoroutine (base.Fire (ball, angle));

			//回復処理
			Ball.playerLife.Healing((int)value1);
			// The life gauge is refreshed after the heal so it shows the new value.
			SingletonMonoBehaviour<BridavoUI.GameUI>.Instance.playerLifeGage.GageUpdate();

			// The effect appears at the ball's position only if a prefab has been assigned.
			if(m_healingEffectPrefab)
				Instantiate(m_healingEffectPrefab, ball.transform.position, Quaternion.identity);
        }
    }
}
