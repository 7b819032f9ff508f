/*
 * Joins two InputFields into one X/Y editor. Ending an edit in either field raises onEndEdit with
 * the current text of both fields, so listeners always get the full pair.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MelmeRa.BridavoUI
{
    public class Vector2InputField : MonoBehaviour
    {
        /// <summary>
        /// Serializable so that the two-string event can be wired in the Inspector.
        /// </summary>
        [System.Serializable]
        public class OnEndEdit : UnityEvent<string,string>
        {
        }

        public InputField inputX;
        public InputField inputY;

        public OnEndEdit onEndEdit = new OnEndEdit();

        void Start()
        {
        }

        // 編集終了時
        public void OnEditEnd_X(string value)
        {
            // The value argument is ignored; both fields are read directly.
            onEndEdit.Invoke(inputX.text, inputY.text);
        }

        public void OnEditEnd_Y(string value)
        {
            onEndEdit.Invoke(inputX.text, inputY.text);
        }
    }
}
