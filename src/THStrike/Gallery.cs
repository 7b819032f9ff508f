/*
 * Serializable record pairing an ID with a PlayCount; the parameterless constructor leaves both at
 * zero.
 */
using UnityEngine;

namespace MelmeRa.THStrike {
    [System.Serializable]
    public class Gallery {
        public int ID;
        public int PlayCount;

        public Gallery() {
        }

        public Gallery(int id, int playCount) {
            this.ID = id;
            this.PlayCount = playCount;
        }
    }
}
