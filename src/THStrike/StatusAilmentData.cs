/*
 * Serializable status ailment settings; Clone returns a shallow MemberwiseClone copy, so numeric
 * and bool fields change independently of the original.
 */
using UnityEngine;

namespace MelmeRa.THStrike {
	[System.Serializable]
	public class StatusAilmentData {

        public int    probability;
        public int    turn;
        public float  value;

        public bool            enable;
        public StatusAilment   statusAilmentType; // 弱体化の種類.

        public StatusAilmentData Clone(){
            return (StatusAilmentData)this.MemberwiseClone();
		}
	}
}
