/*
 * Serializable wrapper for an item list that the constructor sets to empty rather than null.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.CSVData;

namespace MelmeRa.THStrike {
    [System.Serializable]
    public class ItemBoxData {
        public List<ItemData> itemDataList;

        public ItemBoxData() {
            itemDataList = new List<ItemData>();
        }
    }
}
