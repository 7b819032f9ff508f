/*
 * Shows the loading screen for a stage. It hides MainScene and fades in the level title over one
 * second. It then loads GamePlay in the background and holds activation until the load is ready
 * plus two seconds. Finally it fades out the black overlay and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MelmeRa.BridavoScene
{
  public class NowLoading : MonoBehaviour
  {
    [SerializeField]
    Text m_title;

    [SerializeField]
    Image m_fillBlackImg;

    float m_alpha = 1;

    // Use this for initialization
    void Start ()
    {
      SingletonMonoBehaviour<MainScene>.Instance.gameObject.SetActive(false);
      m_title.text = SingletonMonoBehaviour<GameMaster>.Instance.levelData.title;
      StartCoroutine(FadeIn(1.0f));
    }

    private IEnumerator FadeIn(float t)
    {
      float time = 0;
      time = 0;
      while (time <= t)
      {
        // Alpha follows time/t. The loop ends once time passes t, so the last alpha set can be
        // just below 1.
        m_alpha = Mathf.Lerp(0, 1, time / t);
        Color c = m_title.color;
        c.a = m_alpha;
        m_title.color = c;
        time += Time.deltaTime;
        yield return new WaitForEndOfFrame();
      }

      // The fade-out waits until LoadScene has allowed the scene to activate.
      yield return StartCoroutine(LoadScene());

      yield return new WaitForSeconds(1.0f);

      time = 0;
      while (time <= t)
      {
        m_alpha = Mathf.Lerp(1, 0, time / t);
        Color c = m_fillBlackImg.color;
        c.a = m_alpha;
        m_fillBlackImg.color = c;
        time += Time.deltaTime;
        yield return new WaitForEndOfFrame();
      }

      yield return new WaitForSeconds(2.0f);
      this.gameObject.SetActive(false);
    }

    private IEnumerator LoadScene()
    {
      AsyncOperation ao;
      ao = SceneManager.LoadSceneAsync("GamePlay");
      // With activation held back, Unity's progress stops at 0.9, which is why the loop waits for
      // 0.9 rather than 1.
      ao.allowSceneActivation = false;

      while (ao.progress < 0.9f)
      {
        yield return new WaitForEndOfFrame();
      }

      // The new scene is held back another two seconds before activating.
      yield return new WaitForSeconds(2.0f);

      ao.allowSceneActivation = true;
      yield break;

    }
  }
}
