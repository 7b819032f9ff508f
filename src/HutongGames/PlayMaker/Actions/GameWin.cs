/*
 * Plays the victory sequence as a PlayMaker action. Entering destroys all gimmicks. A coroutine
 * then records the clear time and starts an endless hop loop on each ball. It places the win
 * prefab under the game UI, waits four seconds and loads the "GameResult" scene without waiting
 * for the hop loops.
 */
using MelmeRa.Actor;
using MelmeRa.BridavoScene;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using DG.Tweening;
using HutongGames.PlayMaker;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace HutongGames.PlayMaker.Actions
{
    public class GameWin : FsmStateAction
    {
        public FsmGameObject m_winPrefab;


        public override void OnEnter()
        {
            GimmickManager.Instance.DestroyAllGimmicks();
            StartCoroutine(_Update());
        }


        private IEnumerator _Update()
        {
            // realtimeSinceStartup is wall-clock time that ignores Time.timeScale.
            MelmeRa.GameMaster.Instance.gameClearTime = Time.realtimeSinceStartup;

            // ボールがジャンプする
            foreach (Ball ball in Ball.ballList)
            {
                StartCoroutine(_BallAnimation(ball));
            }

            Debug.Log("Win");
            Object.Instantiate(m_winPrefab.Value, GameUI.Instance.ui.transform, false);

            yield return new WaitForSeconds(4f);

            BridavoSceneManager.Instance.LoadScene("GameResult");


            Finish();
            yield break;
        }


        IEnumerator _BallAnimation(Ball ball)
        {
            float t = 0f;

            Vector2 jumpPos = new Vector2(0, 1.5f);

            // A random delay of 0 to 1 s staggers the balls so they do not hop together.
            yield return new WaitForSeconds(Random.Range(0f, 1f));

            // The loop has no exit, so it runs until its coroutine is stopped. Each cycle takes
            // about 0.125 s going up, 0.125 s coming down and then rests for 0.5 s.
            while (true)
            {
                t = 0f;
                while (t < 1f)
                {
                    t += Time.deltaTime * 8f;
                    ball.ballSpriteObject.transform.localPosition = Vector2.Lerp(Vector2.zero, jumpPos, t);
                    yield return new WaitForEndOfFrame();
                }
                t = 0f;
                while (t < 1f)
                {
                    t += Time.deltaTime * 8f;
                    ball.ballSpriteObject.transform.localPosition = Vector2.Lerp(jumpPos, Vector2.zero, t);
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
