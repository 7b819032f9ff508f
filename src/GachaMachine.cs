/*
 * Picks a rank for a gacha pull from a point drawn by the injected IRandom. Points below
 * specialProbability give specialRank, flagged as special. Other points are matched against the
 * probabilitys weights, summed from the highest rank down. Coin is deducted, and the callback run,
 * only when coin covers the bet.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.BridavoMath;

namespace MelmeRa {
    /// <summary>
    /// ガチャの処理を行うクラス.
    /// </summary>
    public class GachaMachine {

        public delegate void OnGachaResult(int rank, bool special);

        /// <summary>
        /// probabilitys[r-1] is the weight for rank r, and missing entries add nothing. With the
        /// default empty list, every non-special draw ends at rank 1.
        /// </summary>
        public List<int> probabilitys { get; set; }
        public int maxRank { get; set; }
        public int specialRank { get; set; }
        public int specialProbability { get; set; }

        private IRandom m_random;

        public GachaMachine(IRandom random) {
            probabilitys = new List<int>();
            maxRank = 6;
            specialRank = 5;
            specialProbability = 1;
            m_random = random;
        }

        /// <summary>
        /// ガチャを引く
        /// </summary>
        /// <param name="coin">保持しているコイン</param>
        /// <param name="bet">必要なベット数</param>
        /// <param name="result">ガチャ結果（「レア度」の返却）</param>
        /// <returns>ベット数に対して保持しているコインが足りず、ガチャが引けない場合はfalse</returns>
        public bool Gacha(ref int coin, int bet, OnGachaResult result) {
            if (coin < bet) {
                return false;
            }
            int rank = 1;
            bool special = false;
            //特殊排出数
            int point = m_random.Range(0, 100);
            int prob = 0;
            if (point < specialProbability) {
                special = true;
                rank = specialRank;
            } else {
                // Example: weights 50,25,15,6,3,1 and point 30 give running sums 1, 4, 10, 25 and
                // 50 for ranks 6 down to 2, so rank 2 is chosen. A point that no sum exceeds
                // leaves rank at 1.
                for (int index = maxRank; index > 0; index--) {
                    if (probabilitys.Count > index - 1) {
                        prob = prob + probabilitys[index - 1];
                    }
                    if (point < prob) {
                        rank = index;
                        break;
                    }
                }
            }
            coin = coin - bet;
            // result must not be null. It is invoked synchronously after coin has already been
            // reduced.
            result(rank, special);

            return true;
        }

    }
}
