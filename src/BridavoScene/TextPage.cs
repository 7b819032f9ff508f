/*
 * Shows a text resource: Start loads the TextAsset named by m_resourceName, copies its text into
 * the label and then unloads the asset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// テキスト表示に相当するページクラス
    /// </summary>
    public class TextPage : PageBase
    {
        [SerializeField]private Text m_text;
        [SerializeField]private string m_resourceName;

        protected override void Start()
        {
            base.Start();
            TextAsset data = Resources.Load(m_resourceName) as TextAsset;
            m_text.text = data.text;
            Resources.UnloadAsset(data);
        }

    }
}
