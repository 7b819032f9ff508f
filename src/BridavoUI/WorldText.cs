/*
 * At Start, replaces the Text component's initial string with the result of looking that string up
 * through TextManager.Instance.
 */
using MelmeRa.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
    [RequireComponent(typeof(Text))]
    [DisallowMultipleComponent]
    public class WorldText : MonoBehaviour
    {
        protected void Start()
        {
            Text text = GetComponent<Text>();
            text.text = TextManager.Instance.GetText(text.text);
        }

    }
}
