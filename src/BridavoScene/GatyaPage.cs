/*
 * Runs one gacha session for either gold coins or ordinary coins, chosen by the serialized
 * m_gatyaType. Awake binds the draw method, the random source and the rank probabilities.
 * SingleGatya or Rapid10Gatya then draws, charges the balance, adds each new character to the box
 * and gallery, and saves. The results collect in m_result. OnClick reveals them one by one through
 * the animator, and OnAnimationEnd and OnAnimation2End clear the animator flags between clicks.
 * Once every result is shown, or on skip, the results go to a GatyaResultPage and this page
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using MelmeRa.BridavoMath;

namespace MelmeRa.BridavoScene
{
    public class GatyaPage : PageBase
    {
        /// <summary>
        /// The integer values are passed to MasterDB.GetProbability: 0 for GatyaCoin and 1 for
        /// Coin. They select the probability table, so the order of the members matters.
        /// </summary>
        public enum GatyaType
        {
            GatyaCoin,
            Coin,
        }

        // ガチャランクのナンバー
        const int Rank_1 = 1;
        const int Rank_2 = 2;
        const int Rank_3 = 3;
        const int Rank_4 = 4;
        const int Rank_5 = 5;
        /// <summary>
        /// Rank_6 is the highest rank. GachaProbability sets it as the machine's maxRank and adds
        /// one probability for each rank up to it.
        /// </summary>
        const int Rank_6 = 6;
        // ガチャ1回に必要なコインの数
        const int COIN = 1000;
        // ガチャ1回に必要なレアメダルの数
        const int GATYA_COIN = 5;

        /// <summary>
        /// Holds one draw's outcome: the character ID, its rank, the special flag that picks the
        /// gold gate, and the CharacterData that NewCharacter attaches. The parameterless
        /// constructor gives the empty result a draw returns when no character was made, with Data
        /// null and Flag false.
        /// </summary>
        class GatyaResult
        {
            public int                  ID;
            public int                  Rank;
            public bool                 Flag;
            public CharacterData        Data;

            public GatyaResult()
            {
            }

            public GatyaResult(int id, int rank, bool flag, CharacterData data = null)
            {
                ID = id;
                Flag = flag;
                Rank = rank;
                Data = data;
            }
        }

        MasterDB                m_masterDB;
        /// <summary>
        /// Results of the current session, in draw order. SingleGatya and Rapid10Gatya replace the
        /// list, NewCharacter appends to it, and OnClick reveals it with m_count as the index of
        /// the next entry.
        /// </summary>
        List<GatyaResult>       m_result = new List<GatyaResult>();
        /// <summary>
        /// True from the click that starts a reveal until OnAnimation2End. While it is set, clicks
        /// go to the next-reveal or finish branches instead of starting a reveal.
        /// </summary>
        bool                    m_runAnimation;
        int                     m_count;
        delegate GatyaResult    GatyaMethod();
        GatyaMethod             m_gatyaMethod;
        GachaMachine            m_gachaMachine;
        /// <summary>
        /// Shared by the machine and the bound draw method, which casts it back to the concrete
        /// type that Awake created for it.
        /// </summary>
        IRandom                 m_random;

        [SerializeField]
        GatyaType               m_gatyaType;
        [SerializeField]
        Sprite                  m_coin;
        [SerializeField]
        Sprite                  m_normalGate;
        [SerializeField]
        Sprite                  m_goldGate;
        [SerializeField]
        Sprite                  m_normalBall;
        [SerializeField]
        Sprite                  m_silverBall;
        [SerializeField]
        Sprite                  m_goldBall;
        [SerializeField]
        Animator                m_gatyaAnimator;
        [SerializeField]
        Image                   m_gateImage;
        [SerializeField]
        Image                   m_ballImage;
        [SerializeField]
        Image                   m_charaImage;
        [SerializeField]
        Image                   m_coinImage;
        [SerializeField]
        GameObject              m_resultPagePrefab;

        /// <summary>
        /// Unity runs Awake inside Instantiate when the prefab is active. So the draw method is
        /// bound before GatyaSelectPage calls SingleGatya or Rapid10Gatya on the new instance.
        /// </summary>
        protected void Awake()
        {
            m_masterDB = SingletonMonoBehaviour<MasterDB>.Instance;

            switch (m_gatyaType)
            {
                case GatyaType.GatyaCoin:
                    {
                        m_gatyaMethod = GoldCoinGatya;
                        // The gold-coin draw needs RandomXorShift128 because GoldCoinGatya
                        // restores and stores its four-word state.
                        m_random = new RandomXorShift128();
                    }   break;

                case GatyaType.Coin:
                    {
                        m_gatyaMethod = CoinGatya;
                        m_random = new DefaultRandom();
                    }   break;
            }
            
            // The machine must exist before GachaProbability fills its probability list.
            m_gachaMachine = new GachaMachine(m_random);
            m_coinImage.sprite = m_coin;
            GachaProbability();
        }

        // 確率を設定
        void GachaProbability()
        {
            // The probabilities are added in rank order, so entry 0 belongs to rank 1 and entry 5
            // to rank 6.
            m_gachaMachine.maxRank = Rank_6;
            ProbabilityTable table = SingletonMonoBehaviour<MasterDB>.Instance.GetProbability((int)m_gatyaType);
            m_gachaMachine.probabilitys.Add(table.Rank1);
            m_gachaMachine.probabilitys.Add(table.Rank2);
            m_gachaMachine.probabilitys.Add(table.Rank3);
            m_gachaMachine.probabilitys.Add(table.Rank4);
            m_gachaMachine.probabilitys.Add(table.Rank5);
            m_gachaMachine.probabilitys.Add(table.Rank6);
        }

        // スキップボタンを押した時
        public void OnSkipButton()
        {
            // Every result goes to the results page, whether it was revealed or not. The page is
            // parented under the main UI before this page is destroyed.
            var gatyaResultPage = Instantiate(m_resultPagePrefab);
            var resultPage = gatyaResultPage.GetComponent<GatyaResultPage>();
            foreach(var item in m_result)
            {
                resultPage.Add(item.Data);
            }
            gatyaResultPage.transform.SetParent(GetMainUITransform(), false);

            Destroy(gameObject);
        }

        // 画像をクリックした時
        public void OnClick()
        {

            // データがない場合は飛ばす
            if(m_result.Count == 0)
            {
                return;
            }

            // ガチャを開始
            if (!m_runAnimation)
            {
                m_runAnimation = true;

                // キャラクターの画像をセット
                GameObject chara = Resources.Load<GameObject>("Prefab/Image/CharacterImage/" + m_result[m_count].ID);
                // When no image prefab exists for the ID, the sprite is cleared so the previous
                // character's image does not stay on screen.
                if(chara)
                {
                    GameObject c = Instantiate(chara);
                    m_charaImage.sprite = c.GetComponent<Image>().sprite;       // 画像を抜き取るためにインスタンスを作成する
                    Destroy(c);
                }
                else
                {
                    m_charaImage.sprite = null;
                }
                 
                // ボールの画像をセットランクによって
                if (m_result[m_count].Rank >= Rank_5)
                {
                    m_ballImage.sprite = m_goldBall;
                }
                else if (m_result[m_count].Rank >= Rank_4)
                {
                    m_ballImage.sprite = m_silverBall;
                }
                else
                {
                    m_ballImage.sprite = m_normalBall;
                }

                // ゲートの画像をセット
                if (m_result[m_count].Flag) // 当たりの場合
                {
                    m_gateImage.sprite = m_goldGate;
                }
                else
                {
                    m_gateImage.sprite = m_normalGate;
                }

                // アニメーション開始
                m_gatyaAnimator.SetBool("Run", true);

                // After this, m_count equals the number of results revealed. After a single draw
                // it becomes 1, so the next click, with m_runAnimation still set, reaches the
                // finish branch.
                m_count++;
            }
            // ガチャ終了
            else if(m_count >= m_result.Count)
            {
                // Reached on a click while a reveal is still marked running and m_count has
                // reached the end of m_result. It builds the same results page as OnSkipButton.
                var gatyaResultPage = Instantiate(m_resultPagePrefab);
                var resultPage = gatyaResultPage.GetComponent<GatyaResultPage>();
                foreach (var item in m_result)
                {
                    resultPage.Add(item.Data);
                }
                gatyaResultPage.transform.SetParent(GetMainUITransform(), false);

                Destroy(gameObject);
            }
            else
            {
                // Between reveals the gate goes back to normal and the Next animation plays. The
                // next result appears only on a click after OnAnimation2End clears m_runAnimation.
                m_gateImage.sprite = m_normalGate;
                m_gatyaAnimator.SetBool("Next", true);
            }

        }

        /// <summary>
        /// 第一引き出し終了
        /// </summary>
        public void OnAnimationEnd()
        {
            // Clearing Run lets the animator leave the first reveal. m_runAnimation stays set, so
            // the following click takes the Next branch.
            m_gatyaAnimator.SetBool("Run", false);
        }

        /// <summary>
        /// 二度目の引き出し終了
        /// </summary>
        public void OnAnimation2End()
        {
            // This is the only place m_runAnimation returns to false, which lets the next click
            // reveal the result at m_count.
            m_runAnimation = false;
            m_gatyaAnimator.SetBool("Next", false);
        }

        // １回ガチャ
        public void SingleGatya()
        {
            // ガチャ結果を初期化
            m_result = new List<GatyaResult>();
            // m_result is replaced before the draw because NewCharacter appends to it. If the draw
            // makes no character, the list stays empty and OnClick returns at once.
            GatyaResult result = m_gatyaMethod();
            
            // Registering in the gallery happens at draw time, before any animation, so skipping
            // the reveal does not lose it. A draw the coins did not cover made no character.
            if (result.Data != null)
            {
                m_masterDB.RegistGallery(result.ID);
            }

            // もし当たりなら金ゲート表示
            if (result.Flag)
            {
                m_gateImage.sprite = m_goldGate;
            }

            // Save runs once, after all of the draw's MasterDB changes.
            SingletonMonoBehaviour<MasterDB>.Instance.Save();
        }

        // １０連ガチャ
        public void Rapid10Gatya()
        {
            // ガチャ結果を初期化
            m_result = new List<GatyaResult>();

            // Each call makes one draw against the current balance. A draw that made no character
            // adds nothing to m_result, so the list can hold fewer than ten entries.
            for (int i = 0; i < 10; i++)
            {
                GatyaResult result = m_gatyaMethod();
             
                if (result.Data != null)
                {
                    m_masterDB.RegistGallery(result.ID);
                }
            }

            // もし当たりなら金ゲート表示
            if (m_result.Count > 0 && m_result[0].Flag)
            {
                // Only the first result's flag decides the gold gate here. The Count check covers
                // a session in which no draw made a character.
                m_gateImage.sprite = m_goldGate;
            }

            SingletonMonoBehaviour<MasterDB>.Instance.Save();
        }

        /// <summary>
        /// ゴールドコインガチャ
        /// </summary>
        GatyaResult GoldCoinGatya()
        {
            // The cast matches only a page whose m_gatyaType is GatyaCoin, which is the only case
            // that binds this method.
            var random = m_random as RandomXorShift128;
            uint guid1 = 0, guid2 = 0, guid3 = 0, guid4 = 0;
            // The generator state is read from MasterDB before each draw and written back after
            // it, so the sequence continues from the last draw instead of restarting.
            m_masterDB.GetRandomVector(ref guid1, ref guid2, ref guid3, ref guid4);
            random.InitState(guid1, guid2, guid3, guid4);

            GatyaResult result = new GatyaResult();

            // The first gold-coin draw on a save uses a special probability of 100; the draw sets
            // the flag, so later draws use 1.
            if (!m_masterDB.GetGatyaFlag())
            {
                m_gachaMachine.specialProbability = 100;
            }
            else
            {
                m_gachaMachine.specialProbability = 1;
            }

            // The balance is passed by reference so the machine can take GATYA_COIN from it. The
            // changed value is then written back to MasterDB.
            int coin = m_masterDB.GetGCoin();
            // The callback receives the drawn rank and the special flag, picks one character of
            // that rank from the gold-gacha list, and records it. If the callback does not run,
            // result stays the empty GatyaResult.
            m_gachaMachine.Gacha(ref coin, GATYA_COIN, (rank, special) =>
             {
                 var characterList = m_masterDB.GetGoldGachaCharacters(rank);
                 int ran = random.Range(0, characterList.Count);
                 result = new GatyaResult(characterList[ran].ID, rank, special);
                 NewCharacter(result);
                 // Because the flag is set inside the callback, only a draw that actually made a
                 // character ends the first-draw special probability.
                 m_masterDB.SetGatyaFlag(true);
             });

            m_masterDB.SetGCoin(coin);
            SingletonMonoBehaviour<MainScene>.Instance.UpdateGatyaCoinCount();
            m_masterDB.SetRandomVector(random.X, random.Y, random.Z, random.W);

            return result;
        }

        /// <summary>
        /// コインガチャ
        /// </summary>
        GatyaResult CoinGatya()
        {
            var random = m_random as DefaultRandom;

            GatyaResult result = new GatyaResult();

            // Same flow as the gold-coin draw, but COIN is taken from the ordinary balance, with
            // no stored random state and no first-draw flag.
            int coin = m_masterDB.GetCoin();
            m_gachaMachine.Gacha(ref coin, COIN, (rank, special) =>
            {
                var characterList = m_masterDB.GetCoinGachaCharacters(rank);
                int ran = random.Range(0, characterList.Count);
                result = new GatyaResult(characterList[ran].ID, rank, special);
                NewCharacter(result);
            });

            m_masterDB.SetCoin(coin);
            SingletonMonoBehaviour<MainScene>.Instance.UpdateCoinCount();

            return result;
        }

        /// <summary>
        /// 新キャラクターを作成して配置
        /// </summary>
        CharacterData NewCharacter(GatyaResult result)
        {
            // The int overload of UnityEngine.Random.Range excludes its upper bound, so luck is 1
            // to 4.
            int luck = UnityEngine.Random.Range(1, 5);     // キャラクターの運はここでランダムに決める
            CharacterData data = new CharacterData();
            data.ID = result.ID;
            data.luck = luck;
            // The character goes into the box. The result is appended to m_result with Data set,
            // so the reveal and the results page can read it.
            m_masterDB.AddBoxCharacter(data);
            m_result.Add(result);
            result.Data = data;
            return data;
        }
    }

}
