/*
 * Controls the main menu scene as a singleton. The first Start in the process opens master data,
 * runs Init, loads text resources and reloads levels. Every later OnEnable runs Init again,
 * because the static flag survives scene loads. Init resets the page manager, applies the stored
 * volumes, refreshes the header labels from MasterDB and seeds first-play data. It also starts a
 * coroutine that switches to the home or multiplayer select page. Other pages call the Update
 * methods after changing MasterDB.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Audio;
using System.IO;

namespace MelmeRa.BridavoScene
{
  public class MainScene : SingletonMonoBehaviour<MainScene>
  {
    /// <summary>
    /// Because the flag is static, it stays false after the first Start, even when the scene is
    /// loaded again.
    /// </summary>
    private static bool m_oneTimeFlag = true;

    private Coroutine m_loadPage;

    [SerializeField]
    AudioMixer m_audioMix;

    // --- DBからロード
    [SerializeField]
    Text m_coinText;

    [SerializeField]
    Text m_gatyaCoinText;

    [SerializeField]
    Text m_userNameText;

    [SerializeField]
    Text m_rankText;

    [SerializeField]
    Text m_rankExpText;

    [SerializeField]
    Slider m_rankExpGage;

    [SerializeField]
    GameObject m_dialogBoxPrefab;

    [SerializeField]
    GameObject m_waitDlgPrefab;

    void Start()
    {
      System.DateTime d = System.DateTime.Now;
      // Unity's random generator is seeded from the tick count plus the current second and
      // millisecond.
      UnityEngine.Random.InitState(Environment.TickCount + d.Second + d.Millisecond);

      if (m_oneTimeFlag)
      {
        m_oneTimeFlag = false;
        SingletonMonoBehaviour<MasterDB>.Instance.OpenMasterData();

        Init();

        InitTextResource();

        SingletonMonoBehaviour<LevelManager>.Instance.ReloadAllLevels();
      }
    }

    void OnEnable()
    {
      // Unity calls OnEnable before Start. On the first activation the flag is still true, so Init
      // waits for Start, which opens master data first.
      if (m_oneTimeFlag == false)
      {
        Init();
      }
    }

    /// <summary>
    /// 初回実行と、メインシーンへの遷移時両方で実行する処理
    /// </summary>
    void Init()
    {
      SingletonMonoBehaviour<PageManager>.Instance.InitPageMgr();
      m_loadPage = StartCoroutine(LoadPage());
      // Stored volumes in the 0–1 range map linearly to -80–0 dB. For example, 0.5 gives -40.
      m_audioMix.SetFloat("BGMVol", Mathf.Lerp(-80.0f, 0.0f, SingletonMonoBehaviour<MasterDB>.Instance.GetBGMVolume()));
      m_audioMix.SetFloat("SEVol", Mathf.Lerp(-80.0f, 0.0f, SingletonMonoBehaviour<MasterDB>.Instance.GetSEVolume()));

      UpdateCoinCount();
      UpdateGatyaCoinCount();
      UpdateUserName();
      UpdateUserRank();
      UpdateUserRankExp();

      // A total play time of 0 is taken as a new save, so start and last play times are recorded
      // and four random values are stored.
      if (SingletonMonoBehaviour<MasterDB>.Instance.GetTotalPlayTime() == 0)
      {
        SingletonMonoBehaviour<MasterDB>.Instance.SetPlayStartDateTime(System.DateTime.Now);
        SingletonMonoBehaviour<MasterDB>.Instance.SetLastPlayDateTime(System.DateTime.Now);

        uint a = (uint)UnityEngine.Random.Range(0.0f, uint.MaxValue);
        uint b = (uint)UnityEngine.Random.Range(0.0f, uint.MaxValue);
        uint c = (uint)UnityEngine.Random.Range(0.0f, uint.MaxValue);
        uint d = (uint)UnityEngine.Random.Range(0.0f, uint.MaxValue);

        SingletonMonoBehaviour<MasterDB>.Instance.SetRandomVector(a,b,c,d);

      }
    }

    IEnumerator LoadPage()
    {
      // Waits until the end of the frame so the page switch happens after the current frame's
      // Start and OnEnable calls.
      yield return new WaitForEndOfFrame();
      if( SingletonMonoBehaviour<GameMaster>.Instance.isMultiPlay )
      {
        // Back from a multiplay battle the room's session is over, as leaving the room ends it.
        MultiRoomPage.NetworkStop();
        SingletonMonoBehaviour<PageManager>.Instance.PageChange("MultiPlaySelectPage");
      }
      else
      {
        SingletonMonoBehaviour<PageManager>.Instance.PageChange("HomePage");
      }
      // Either way, the main menu then receives a HomeButton click.
      MainMenu.Instance.Clicked("HomeButton");
    }
    /// <summary>
    /// テキストリソース初期化
    /// </summary>
    void InitTextResource()
    {
      // The bundled Default text is copied to persistentDataPath/Language on the first start,
      // overwriting any earlier copy because of FileMode.Create.
      string dataPath = Application.persistentDataPath + "/Language";
      if (!Directory.Exists(dataPath))
      {
        Directory.CreateDirectory(dataPath);
      }

      // テキストソースのコピー(破棄するためロードはデータパスから)
      TextAsset defaultTxt = Resources.Load<TextAsset>("Language/Default");
      using (var fs = new FileStream(dataPath + "/Default.txt", FileMode.Create, FileAccess.Write))
      {
        fs.Write(defaultTxt.bytes, 0, defaultTxt.bytes.Length);
      }
      Resources.UnloadAsset(defaultTxt);

      // When loading the selected language from the data folder returns false, the same name is
      // loaded from Resources instead.
      if (TextManager.Instance.LoadTextResource(Application.persistentDataPath + "/Language/" + SingletonMonoBehaviour<MasterDB>.Instance.GetLanguage() + ".txt") == false)
      {
        TextManager.Instance.LoadTextResourceFromResources("Language/" + SingletonMonoBehaviour<MasterDB>.Instance.GetLanguage());
      }
    }

    public void UpdateCoinCount()
    {
      m_coinText.text = SingletonMonoBehaviour<MasterDB>.Instance.GetCoin() + "c";
    }

    public void UpdateGatyaCoinCount()
    {
      m_gatyaCoinText.text = SingletonMonoBehaviour<MasterDB>.Instance.GetGCoin().ToString() + "G";
    }

    public void UpdateUserName()
    {
      m_userNameText.text = SingletonMonoBehaviour<MasterDB>.Instance.GetUserName();
    }

    public void UpdateUserRank()
    {
      m_rankText.text = SingletonMonoBehaviour<MasterDB>.Instance.GetRank().ToString();
    }

    public void UpdateUserRankExp()
    {
      float exp = 0.0f;
      // CalcNextRankExp returns the experience still needed and sets exp through ref. The gauge
      // shows 1 - exp, so an exp of 0.25 fills it to 0.75.
      int rest = SingletonMonoBehaviour<MasterDB>.Instance.CalcNextRankExp(ref exp);
      m_rankExpText.text = "あと" + rest;
      m_rankExpGage.value = 1.0f - exp;
    }

    void Update()
    {
      // Checked every frame so that, whenever the canvas camera is null, the canvas takes the
      // current Camera.main.
      if( GetComponent<Canvas>().worldCamera == null )
      {
        GetComponent<Canvas>().worldCamera = Camera.main;
      }

    }

    /// <summary>
    /// Menu buttons pass the name of the page to switch to.
    /// </summary>
    public void OnMenuButton(string name)
    {
      SingletonMonoBehaviour<PageManager>.Instance.PageChange(name);
    }
    
  }
}
