/*
 * Serializable pair of item ID and Count. The single-argument constructor sets Count to 1, and the
 * parameterless one leaves both at zero.
 */
using UnityEngine;

namespace MelmeRa.THStrike {
    [System.Serializable]
    public class ItemData {
        public int ID;
        public int Count;

        public ItemData() {
        }

        public ItemData(int id) {
            this.ID = id;
            this.Count = 1;
        }

        public ItemData(int id, int count) {
            this.ID = id;
            this.Count = count;
        }
    }
}
