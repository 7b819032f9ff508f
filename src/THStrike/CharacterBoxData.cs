/*
 * Serializable wrapper around a list of CharacterData; the constructor makes that list empty
 * rather than null.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.CSVData;

namespace MelmeRa.THStrike {
    [System.Serializable]
    public class CharacterBoxData {
        public List<CharacterData> characterDataList;

        public CharacterBoxData() {
            characterDataList = new List<CharacterData>();
        }
    }
}
