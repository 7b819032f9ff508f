/*
 * Writes an edited condition string into levelData.conditions at this item's index, so each item
 * edits one slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
    public class ConditionItem : MonoBehaviour
    {
        public InputField guidInputField;
        public LevelFileData levelData;
        public int index;

        void Start()
        {
        }

        public void OnEndEdit_Conditions(string value)
        {
            levelData.conditions[index] = value;
        }
    }
}
