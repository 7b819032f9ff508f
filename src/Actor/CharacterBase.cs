/*
 * Holds a character's life, buffs and status ailments, and applies each kind of incoming hit to
 * them. Hits arrive through the attacker-based and attribute-based Damage overloads or through
 * ConstantDamage. Each of these adjusts the amount, floors life at zero, shows a floating damage
 * counter and raises onDamage. In multiplayer only the server runs them, so the synced life value
 * reaches clients from there. GrantStatusAilment adds or refreshes ailments, AilmentUpdate counts
 * them down once per call, and AilmentHealing removes one early; all three share statusAilments
 * and the per-ailment effect slots that Start creates.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
    /// <summary>
    /// キャラクター基底クラス
    /// </summary>
    public class CharacterBase : NetworkBehaviour, IActorInterface, IAilment, ICharacter
    {
        /// <summary>
        /// ダメージイベントを記録するクラス
        /// </summary>
        public class DamageEvent : UnityEvent<CharacterBase, int>
        {

        }

        /// <summary>
        /// Created on the first hit by CreateDamageCounter and reused for every later hit on this
        /// character.
        /// </summary>
        private DamageCounter                       m_damageCounter;            //!< ダメージカウンター
        /// <summary>
        /// One slot per StatusAilment value, indexed by the enum's integer value; Start fills it
        /// with nulls so slots can be assigned directly by type.
        /// </summary>
        private List<GameObject>                    m_ailmentEffects;           //!< 状態変化演出

        [SerializeField]
        private int                                 m_characterID;              //!< 対象のモンスターGUID番号

        /// <summary>
        /// The Damage paths below change this only on the server in multiplayer, and the SyncVar
        /// carries the result to clients; Healing has no such server check.
        /// </summary>
        [SyncVar]
        [SerializeField]
        private int                                 m_life = 1000;              //!< ライフ値

        /// <summary>
        /// Fraction taken off incoming damage, set from an ailment's value divided by 100, so a
        /// value of 30 gives 0.3 and turns 100 damage into 70.
        /// </summary>
        [SerializeField]
        private float                               m_defenseBuf;               //!< Defenseバフ係数
        /// <summary>
        /// Read through the attacker when this character hits another one, adding this fraction of
        /// the damage on top.
        /// </summary>
        [SerializeField]
        private float                               m_attackBuf;                //!< Attackバフ係数
        /// <summary>
        /// Set and reset alongside the other buffs but not read anywhere in this class.
        /// </summary>
        [SerializeField]
        private float                               m_speedBuf;                 //!< Speedバフ係数

        /// <summary>
        /// When false, GrantStatusAilment ignores every ailment, including the attacker's ailment
        /// applied by Damage.
        /// </summary>
        [SerializeField]
        private bool                                m_ailmentEnable = true;     //!< 状態異常を有効にするか

        [SerializeField]
        private bool                                m_staticObject;             //!< 移動しないかどうか

        [SerializeField]
        [Space]
        private GameObject                          m_bufferIconPrefab;         //!< バフアイコン用Prefab

        /// <summary>
        /// When false, hits still lower life and raise onDamage but spawn no counter.
        /// </summary>
        [SerializeField]
        private bool                                m_showDamageCounter = true; //!< ダメージ数値の表示有無

        [SerializeField]
        private string                              m_guid = string.Empty;

        [SerializeField]
        private string                              m_actorTag = "Tag";
        private int                                 m_attack;                   //!< 攻撃力

        [SerializeField]
        private StatusAilmentData                   m_attackAilment = new StatusAilmentData();
        [SerializeField]
        private List<StatusAilmentData>             m_statusAilments = new List<StatusAilmentData>();
        [SerializeField]
        private AbilityData                         m_ability1 = new AbilityData();
        [SerializeField]
        private AbilityData                         m_ability2 = new AbilityData();
        [SerializeField]
        private AbilityData                         m_gageAbility1 = new AbilityData();
        [SerializeField]
        private AbilityData                         m_gageAbility2 = new AbilityData();

        /// <summary>
        /// Indexed by maxLifeIndex; Healing caps life at the entry at that index, so an entry must
        /// exist there before any healing.
        /// </summary>
        public List<int>                            maxLifes = new List<int>();     //!< 各段階のライフ値

        public int                                  maxLifeIndex { get; protected set; } //!< maxLifesの現在使ってる添字

        public bool                                 isStatic { get { return m_staticObject; } }         //!< 移動しないかどうか

        public int                                  attack { get { return m_attack; } set { m_attack = value; } }

        public Rigidbody2D                          body { get; protected set; }

        /// <summary>
        /// Listeners receive this character and the final damage after all multipliers, once per
        /// hit from every Damage overload and ConstantDamage, even when the damage is zero.
        /// </summary>
        private DamageEvent                         m_onDamage = new DamageEvent();
        public DamageEvent                          onDamage { get { return m_onDamage; } }


        public string                               GUID { get { return m_guid; } set { m_guid = value; } }   //!< 一意であるべきID
        public bool                                 vibration { get; set; }     //!< ダメージを受けた際に振動
        public bool                                 isMoved { get; set; }       //!< ボールの座標を渡されているか
        public bool                                 isActive { get; set; }      //!< 弾の向きがモンスターの子要素になっているか

        public StatusAilmentData                    attackAilment { get { return m_attackAilment; } set { m_attackAilment = value; } }         //!< 攻撃状態異常のデータ
        public string                               actorTag { get { return m_actorTag; } set { m_actorTag = value; } }                         //!< タグ

        public Attribute                            attribute { get; set; }             //!< 属性
        public CharacterType                        characterType { get; set; }         //!< 自身のキャラクターの種類
        public List<StatusAilmentData>              statusAilments {get { return m_statusAilments; } set { m_statusAilments = value; } }     //!< 現在の状態異常のデータ
        public AbilityData                          ability1 { get { return m_ability1; } set { m_ability1 = value; } }                         //!< 1つ目の能力
        public AbilityData                          ability2 { get { return m_ability2; } set { m_ability2 = value; } }                         //!< 2つ目の能力
        public AbilityData                          gageAbility1 { get { return m_gageAbility1; } set { m_gageAbility1 = value; } }             //!< ゲージ魔法で発生する1つ目の能力
        public AbilityData                          gageAbility2 { get { return m_gageAbility2; } set { m_gageAbility2 = value; } }             //!< ゲージ魔法で発生する2つ目の能力

        public int                                  life { get { return m_life; } set { m_life = value; } }  //!< ライフ値
        public int                                  characterID { get { return m_characterID; } set { m_characterID = value; } }    //!< 対象のモンスターGUID番号
        public float                                defenseBuf { get { return m_defenseBuf; } protected set { m_defenseBuf = value; } }
        public float                                attackBuf { get { return m_attackBuf; } protected set { m_attackBuf = value; } }
        public float                                speedBuf { get { return m_speedBuf; } protected set { m_speedBuf = value; } }

        public bool                                 gageSuccessFlag { get; set; }       //!< ゲージ魔法で発生した攻撃かどうか
        public GameObject                           shadowObject { get; set; }          //!< 移動限界可視化用のオブジェクト

        public CharacterType                        lastDamageEnemyType { get; set; }   //!< 最後にダメージを受けた相手の種類 


        /// <summary>
        /// コンポーネントを初期化
        /// </summary>
        protected virtual void Awake()
        {
            // Cached once; stays null if the object has no Rigidbody2D.
            body = GetComponent<Rigidbody2D>();
            // Buffs start at zero, overriding any serialized values, so damage passes unchanged
            // until an ailment sets them.
            attackBuf = 0;
            defenseBuf = 0;
        }

        /// <summary>
        /// スタート処理
        /// </summary>
        protected virtual void Start()
        {
            // バフアイコン用Prefabが設定されている場合のみ、バフアイコンを配置する
            if (m_bufferIconPrefab != null)
            {
                var buff = Instantiate(m_bufferIconPrefab, transform, false);
                // Cancels this object's x scale for the child icon: with a localScale.x of 2 the
                // icon gets 0.5, so it shows at its own size; the x scale alone is used for both
                // axes.
                float scale = 1.0f / transform.localScale.x;
                buff.transform.localScale = new Vector3(scale, scale, 1.0f);
                // The icon component is given this character as the source of its buff values.
                buff.GetComponent<BufferIcons>().target = this;
            }

            // This must run before any ailment is granted, updated or healed, since those index
            // this list by ailment type.
            m_ailmentEffects = new List<GameObject>(new GameObject[(int)StatusAilment.MAX_AILMENTS]);
        }

        /// <summary>
        /// ダメージを受ける
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        /// <param name="attacker">攻撃者</param>
        public virtual void Damage(int damage, IActorInterface attacker, ref bool killer)
        {
            // Forwards with this character as the receiver, so the damage multiplier is judged
            // against itself.
            Damage(damage, this, attacker, ref killer);
        }
        
        /// <summary>
        /// HP回復
        /// </summary>
        /// <param name="heal">回復量</param>
        public virtual void Healing(int heal)
        {
            // Adds the heal and then caps it at the current stage's maximum: with life 900, a heal
            // of 200 and a maximum of 1000, life ends at 1000.
            life += heal;
            if (life > maxLifes[maxLifeIndex])
            {
                life = maxLifes[maxLifeIndex];
            }
        }

        /// <summary>
        /// 状態異常を付与する
        /// </summary>
        public void GrantStatusAilment(StatusAilmentData ailment)
        {
            // Nothing happens when ailments are disabled for this character or no ailment is
            // given.
            if (!m_ailmentEnable || ailment == null)
            {
                return;
            }
            // A type whose value is 0 is skipped entirely.
            if (ailment.statusAilmentType != 0)
            {
                // Random.Range on ints returns 0 to 99, so probability acts as a percentage: 30
                // succeeds on 30 of 100 rolls, and 100 or more always succeeds.
                var r = Random.Range(0, 100);
                if (r < ailment.probability)
                {
                    // Only one entry per ailment type is ever kept in the list.
                    var data = statusAilments.Find(item => item.statusAilmentType == ailment.statusAilmentType);
                    if (data == null)       //今まで同じ状態異常がなければ
                    {
                        // Stores a clone rather than the given object, then looks up an effect
                        // prefab under Prefab/Ailment named after the enum value, since
                        // concatenating an enum gives its name.
                        statusAilments.Add(ailment.Clone());      //状態異常を登録
                        var ailmentEffect = Resources.Load<GameObject>("Prefab/Ailment/" + ailment.statusAilmentType);
                        // A type with no prefab is still registered, just without a visible
                        // effect.
                        if (ailmentEffect)  //エフェクトもあれば
                        {
                            var effect = Instantiate(ailmentEffect, transform, false);           //エフェクトを発生
                            // Kept in the type's slot so AilmentUpdate and AilmentHealing can
                            // destroy it later.
                            m_ailmentEffects[(int)ailment.statusAilmentType] = effect;
                        }
                    }
                    else    //同じ状態異常があった場合はターン数のリセット
                    {
                        // A refresh copies probability, turn and value over the existing entry but
                        // keeps that entry's enable state and its existing effect.
                        data.probability = ailment.probability;
                        data.turn = ailment.turn;
                        data.value = ailment.value;
                    }

                    // Runs for both new and refreshed ailments, so a refresh replays the sound and
                    // rewrites the buff.
                    switch (ailment.statusAilmentType)
                    {
                        case StatusAilment.Poison:
                            SingletonMonoBehaviour<GameAudioManager>.Instance.poisonSE.Play();
                            break;

                        case StatusAilment.Paralysis:
                            SingletonMonoBehaviour<GameAudioManager>.Instance.paralysisSE.Play();
                            break;

                        case StatusAilment.Swoon:
                            SingletonMonoBehaviour<GameAudioManager>.Instance.swoonSE.Play();
                            break;

                        case StatusAilment.Sleep:
                            SingletonMonoBehaviour<GameAudioManager>.Instance.poisonSE.Play();
                            break;

                        case StatusAilment.Attack:
                            // The value is a percentage: 50 gives attackBuf 0.5, adding half again
                            // to damage this character deals.
                            attackBuf = ailment.value / 100.0f;
                            break;

                        case StatusAilment.Defense:
                            // A value of 50 halves incoming damage, and 100 or more brings it to
                            // zero after the clamp in Damage.
                            defenseBuf = ailment.value / 100.0f;
                            break;

                        case StatusAilment.Speed:
                            speedBuf = ailment.value / 100.0f;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 状態異常のターンを更新
        /// </summary>
        public void AilmentUpdate()
        {
            // Expired entries are collected here and removed after the loop, because a List cannot
            // be changed while foreach walks it.
            var removeAilments = new List<StatusAilmentData>();
            foreach (var ailment in statusAilments)
            {
                // An entry whose enable is false is only switched on by this call and is neither
                // counted down nor applied, so its countdown starts on the next call.
                if (!ailment.enable)
                {
                    ailment.enable = true;
                    continue;
                }
                // With turn 2, the first counted call leaves 1 and the second leaves 0, which
                // expires the entry on that second call.
                ailment.turn--;
                if (ailment.turn <= 0)                                      //演出を破棄する処理
                {
                    // The effect is destroyed at expiry; the entry itself goes in the removal pass
                    // below.
                    Destroy(m_ailmentEffects[(int)ailment.statusAilmentType]);
                    removeAilments.Add(ailment);
                }
                // Effects still apply on the expiring call, so a poison with turn 1 deals its
                // damage once before it is removed.
                switch (ailment.statusAilmentType)
                {
                    case StatusAilment.Poison:
                        // Poison damage goes through this object's DamagePoint, which applies
                        // ConstantDamage with its own damage scale to its targets; the value is
                        // truncated to an int.
                        GetComponent<DamagePoint>().ConstantDamage((int)ailment.value);
                        break;

                    case StatusAilment.Sleep:
                        break;

                    case StatusAilment.Paralysis:
                        break;

                    case StatusAilment.Swoon:
                        break;

                    case StatusAilment.Attack:
                        // Each buff returns to zero only when its own ailment expires, not while
                        // it is still counting down.
                        if (ailment.turn <= 0)
                        {
                            attackBuf = 0;
                        }
                        break;

                    case StatusAilment.Defense:
                        if (ailment.turn <= 0)
                        {
                            defenseBuf = 0;
                        }
                        break;

                    case StatusAilment.Speed:
                        if (ailment.turn <= 0)
                        {
                            speedBuf = 0;
                        }
                        break;
                }
            }
            foreach(var removeAilment in removeAilments)
            {
                statusAilments.Remove(removeAilment);
            }
        }

        /// <summary>
        /// 状態異常を回復
        /// </summary>
        /// <param name="ailment">回復する状態異常</param>
        /// <param name="flag">有効フラグを無視するかどうか</param>
        /// <returns>回復したかどうか</returns>
        public bool AilmentHealing(StatusAilment ailment, bool flag = false)
        {
            // A null or empty list reports that nothing was healed.
            if (statusAilments == null || statusAilments.Count == 0)
            {
                return false;
            }
            var data = statusAilments.Find(item => item.statusAilmentType == ailment);
            if (data != null)                                       
            {
                // Without flag, an entry whose enable is still false stays in place and false is
                // returned; passing true clears it anyway.
                if (flag || data.enable)
                {
                    Destroy(m_ailmentEffects[(int)ailment]);    //演出を破棄
                    // Only the entry and its effect are removed; buff fields set by
                    // GrantStatusAilment are left as they are.
                    statusAilments.Remove(data);   //状態異常解除

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ダメージエフェクト作成
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        protected void CreateDamageCounter(int damage)
        {
            if (m_damageCounter == null)
            {
                // Built once, placed under GameUI's UI object with its local transform kept, and
                // told to follow this character.
                var prefab = Resources.Load<GameObject>("Prefab/Game/DamageCounter");
                var damageCounter = Instantiate(prefab);
                damageCounter.transform.SetParent(GameUI.Instance.ui.transform, false);
                m_damageCounter = damageCounter.GetComponent<DamageCounter>();
                m_damageCounter.target = transform;
            }
            // Every hit after the first adds to the same counter.
            m_damageCounter.AddDamage(damage);
        }

        /// <summary>
        /// ダメージを受ける
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        /// <param name="receiver">被攻撃者</param>
        /// <param name="attacker">攻撃者</param>
        public virtual void Damage(int damage, IActorInterface receiver, IActorInterface attacker, ref bool killer)
        {
            //ネットワーク通信中、サーバのみ処理
            if (GameMaster.Instance.isMultiPlay && !isServer)
            {
                // On a multiplayer client the call does nothing, and killer keeps the value it was
                // passed.
                return;
            }

            // The attacker's buff raises the amount and then this character's defense lowers it,
            // each step rounded up: 100 damage with attackBuf 0.2 and defenseBuf 0.5 gives 120,
            // then ceil(120 - 60) = 60.
            damage = Mathf.CeilToInt(damage + attacker.attackBuf * damage);
            damage = Mathf.CeilToInt(damage - defenseBuf * damage);
            // A defenseBuf above 1 would make the amount negative, so it is clamped to zero.
            if (damage < 0)
            {
                damage = 0;
            }

            // A hit clears this character's sleep only when that entry is enabled, and only then
            // is damage raised by 1.5 and truncated, so 60 becomes 90.
            if (AilmentHealing(StatusAilment.Sleep))
            {
                damage = (int)(damage * 1.5f);
            }

            //ボールだった場合
            if (this as Ball)
            {
                // A Ball also loses an enabled Swoon when hit.
                AilmentHealing(StatusAilment.Swoon);
            }

            //状態異常付与
            GrantStatusAilment(attacker.attackAilment);

            // After the attacker's ailment is granted, GameMath.DamageMagnification supplies the
            // final multiplier for attacker and receiver and may set killer; Abs keeps the result
            // non-negative before the cast truncates it.
            damage = (int)Mathf.Abs(damage * GameMath.DamageMagnification(attacker, receiver, ref killer));
            life -= damage;
            // Life is floored at zero and never goes negative.
            if (life < 0) life = 0;
            if (m_showDamageCounter)
            {
                CreateDamageCounter(damage);
            }
            m_onDamage.Invoke(this, damage);
        }

        /// <summary>
        /// ダメージを受ける
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        public virtual void Damage(int damage, Attribute attacker)
        {
            // Uses this character's own attribute as the receiving attribute.
            Damage(damage, attribute, attacker);
        }

        /// <summary>
        /// ダメージを受ける
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        public virtual void Damage(int damage, Attribute receiver, Attribute attacker)
        {
            //ネットワーク通信中、サーバのみ処理
            if (GameMaster.Instance.isMultiPlay && !isServer)
            {
                return;
            }

            // This path has no attacker buff, only this character's defense: 100 damage with
            // defenseBuf 0.3 gives 70.
            damage = Mathf.CeilToInt(damage - defenseBuf * damage);
            if (damage < 0)
            {
                damage = 0;
            }

            if (AilmentHealing(StatusAilment.Sleep))
            {
                damage = (int)(damage * 1.5f);
            }

            // Scaled by the attribute pairing alone; no ailment is granted and there is no killer
            // flag on this path.
            damage = (int)Mathf.Abs(damage * GameMath.AttributeDamageScale(attacker, receiver));
            life -= damage;
            if (life < 0) life = 0;
            if (m_showDamageCounter)
            {
                CreateDamageCounter(damage);
            }
            m_onDamage.Invoke(this, damage);
        }

        /// <summary>
        /// ダメージを受ける
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        public virtual void ConstantDamage(int damage)
        {
            //ネットワーク通信中、サーバのみ処理
            if (GameMaster.Instance.isMultiPlay && !isServer)
            {
                return;
            }

            // Constant damage skips buffs, sleep and attribute scaling; Abs means a negative
            // amount still hurts, so -20 lowers life by 20.
            damage = Mathf.Abs(damage);
            life -= damage;
            if (life < 0) life = 0;
            if (m_showDamageCounter)
            {
                CreateDamageCounter(damage);
            }
            m_onDamage.Invoke(this, damage);
        }

        /// <summary>
        /// 逃げる関数の処理
        /// </summary>
        public virtual void Escape()
        {
        }

        /// <summary>
        /// ターンを更新
        /// </summary>
        public virtual IEnumerator TurnUpdate()
        {
            // Ends at once here; subclasses override this and the other coroutine hooks below with
            // their own turn logic.
            yield break;
        }


        /// <summary>
        /// 攻撃カウンター更新
        /// </summary>
        public virtual IEnumerator AttackCountDown()
        {
            yield break;
        }

        /// <summary>
        /// 回復カウンター更新
        /// </summary>
        public virtual IEnumerator MedicalCountDown()
        {
            yield break;
        }

        /// <summary>
        /// 攻撃カウンターのリセット
        /// </summary>
        public virtual IEnumerator ResetAttackCounter()
        {
            yield break;
        }

        /// <summary>
        /// 攻撃カウンターを加算
        /// </summary>
        public virtual IEnumerator AddAttackCounter(int value)
        {
            // The value is ignored in this base version.
            yield break;
        }
    }
}
