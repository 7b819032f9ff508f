/*
 * Runs one turn of gimmick behaviour as a PlayMaker state action. It first runs the TurnUpdate
 * coroutine of every gimmick from the gimmick manager, then that of every enemy carrying a
 * GimmickBase component, one after another, and the state finishes only after the last one
 * completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	public class GimmickUpdate : FsmStateAction
	{
		public GimmickUpdate()
		{
		}

		public override void OnEnter()
		{
			StartCoroutine(_Update());
		}

		IEnumerator _Update()
		{

			// 行動するギミックの取得
			List<MelmeRa.Actor.GimmickBase> gimmicks = SingletonMonoBehaviour<MelmeRa.Manager.GimmickManager>.Instance.GetGimmicks();
			foreach (var gimmick in gimmicks)
			{

				if (gimmick == null) continue;
				// Waiting on each coroutine keeps gimmicks acting strictly in list order, never
				// overlapping.
				yield return StartCoroutine(gimmick.TurnUpdate());
			}

            // 行動する敵の取得
            List<MelmeRa.Actor.Enemy> enemys = SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.GetEnemys(false);
            foreach (var enemy in enemys)
			{
                MelmeRa.Actor.GimmickBase gimmick = enemy.gameObject.GetComponent<MelmeRa.Actor.GimmickBase>();
                if (gimmick)
                {
                    yield return StartCoroutine(gimmick.TurnUpdate());
                }
            }
            Finish();
		}
	}
}
