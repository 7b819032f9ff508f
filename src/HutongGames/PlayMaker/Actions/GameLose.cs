/*
 * Plays the defeat sequence as a PlayMaker action. Entering destroys all gimmicks, then a
 * coroutine places the lose prefab under the game UI and starts a hop-and-tip animation on each
 * ball in Ball.ballList. It does not wait for those animations. It waits four seconds, then asks
 * BridavoSceneManager to load the "Main" scene with a callback that activates MainScene's object.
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
    public class GameLose : FsmStateAction
    {
        public FsmGameObject m_losePrefab;


        public override void OnEnter()
        {
            GimmickManager.Instance.DestroyAllGimmicks();
            StartCoroutine(_Update());
        }


        private IEnumerator _Update()
        {
            Debug.Log("Lose");
            // Passing false keeps the prefab's local layout relative to the UI transform instead
            // of its world position.
            Object.Instantiate(m_losePrefab.Value, GameUI.Instance.ui.transform, false);

            foreach (Ball ball in Ball.ballList)
            {
                StartCoroutine(_BallAnimation(ball));
            }

            yield return new WaitForSeconds(4f);

            BridavoSceneManager.Instance.LoadScene("Main", () =>
            { MainScene.Instance.gameObject.SetActive(true); });

            Finish();
            yield break;
        }


        IEnumerator _BallAnimation(Ball ball)
        {
            float t = 0f;

            Vector2 jumpPos = new Vector2(0, 1.5f);

            t = 0f;
            while (t < 1f)
            {
                // At speed 8, each leg of the hop takes about 1/8 s. The last step can push t past
                // 1, but Vector2.Lerp clamps it, so the sprite stops exactly on its target.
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
            t = 0f;
            while (t < 1f)
            {
                // At speed 5 the tip takes about 0.2 s. Quaternion.Lerp clamps t, so the sprite
                // ends at exactly 90 degrees about Z. This sets the world rotation, not the local
                // one.
                t += Time.deltaTime * 5f;
                ball.ballSpriteObject.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, 0f), Quaternion.Euler(0, 0, 90f), t);
                yield return new WaitForEndOfFrame();
            }

            yield break;
        }
    }
}
