using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using UnityEngine.SceneManagement;

namespace MelmeRa.BridavoScene
{
    public class LanguagePage : PageBase
    {
        string[]            m_filePaths;

        [SerializeField]
        Text                m_path;
        [SerializeField]
        Transform           m_itemParent;
        [SerializeField]
        GameObject          m_textItemPrefab;
        [SerializeField]
        GameObject          m_fileViewPrefab;

        protected override void Start()
        {
            base.Start();

            m_path.text = Application.persistentDataPath + "/Language/";

            // GetFiles throws if the Language folder does not exist; this call is not inside the
            // try.
            m_filePaths = Directory.GetFiles(Application.persistentDataPath + "/Language", "*.txt");
            foreach(var path in m_filePaths)
            {
                GameObject item = Instantiate(m_textItemPrefab);
                item.transform.SetParent(m_itemParent, false);
                ImageTextMenuItem menuItem = item.GetComponent<ImageTextMenuItem>();
                // The label is the text before the first dot, so "en.v2.txt" shows "en".
                string[] str = Path.GetFileName(path).Split('.');
                menuItem.text.text = str[0];
                menuItem.userData = path;
                menuItem.AddItemClickListener(() =>
                {
                    try
                    {
                        // If the chosen file fails to load, the built-in default text is loaded
                        // instead, but the chosen file's name (without .txt) is still saved.
                        if (!TextManager.Instance.LoadTextResource(menuItem.userData as string))
                        {
                            TextManager.Instance.LoadTextResourceFromResources("Language/Default");
                        }
                        SingletonMonoBehaviour<MasterDB>.Instance.SetLanguage(Path.GetFileNameWithoutExtension(menuItem.userData as string));
                    }
                    catch(Exception e)
                    {
                        Debug.LogWarning(e.ToString());
                    }

                    // The Main scene is reloaded even after an exception, so the page always
                    // closes. The hub root outlives the load, so it is switched off and on to run Init again.
                    MainScene.Instance.gameObject.SetActive(false);
                    MainScene.Instance.gameObject.SetActive(true);
                    SceneManager.LoadScene("Main");
                });
            }

            
        }
    }
}
