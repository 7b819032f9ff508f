/*
 * Displays the unsigned value field as a row of digit sprites. Start creates maxLength
 * SpriteRenderer slots. Update polls value for changes, clamps it to the slot count, fires
 * onValueChange and rebuilds the digits, then lays out and tints the slots every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace MelmeRa.BridavoUI
{
    public class SpriteCounter : MonoBehaviour
    {
        [System.Serializable]
        public class OnValueChange : UnityEvent<uint> { }
        [SerializeField]
        private List<Sprite>        numbers;
        public Color                color = new Color(1f,1f,1f,1f);     
        private List<SpriteRenderer> renderList = new List<SpriteRenderer>();
        public  int                 maxLength = 5;
        public  float               space = 1f;
        public OnValueChange        onValueChange = new OnValueChange();

        private uint                oldValue;
        public uint                 value;

        private void Start()
        {
            for (int i = 0; i < maxLength; ++i)
            {
                GameObject obj = new GameObject("num");
                obj.transform.SetParent(transform, false);
                renderList.Add(obj.AddComponent<SpriteRenderer>());
                obj.SetActive(false);
            }
            UpdateValue();
        }

        private void Update()
        {
            // Changes are detected by polling, so several assignments to value within one frame
            // fire onValueChange once, with the last value.
            if(oldValue != value)
            {
                // A value with more digits than there are slots is clamped to maxLength nines. For
                // example, maxLength 3 and value 12345 become 999, and listeners receive the
                // clamped value.
                if(value.ToString().Length > maxLength)
                {
                    string text = string.Empty;
                    for (int i = 0; i < maxLength; i++)
                        text += "9";
                    value = uint.Parse(text);
                }
                onValueChange.Invoke(value);
                oldValue = value;
                UpdateValue();
            }

            // Places only the digit slots, so other children of the counter stay where they are.
            int length = renderList.Count;
            for (int i = 0; i < length; ++i)
            {
                renderList[i].transform.localPosition = new Vector3(i * space, 0f, 0f);
                renderList[i].color = color;
            }
        }

        private void UpdateValue()
        {
            // reset
            for(int i = 0; i < renderList.Count; ++i)
            {
                renderList[i].gameObject.SetActive(false);
            }
            string insert = value.ToString();
            for (int i = 0; i < insert.Length && i < renderList.Count; ++i)
            {
                renderList[i].gameObject.SetActive(true);
                // Each digit character indexes numbers, so numbers must hold the sprites for 0
                // through 9 in that order. Slot 0 gets the most significant digit and sits at x 0,
                // with later digits at i * space.
                renderList[i].sprite = numbers[int.Parse(insert[i].ToString())];
            }
        }
    }
}
