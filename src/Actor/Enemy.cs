/*
 * Drives one enemy in a turn-based stage. Start reads its attribute and abilities from the master
 * tables, attaches a life gauge and turns on the first pattern, and the Animation coroutine then
 * runs every frame until the death or escape flag hands control to Death or EscapeAnimation.
 * TurnUpdate handles one turn: it checks status ailments, advances movement through the current
 * pattern's move points, and lets every weapon act, waiting until their shots end. maxLifeIndex is
 * the shared cursor that picks the entry of patternIndexList, and so the pattern, in force;
 * OnDamage advances it whenever accumulated damage fills the current life segment, and
 * Resuscitation resets it all.
 */
using MelmeRa.THStrike;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MelmeRa.Actor
{
    /// <summary>
    /// Unity adds a Rigidbody2D when this component is attached, if one is not already there.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class Enemy : CharacterBase
    {
        /// <summary>
        /// Selects special handling: Metal makes every Damage overload deal a constant 1, the two
        /// Limit values make Start spawn a matching effect under the enemy, and Default changes
        /// nothing here.
        /// </summary>
        public enum EnemyMaterial
        {
            Default         = 0,
            ReflectionLimit =   1,
            PenetrationLimit =  2,
            Metal = 3,
        }

        /// <summary>
        /// One behaviour set the enemy switches between per life segment; patternIndexList maps a
        /// segment to an index in patternList, and ChangePattern keeps only the selected pattern's
        /// triggers active.
        /// </summary>
        public class Pattern
        {
            /// <summary>
            /// Index movement wraps back to when moveLoop is on and the last point is passed;
            /// TurnUpdate takes its absolute value modulo the point count, so 7 with 5 points
            /// restarts at 2 and -1 restarts at 1.
            /// </summary>
            public int moveLoopStartIndex;
            public List<Weapon.EnemyTrigger> weapons = new List<Weapon.EnemyTrigger>();
            public List<LevelFileData.MovePoint> movePoints = new List<LevelFileData.MovePoint>();
            public List<DamagePoint> weakPoints = new List<DamagePoint>();
            /// <summary>
            /// Handled like weapons, but advanced by MedicalUpdate and counted down by
            /// MedicalCountDown instead of TurnUpdate; AddAttackCounter and ResetAttackCounter
            /// touch them too.
            /// </summary>
            public List<Weapon.EnemyTrigger> medicalDatas = new List<Weapon.EnemyTrigger>();

            /// <summary>
            /// When false, movement stops for good once m_moveIndex passes the last point, because
            /// TurnUpdate only moves while the index is in range.
            /// </summary>
            public bool moveLoop = true;
        }

        /// <summary>
        /// Created in Start for non-static enemies only, and null if the prefab fails to load, so
        /// each use checks it first.
        /// </summary>
        private BridavoUI.LifeGage m_lifeGage;
        /// <summary>
        /// Kept so RestartAnimation can stop the running loop before starting another, leaving only
        /// one loop moving the sprite.
        /// </summary>
        private Coroutine m_animation;
        /// <summary>
        /// Set by Escape and read by Animation, which hands over to EscapeAnimation;
        /// EscapeAnimation clears it at the end.
        /// </summary>
        private bool m_escape = false;
        /// <summary>
        /// Set by OnDamage when life reaches zero; Animation notices it on its next frame and
        /// starts Death, so the enemy is still present when it flips.
        /// </summary>
        private bool m_death;
        /// <summary>
        /// Lets OnDestroy tell application shutdown apart from a normal removal and skip the gauge
        /// fade.
        /// </summary>
        private bool m_isAppQuit;
        /// <summary>
        /// Never cleared, even by Resuscitation, so the drop item and kill count are granted only
        /// on the first death.
        /// </summary>
        private bool m_drop;
        /// <summary>
        /// Set by Resuscitation so the revived enemy's next TurnUpdate does nothing; TurnUpdate
        /// clears it again.
        /// </summary>
        private bool m_skip;
        /// <summary>
        /// Damage taken within the current life segment; OnDamage compares it with
        /// maxLifes[maxLifeIndex] and resets it on a segment change, and Healing lowers it but
        /// never below 0.
        /// </summary>
        private int m_totalDamage;

        /// <summary>
        /// Position in the current pattern's movePoints; reset by ChangePattern and Resuscitation.
        /// </summary>
        private int m_moveIndex = 0;
        /// <summary>
        /// Turns counted toward the current move point's turn threshold.
        /// </summary>
        private int m_moveCount = 0;
        /// <summary>
        /// Turns counted for a non-boss with a positive escapeTurn; when it reaches escapeTurn,
        /// TurnUpdate calls Escape.
        /// </summary>
        private int m_escapeTurnCount;

        public EnemyMaterial enemyMaterial = EnemyMaterial.Default;

        /// <summary>
        /// Forced to false in Start for static enemies.
        /// </summary>
        public bool key = true;
        public bool isBoss;
        /// <summary>
        /// Zero or less turns off turn-based escape; bosses never escape this way, only on segment
        /// changes in OnDamage.
        /// </summary>
        public int escapeTurn = 0;
        public List<int> angleList;

        public GameObject spriteObj;

        /// <summary>
        /// Compared in Start: the enemy value loads attribute and abilities from the master tables,
        /// 1 sets no attribute and an unknown type, and any other value keeps the inherited ones.
        /// </summary>
        public int objectType;
        
        /// <summary>
        /// Indexed by maxLifeIndex to get the patternList index for each life segment; Start and
        /// Resuscitation read entry 0, so it needs at least one entry.
        /// </summary>
        public List<int> patternIndexList = new List<int>();
        public List<Pattern> patternList = new List<Pattern>();

        public BridavoUI.LifeGage lifeGage
        {
            get { return m_lifeGage; }
        }

        /// <summary>
        /// Set to true only at the end of EscapeAnimation, after the enemy has been hidden.
        /// </summary>
        public bool isEscape { get; set; }

        public bool isDeath
        {
            get{ return m_death;}
        }

        /// <summary>
        /// Origin for move points, since each Move target is this plus the point's position, and
        /// the place Resuscitation puts the enemy back.
        /// </summary>
        public Vector2 setupPosition { get; set; }

        /// <summary>
        /// Unity calls this before objects are destroyed on quit, so the flag is already set when
        /// OnDestroy runs.
        /// </summary>
        protected void OnApplicationQuit()
        {
            m_isAppQuit = true;
        }

        /// <summary>
        /// The gauge is parented under the game UI, not under this object, so it outlives the
        /// enemy; during play it is faded out here, and at shutdown it is left alone.
        /// </summary>
        protected void OnDestroy()
        {
            if(false == m_isAppQuit)
            { 
                if(null != m_lifeGage)
                {
                    m_lifeGage.FadeDeactive(2.0f, true);
                }
            }
        }

        /// <summary>
        /// Runs once: identity from the tables, then the gauge and damage handler, then the first
        /// pattern and weak point. OnDamage is registered on both branches, so static enemies still
        /// react to hits but get no gauge.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            RestartAnimation();

            // キャラクション情報演出用の情報を取得しておく
            if (ObjectType.Enemy == objectType)
            {
                ////////////////////////////////////////////////////
                //エネミーの属性はキャラクターテーブルから読む
                ////////////////////////////////////////////////////
                CharacterTable table = SingletonMonoBehaviour<MasterDB>.Instance.GetCharacter(characterID);
                // Attribute1 is cast straight to the enum, while the type goes through its tag
                // string; Enum.Parse throws if the tag names no CharacterType member.
                attribute = (Attribute)table.Attribute1;
                characterType = (CharacterType)System.Enum.Parse(typeof(CharacterType),
                    SingletonMonoBehaviour<MasterDB>.Instance.GetCharacterType(table.Type).Tag);

                // New AbilityData objects replace any inherited ones before the two table
                // abilities are copied in; the two gauge abilities are left with default values.
                ability1 = new AbilityData();
                ability2 = new AbilityData();
                gageAbility1 = new AbilityData();
                gageAbility2 = new AbilityData();

                AbilityTable abilityTable1 = SingletonMonoBehaviour<MasterDB>.Instance.GetAbility(table.Ability1);
                AbilityTable abilityTable2 = SingletonMonoBehaviour<MasterDB>.Instance.GetAbility(table.Ability2);

                ability1.ability = GetAbility(abilityTable1.Tag);
                ability2.ability = GetAbility(abilityTable2.Tag);
                
                ability1.value1 = abilityTable1.Value1;
                ability2.value1 = abilityTable2.Value1;
                ability1.value2 = abilityTable1.Value2;
                ability2.value2 = abilityTable2.Value2;
                ability1.value3 = abilityTable1.Value3;
                ability2.value3 = abilityTable2.Value3;
            }
            else if( 1 == objectType)
            {
                attribute = Attribute.None;
                characterType = CharacterType.Unknown;
            }

            // Static enemies lose their key and, below, get no gauge.
            if(isStatic)
            {
                key = false;
            }
            
            if(isStatic)
            {
                onDamage.AddListener(OnDamage);
            }
            else
            { 
                if (isBoss == true)
                {
                    // Bosses and ordinary enemies load different gauge prefabs but set them up the
                    // same way; if loading fails, m_lifeGage stays null.
                    GameObject gageObjectPrefab = Resources.Load<GameObject>("Prefab/Game/BossLifeGage");
                    if (null != gageObjectPrefab)
                    {
                        GameObject gageObject = GameObject.Instantiate(gageObjectPrefab);
                        m_lifeGage = gageObject.GetComponent<BridavoUI.LifeGage>();
                        // worldPositionStays is false, so the gauge keeps the prefab's local
                        // layout under the UI root.
                        gageObject.transform.SetParent(SingletonMonoBehaviour<BridavoUI.GameUI>.Instance.ui.transform, false);
                        m_lifeGage.target = this;
                        m_lifeGage.SetAttribute(attribute);
                        m_lifeGage.GageUpdate();
                    }
                }
                else
                {
                    GameObject gageObjectPrefab = Resources.Load<GameObject>("Prefab/Game/LifeGage");
                    if (null != gageObjectPrefab)
                    {
                        GameObject gageObject = GameObject.Instantiate(gageObjectPrefab);
                        m_lifeGage = gageObject.GetComponent<BridavoUI.LifeGage>();
                        gageObject.transform.SetParent(SingletonMonoBehaviour<BridavoUI.GameUI>.Instance.ui.transform, false);
                        m_lifeGage.target = this;
                        m_lifeGage.SetAttribute(attribute);
                        m_lifeGage.GageUpdate();
                    }
                }
                onDamage.AddListener(OnDamage);
            }
            
            // Every enemy starts on life segment 0; ChangePattern turns on that segment's pattern
            // and hides all weak points, then ShowWeakPoint reveals one.
            maxLifeIndex = 0;
            ChangePattern(patternIndexList[maxLifeIndex]);
            ShowWeakPoint();
            // Only the two Limit materials get an effect, instantiated as a child so it follows
            // the enemy; Metal and Default spawn nothing.
            switch(enemyMaterial)
            {
                case (EnemyMaterial.PenetrationLimit):
                {
                    GameObject effectPrefab = Resources.Load<GameObject>("Prefab/Effect/LimitPenetrationEffect");
                    GameObject.Instantiate(effectPrefab, transform, false);
                }
                    break;
                case (EnemyMaterial.ReflectionLimit):
                {
                    GameObject effectPrefab = Resources.Load<GameObject>("Prefab/Effect/LimitReflectionEffect");
                    GameObject.Instantiate(effectPrefab, transform, false);
                }
                    break;
            }
        }

        /// <summary>
        /// Counts the weapon slots of the current pattern, null entries included, and returns 0
        /// when no segment has a pattern index. Example: with patternIndexList {2, 0} and
        /// maxLifeIndex 1 it returns patternList[0].weapons.Count.
        /// </summary>
        public int GetEnemyWeaponCount()
        {
            //エネミーがもっている武器の数を返します。
            if(patternIndexList.Count == 0)
            {
                return 0;
            }
            Pattern currentPattern = patternList[patternIndexList[maxLifeIndex]];
            List<Weapon.EnemyTrigger> weapons = currentPattern.weapons;
            return (weapons.Count);
        }

        /// <summary>
        /// Used by Start and Resuscitation; stopping the old handle first keeps a single Animation
        /// loop running.
        /// </summary>
        public void RestartAnimation()
        {
            if(null != m_animation)
            {
                StopCoroutine(m_animation);
            }
            m_animation = StartCoroutine(Animation());
        }

        /// <summary>
        /// Resets movement progress and walks every pattern: the chosen index's weapons and medical
        /// triggers are activated and all others deactivated, each is reset, and every weak point
        /// of every pattern is hidden, so callers follow it with ShowWeakPoint. An index outside
        /// patternList deactivates everything.
        /// </summary>
        public void ChangePattern(int patternIdx)
        {
            m_moveIndex = 0;
            m_moveCount = 0;
            for (int pidx = 0; pidx < patternList.Count; pidx++)
            {
                bool enable = (patternIdx == pidx);
                foreach (Weapon.EnemyTrigger weapon in patternList[pidx].weapons)
                {
                    if (weapon)
                    {
                        weapon.SetActive(enable);
                        weapon.Reset();
                    }
                }

                foreach (Weapon.EnemyTrigger medical in patternList[pidx].medicalDatas)
                {
                    if (medical)
                    {
                        medical.SetActive(enable);
                        medical.Reset();
                    }
                }

                foreach (DamagePoint weakPoint in patternList[pidx].weakPoints)
                {
                    weakPoint.gameObject.SetActive(false);
                }
            }
            
        }

        /// <summary>
        /// With all set, shows every weak point of the current pattern; otherwise hides them and
        /// shows one picked at random. Returns early when the pattern index is out of range or the
        /// pattern has no weak points.
        /// </summary>
        public void ShowWeakPoint(bool all = false)
        {
            //弱点をプレイヤーに対して表示をする
            int patternNo = patternIndexList[maxLifeIndex];
            if (patternList.Count <= patternNo || patternList[patternNo].weakPoints.Count == 0)
            {
                return;
            }

            int pointCount = patternList[patternNo].weakPoints.Count;

            if (all)
            {
                foreach (DamagePoint weakPoint in patternList[patternNo].weakPoints)
                {
                    weakPoint.gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (DamagePoint weakPoint in patternList[patternNo].weakPoints)
                {
                    weakPoint.gameObject.SetActive(false);
                }
                // The integer Random.Range excludes its upper bound, so with 3 points the pick is
                // 0, 1 or 2.
                patternList[patternNo].weakPoints[Random.Range(0, pointCount)].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Enum.Parse matches the tag to an Ability member name case-sensitively and throws on an
        /// unknown tag.
        /// </summary>
        Ability GetAbility(string tag)
        {
            return (Ability)System.Enum.Parse(typeof(Ability),tag);    
        }
        /// <summary>
        /// Same stop-then-start as RestartAnimation.
        /// </summary>
        public void StartAnimation()
        {
            if(null != m_animation)
            {
                StopCoroutine(m_animation);
            }
            m_animation = StartCoroutine(Animation());
        }

        /// <summary>
        /// Counts down each non-null weapon of the current pattern and waits for its turn counter
        /// update before the next, so weapons update one after another; TurnUpdate uses it for
        /// paralysed enemies.
        /// </summary>
        public override IEnumerator AttackCountDown()
        {
            if (patternList.Count == 0)
            {
                yield break;
            }

            List<Weapon.EnemyTrigger> weapons = patternList[patternIndexList[maxLifeIndex]].weapons;
            foreach (Weapon.EnemyTrigger weapon in weapons)
            {
                if (weapon == null)
                {
                    continue;
                }
                weapon.CountDown();
                yield return StartCoroutine(weapon.UpdateTurnCounter());
            }
        }

        /// <summary>
        /// Counts down each medical trigger of the current pattern in turn, waiting for each
        /// counter update; MedicalUpdate calls it while paralysed.
        /// </summary>
        public override IEnumerator MedicalCountDown()
        {
            if (patternList.Count == 0)
            {
                yield break;
            }

            List<Weapon.EnemyTrigger> medicals = patternList[patternIndexList[maxLifeIndex]].medicalDatas;
            foreach (Weapon.EnemyTrigger medical in medicals)
            {
                medical.CountDown();
                yield return StartCoroutine(medical.UpdateTurnCounter());
            }
        }

        /// <summary>
        /// Adds value to every weapon's turn count, then every medical trigger's, waiting for each
        /// counter display before the next.
        /// </summary>
        public override IEnumerator AddAttackCounter(int value)
        {
            if (patternList.Count == 0)
            {
                yield break;
            }

            //武器リストのターンカウンターを増加させています
            //value値はプラスマイナスどちらでもOKです
            List<Weapon.EnemyTrigger> weapons = patternList[patternIndexList[maxLifeIndex]].weapons;

            foreach (Weapon.EnemyTrigger weapon in weapons)
            {
                weapon.AddTurnCount(value);
                yield return StartCoroutine(weapon.UpdateTurnCounter());
            }

            List<Weapon.EnemyTrigger> medicals = patternList[patternIndexList[maxLifeIndex]].medicalDatas;
            foreach (Weapon.EnemyTrigger medical in medicals)
            {
                medical.AddTurnCount(value);
                yield return StartCoroutine(medical.UpdateTurnCounter());
            }
        }

        /// <summary>
        /// Resets weapons first, then medical triggers, one at a time with their counter updates
        /// awaited.
        /// </summary>
        public override IEnumerator ResetAttackCounter()
        {
            if (patternList.Count == 0)
            {
                yield break;
            }

            List<Weapon.EnemyTrigger> weapons = patternList[patternIndexList[maxLifeIndex]].weapons;

            foreach (Weapon.EnemyTrigger weapon in weapons)
            {
                weapon.Reset();
                yield return StartCoroutine(weapon.UpdateTurnCounter());
            }

            List<Weapon.EnemyTrigger> medicals = patternList[patternIndexList[maxLifeIndex]].medicalDatas;
            foreach (Weapon.EnemyTrigger medical in medicals)
            {
                medical.Reset();
                yield return StartCoroutine(medical.UpdateTurnCounter());
            }
        }

        /// <summary>
        /// The first paralysis, sleep or swoon entry in the ailment list decides: paralysis only
        /// counts medical triggers down, sleep and swoon skip them. Otherwise each non-null medical
        /// trigger of the current pattern takes its turn in sequence.
        /// </summary>
        public IEnumerator MedicalUpdate()
        {
            foreach (StatusAilmentData ailment in statusAilments)
            {
                switch (ailment.statusAilmentType)
                {
                    case StatusAilment.Paralysis:
                        yield return StartCoroutine(MedicalCountDown());
                        yield break;
                    case StatusAilment.Sleep:
                        yield break;
                    case StatusAilment.Swoon:
                        yield break;
                }
            }

            Pattern currentPattern = patternList[patternIndexList[maxLifeIndex]];
            List<Weapon.EnemyTrigger> medicals = currentPattern.medicalDatas;
            foreach (Weapon.EnemyTrigger medical in medicals)
            {
                if (medical == null)
                {
                    continue;
                }

                yield return StartCoroutine(medical.NextTurn());
            }
        }

        /// <summary>
        /// Order matters: the skip flag, zero life and ailments can end the turn before movement,
        /// weapon turns, the wait for shots, a new weak point and the escape count.
        /// </summary>
        public override IEnumerator TurnUpdate()
        {
            if(true == m_skip)
            {
                m_skip = false;
                yield break;
            }

            // Only exactly 0 stops here; OnDamage clamps non-positive life to 0.
            if (0 == life)
            {
                yield break;
            }

            bool countDownOnly = false;
            // Every ailment entry plays its own shake in list order; sleep or swoon ends the turn
            // after it, while paralysis keeps going but only counts attacks down.
            foreach(StatusAilmentData ailment in statusAilments)
            {
                switch(ailment.statusAilmentType)
                {
                    case (StatusAilment.Paralysis):
                        //麻痺はアニメーションだけで攻撃はできる
                        countDownOnly = true;
                        yield return StartCoroutine(AilmentAnimationStart(this.gameObject));
                        break;
                    case (StatusAilment.Sleep):
                        yield return StartCoroutine(AilmentAnimationStart(this.gameObject));
                        yield break;
                    case (StatusAilment.Swoon):
                        yield return StartCoroutine(AilmentAnimationStart(this.gameObject));
                        yield break;
                }
            }

            //動く処理
            if(false == countDownOnly)
            {
                //動作パターンがなければ抜ける
                if (patternList.Count > patternIndexList[maxLifeIndex])
                {

                    Pattern currentPattern = patternList[patternIndexList[maxLifeIndex]];
                    // A point fires once m_moveCount reaches its turn value: with turn 3 the enemy
                    // waits two turns and moves on the third, then the count restarts for the next
                    // point; turn 0 or 1 moves every turn.
                    if (currentPattern.movePoints.Count > m_moveIndex)
                    {
                        m_moveCount++;
                        if (m_moveCount >= currentPattern.movePoints[m_moveIndex].turn)
                        {
                            yield return StartCoroutine(Move(currentPattern.movePoints[m_moveIndex]));
                            m_moveCount = 0;
                            m_moveIndex++;
                            // Wrapping happens only with moveLoop on; without it m_moveIndex stays
                            // past the end and the check above stops further moves.
                            if (currentPattern.moveLoop == true)
                            {
                                if (currentPattern.movePoints.Count <= m_moveIndex)
                                {
                                    m_moveIndex = Mathf.Abs(currentPattern.moveLoopStartIndex % currentPattern.movePoints.Count);
                                }
                            }
                        }
                    }

                    // Each non-null weapon takes its turn in sequence, even on turns without a
                    // move.
                    List<Weapon.EnemyTrigger> weapons = currentPattern.weapons;
                    foreach (Weapon.EnemyTrigger weapon in weapons)
                    {
                        if (weapon == null)
                        {
                            continue;
                        }
                        yield return StartCoroutine(weapon.NextTurn());
                    }

                    //ターンの終わりでショット終了しているか確認し、終わったら敵の処理を終了
                    while (true)
                    {
                        // Polls each frame until every non-null weapon's shot has set shotEndFlag,
                        // so the turn does not finish while a shot is still running.
                        bool shotEndWait = false;
                        foreach (Weapon.EnemyTrigger weapon in weapons)
                        {
                            if (weapon != null && weapon.shot.shotEndFlag == false)
                            {
                                shotEndWait = true;
                            }
                        }
                        if (shotEndWait == false)
                        {
                            break;
                        }
                        yield return new WaitForEndOfFrame();
                    }

                    // A new random weak point is picked at the end of every full turn.
                    ShowWeakPoint();

                    // The escape count only rises on turns that reach this point, so
                    // ailment-skipped turns do not count.
                    if (false == isBoss && 0 < escapeTurn)
                    {
                        m_escapeTurnCount++;
                        if (m_escapeTurnCount >= escapeTurn)
                        {
                            Escape();
                        }
                    }
                }
            }
            else //countDownなのでcountDownだけする
            {
                //IDLEに移行した場合の処理ですが、アタックターンは減るものとする
                yield return StartCoroutine(AttackCountDown());
            }
        }

        /// <summary>
        /// Registered on onDamage in Start. Damage builds up per segment; when it reaches that
        /// segment's max, maxLifeIndex advances, clamped to the last, that segment's pattern is
        /// switched in and the count resets. Example: maxLifes {100, 50}, hits of 60 and 40 give
        /// 100, so segment 1 starts. Bosses also begin escaping at each segment change.
        /// </summary>
        void OnDamage(CharacterBase chara, int damage)
        {
            m_totalDamage += damage;
            SingletonMonoBehaviour<GameMaster>.Instance.damageCount += damage;
            BridavoUI.HitCounter.AddCount();
            if(true == isBoss)
            {
                // Non-positive life is clamped to 0 and only flags death; Animation starts Death
                // on its next frame.
                if(0>= life)
                {
                    life = 0;
                    m_death = true;
                    //この時点ではまだ死んでいません
                }
                else
                {
                    if (m_totalDamage >= maxLifes[maxLifeIndex])
                    {
                        //次の体力ゲージに移動する or 0で固定
                        maxLifeIndex++;
                        // The clamp keeps maxLifes indexing valid; on the last segment a further
                        // full segment of damage calls ChangePattern again with the same pattern,
                        // resetting its weapons.
                        if (maxLifeIndex >= maxLifes.Count)
                        {
                            maxLifeIndex = maxLifes.Count - 1;
                        }
                        if (patternIndexList.Count > maxLifeIndex)
                        {
                            ChangePattern(patternIndexList[maxLifeIndex]);
                        }
                        m_totalDamage = 0;
                        // For a non-static boss this sets the flag Animation watches; static
                        // bosses stay put.
                        Escape();
                    }
                }                
            }
            else
            { 
                if(0>= life)
                {
                    life = 0;
                    m_death = true;
                    //この時点ではまだ死んでいません
                }
                else
                {
                    if (m_totalDamage >= maxLifes[maxLifeIndex])
                    {
                        //次の体力ゲージに移動する or 0で固定
                        maxLifeIndex++;
                        if (maxLifeIndex >= maxLifes.Count)
                        {
                            maxLifeIndex = maxLifes.Count - 1;
                        }
                        if (patternIndexList.Count > maxLifeIndex)
                        {
                            ChangePattern(patternIndexList[maxLifeIndex]);
                        }
                        m_totalDamage = 0;
                    }
                }
            }

            if (m_lifeGage)
            {
                m_lifeGage.GageUpdate();
            }

            // Every hit, even a fatal one, lets each weapon of the current pattern fire its damage
            // shot.
            if(patternIndexList.Count > maxLifeIndex)
            { 
                if (patternList.Count > patternIndexList[maxLifeIndex])
                {
                    Pattern currentPattern = patternList[patternIndexList[maxLifeIndex]];
                    foreach (Weapon.EnemyTrigger weapon in currentPattern.weapons)
                    {
                        if (weapon)
                        {
                            weapon.DamageShotFire();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks death, then escape, each handing over to its own coroutine and ending this loop;
        /// otherwise runs a pending vibration and bobs the sprite. The random start phase offsets
        /// each enemy's bob; local y follows sin(t)*0.05 and t grows 1.5 per second, so one cycle
        /// takes about 4.2 seconds.
        /// </summary>
        IEnumerator Animation()
        {
            float t = 0;
            t = UnityEngine.Random.Range(0, 10.0f);
            while (true)
            {
                if (m_death)
                {
                    StartCoroutine(Death(1.0f));
                    yield break;
                }

                if (m_escape)
                {
                    StartCoroutine(EscapeAnimation());
                    yield break;
                }

                if (vibration == true)
                {
                    // Bobbing pauses meanwhile; 5 shakes 0.02 seconds apart take about 0.1 seconds
                    // before the flag is cleared.
                    yield return StartCoroutine(Vibration(5, 0.02f, 0.02f));
                    vibration = false;
                }

                if (false == isStatic)
                { 
                    Vector2 localPos = spriteObj.transform.localPosition;
                    localPos.y = Mathf.Sin(t) * 0.05f;
                    spriteObj.transform.localPosition = localPos;
                }
                t += Time.deltaTime * 1.5f;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Each step shifts the sprite by amp in a random direction from where it already is, so
        /// offsets add up across steps; the saved position is restored at the end.
        /// </summary>
        IEnumerator Vibration(int count, float amp, float second)
        {
            Vector2 positionBackup = spriteObj.transform.localPosition;
            for (int i = 0; i < count; i++)
            {
                float rad = Random.Range(0, 360) * Mathf.Deg2Rad;
                Vector2 pos = spriteObj.transform.localPosition;
                pos.x += Mathf.Cos(rad) * amp;
                pos.y += Mathf.Sin(rad) * amp;
                spriteObj.transform.localPosition = pos;
                yield return new WaitForSeconds(second);
            }
            spriteObj.transform.localPosition = positionBackup;
        }

        /// <summary>
        /// Waits second, then fires each weapon's death shot, finishing one before the next; plays
        /// sound and effect, fades the gauge, ends and deactivates every pattern's triggers, grants
        /// the drop once, flags a game clear for a boss, then hides the enemy and its shadow.
        /// </summary>
        IEnumerator Death(float second)
        {
            yield return new WaitForSeconds(second);

            if(patternList.Count > 0)
            { 
                //武器から決められた弾を発射する
                Pattern currentPattern = patternList[patternIndexList[maxLifeIndex]];
                foreach (Weapon.EnemyTrigger weapon in currentPattern.weapons)
                {
                    if (weapon == null)
                    {
                        continue;
                    }
                    weapon.DeathShotFire();
                    while (weapon.shot.shotEndFlag == false)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            SingletonMonoBehaviour<GameAudioManager>.Instance.deathSE.Play();
            GameObject deathEffectPrefab = Resources.Load<GameObject>("Prefab/Effect/DeathEffect");
            if (null != deathEffectPrefab)
            {
                GameObject.Instantiate(deathEffectPrefab, transform.position, Quaternion.identity);
            }

            if (m_lifeGage)
            {
                m_lifeGage.FadeDeactive(2.0f, false);
            }

            foreach (Pattern pattern in patternList)
            {
                foreach (Weapon.EnemyTrigger weapon in pattern.weapons)
                {
                    if (weapon == null)
                    {
                        continue;
                    }
                    weapon.shot.shotEndFlag = true;
                    weapon.SetActive(false);
                }
                foreach (Weapon.EnemyTrigger medical in pattern.medicalDatas)
                {
                    medical.shot.shotEndFlag = true;
                    medical.SetActive(false);
                }
            }

            
            if (m_drop == false)
            {
                m_drop = true;
                // The prefab path ends with the attribute's enum name; a missing prefab skips the
                // item but still counts the kill.
                GameObject dropItemPrefab = Resources.Load<GameObject>("Prefab/Stage/Dropper/Default/Normal/" + attribute.ToString()); //Attributeを持ってくる
                if (dropItemPrefab)
                {
                    GameObject dropItem = GameObject.Instantiate(dropItemPrefab, transform.position, Quaternion.identity);
                    dropItem.GetComponent<Dropper>().Init((int)attribute);
                }
                SingletonMonoBehaviour<GameMaster>.Instance.enemyKillCount++;
            }

            if (isBoss)
            {
                SingletonMonoBehaviour<GameMaster>.Instance.isGameClear = true;
            }

            // Hiding instead of destroying leaves the object for Resuscitation to re-enable.
            this.gameObject.SetActive(false);

            if (shadowObject)
            {
                shadowObject.SetActive(false);
            }
        }

        /// <summary>
        /// Revives a killed enemy: life becomes the sum of all maxLifes, so {100, 50} gives 150,
        /// and segment 0 and movement restart. Ailments get 0 turns before AilmentUpdate runs,
        /// buffs clear, and the object, gauge, triggers and shadow are re-enabled. m_skip makes its
        /// next TurnUpdate do nothing, and the sprite fades in over about one second.
        /// </summary>
        public void Resuscitation()
        {
            m_moveCount = 0;
            m_moveIndex = 0;
            m_death = false;
            maxLifeIndex = 0;
            life = 0;
            foreach(int maxLife in maxLifes)
            {
                life += maxLife;
            }
            m_totalDamage = 0;
            this.transform.position = setupPosition;
            foreach(StatusAilmentData ailment in statusAilments)
            {
                ailment.turn = 0; //状態の持続ターンを0にする
            }
            AilmentUpdate();
            attackBuf = 0;
            defenseBuf = 0;
            this.gameObject.SetActive(true);
            if (m_lifeGage)
            {
                m_lifeGage.FadeActive(2.0f); //体力ゲージをフェードインさせる
                m_lifeGage.GageUpdate();
            }

            foreach (Pattern pattern in patternList)
            {
                foreach (Weapon.EnemyTrigger weapon in pattern.weapons)
                {
                    if (weapon == null)
                    {
                        continue;
                    }
                    weapon.SetActive(true);
                }
                foreach (Weapon.EnemyTrigger medical in pattern.medicalDatas)
                {
                    medical.SetActive(true);
                }
            }
            // Runs after all triggers were enabled, so it can switch off those outside the current
            // pattern and reset the rest.
            ChangePattern(patternIndexList[maxLifeIndex]);

            // Animation ended itself when it started Death, so it is started again; m_death was
            // cleared above, so it does not rerun Death at once.
            RestartAnimation();

            if (shadowObject)
            {
                shadowObject.SetActive(true);
            }

            m_skip = true;
            StartCoroutine(EnemyFadeIn());
            ShowWeakPoint();
        }

        /// <summary>
        /// Alpha rises linearly from 0 to 1 over about one second; the final assignment leaves it
        /// at exactly 1.
        /// </summary>
        IEnumerator EnemyFadeIn()
        {
            SpriteRenderer sr = spriteObj.GetComponent<SpriteRenderer>();
            float t = 0;
            while (t < 1.0f)
            {
                t += Time.deltaTime;
                Color color = sr.color;
                color.a = Mathf.Lerp(0.0f, 1.0f, t);
                sr.color = color;
                yield return new WaitForEndOfFrame();
            }
            Color finish = sr.color;
            finish.a = 1.0f;
            sr.color = finish;
        }

        /// <summary>
        /// Static enemies never escape; for others only the flag is set, and Animation starts
        /// EscapeAnimation on its next frame.
        /// </summary>
        public override void Escape()
        {
            if (!isStatic) m_escape = true;
        }

        /// <summary>
        /// Disables every child collider, waits 2 seconds, then moves the enemy along a curve from
        /// its position to y = 12 in about half a second, since t grows 2 per second. It then hides
        /// the enemy and sets isEscape; the colliders are enabled again while it is hidden.
        /// </summary>
        IEnumerator EscapeAnimation()
        {
            Collider2D[] colliderList = this.gameObject.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D collider in colliderList)
            {
                collider.enabled = false;
            }

            yield return new WaitForSeconds(2f);
            float t = 0;
            Vector2 startPos = transform.position;
            Vector2 endPos = new Vector2(transform.position.x, 12);
            Vector2 pos = transform.position;
            while (t < 1.0f)
            {
                t += Time.deltaTime * 2.0f;
                pos = GameMath.BezierTo(startPos, endPos, new Vector2(endPos.x + 2.0f, startPos.y - 2.0f), t);
                transform.position = pos;
                yield return new WaitForEndOfFrame();
            }

            pos = endPos;
            transform.position = pos;
            this.gameObject.SetActive(false);
            m_escape = false;
            isEscape = true;

            foreach (Collider2D collider in colliderList)
            {
                collider.enabled = true;
            }
        }

        /// <summary>
        /// Moves from the current position to setupPosition plus the point's position in
        /// movePoint.steps legs of 1/steps each, with t growing 2 per second; after each leg every
        /// weapon fires its move shot, is waited on, and 0.2 seconds pass. Example: steps 4 goes a
        /// quarter of the way, shoots and pauses, four times. Zero or fewer steps returns without
        /// moving.
        /// </summary>
        IEnumerator Move(LevelFileData.MovePoint movePoint)
        {
            float t = 0;
            int stepCount = 0;
            float steps = 0;
            float tCount = 0;

            if(movePoint.steps > 0)
            {
                steps = 1.0f / movePoint.steps;
            }
            else
            {
                yield break;
            }

            Vector3 startPosition = transform.position;
            Vector3 endPosition = setupPosition + movePoint.position;

            while (movePoint.steps > stepCount)
            {
                stepCount++;
                tCount += steps;
                // The last frame of a leg can overshoot tCount, and the overshoot carries into the
                // next leg; the final assignment after the loop snaps to the exact end.
                while (t < tCount)
                {
                    t += Time.deltaTime * 2.0f;
                    Vector3 p = Vector3.Lerp(startPosition, endPosition, t);
                    transform.position = p;
                    yield return new WaitForEndOfFrame();
                }

                if (patternList.Count > 0)
                {
                    Pattern currentPattern = patternList[patternIndexList[maxLifeIndex]];
                    foreach (Weapon.EnemyTrigger weapon in currentPattern.weapons)
                    {
                        if (weapon == null)
                        {
                            continue;
                        }
                        weapon.MoveShotFire();
                        while (false == weapon.shot.shotEndFlag)
                        {
                            yield return (new WaitForEndOfFrame());
                        }
                    }
                }
                yield return (new WaitForSeconds(0.2f));
            }

            transform.position = endPosition;
        }

        /// <summary>
        /// Adds heal to life and subtracts it from this segment's damage, floored at 0, then caps
        /// life at tmpLife, the sum of the first (count - maxLifeIndex) maxLifes entries: with
        /// {100, 50, 30} on segment 1 the cap is 100 + 50 = 150.
        /// </summary>
        public override void Healing(int heal)
        {
            int tmpLife = 0;

            for(int i = 0; i < (maxLifes.Count - maxLifeIndex); ++i)
            {
                tmpLife += maxLifes[i];
            }

            life += heal;
            m_totalDamage -= heal;
            if(m_totalDamage < 0)
            {
                m_totalDamage = 0;
            }

            if(life > tmpLife)
            {
                life = tmpLife;
            }

            if (m_lifeGage)
            {
                m_lifeGage.GageUpdate();
            }
        }

        /// <summary>
        /// Metal enemies ignore the amount and attacker and take a constant 1 through
        /// ConstantDamage; other materials use the base rules. The other three overloads follow the
        /// same split.
        /// </summary>
        public override void Damage(int damage, Attribute attacker)
        {
            if (enemyMaterial == EnemyMaterial.Metal)
            {
                //現状で攻撃力1
                ConstantDamage(1);
            }
            else
            {
                base.Damage(damage, attacker);
            }
        }

        public override void Damage(int damage, Attribute receiver, Attribute attacker)
        {
            if (enemyMaterial == EnemyMaterial.Metal)
            {
                //現状で攻撃力1
                ConstantDamage(1);
            }
            else
            {
                base.Damage(damage, receiver, attacker);
            }
        }

        public override void Damage(int damage, IActorInterface attacker, ref bool killer)
        {
            if (enemyMaterial == EnemyMaterial.Metal)
            {
                //現状で攻撃力1
                ConstantDamage(1);
                // On the metal path the killer flag is set to false here rather than by the base
                // calculation.
                killer = false;
            }
            else
            {
                base.Damage(damage, attacker, ref killer);
            }
        }

        public override void Damage(int damage, IActorInterface receiver, IActorInterface attacker, ref bool killer)
        {

            if (enemyMaterial == EnemyMaterial.Metal)
            {
                //現状で攻撃力1
                ConstantDamage(1);
                killer = false;
            }
            else
            {
                base.Damage(damage, receiver, attacker, ref killer);
            }
        }
        
        /// <summary>
        /// Shakes the target sideways five times, each swing starting from the saved x and moving
        /// up to 0.1 left or right over about 0.2 seconds (t grows 5 per second), about one second
        /// in all; only x changes, y and z keep their starting values, and x is restored at the
        /// end.
        /// </summary>
        IEnumerator AilmentAnimationStart(GameObject target)
        {
            Vector3 pos = target.transform.position;
            Vector3 posBackup = pos;
            int count = 0;
            float t = 0;
            float dir = 1;
            while (count < 5)
            {
                if (t >= 1)
                {
                    t = 0;
                    dir *= -1;
                    count++;
                }
                pos.x = Mathf.Lerp(posBackup.x, posBackup.x + (0.1f * dir), t);
                t += Time.deltaTime * 5;
                target.transform.position = pos;
                yield return new WaitForEndOfFrame();
            }
            target.transform.position = posBackup;
        }


        protected void UNetVersion() { }
        /// <summary>
        /// Serialization passes straight to the base class; this class adds no synced data of its
        /// own.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }

    }
}
