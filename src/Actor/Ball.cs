/*
 * Runs one player-controlled ball through a turn: the player drags away from it and releases, and
 * the ball is launched the opposite way. It then slides with damping, bounces off the screen
 * bounds, and damages enemies either by bouncing off them or by passing through them. Setup must
 * run first, since it fills stats, abilities, weapons, bomb and sprite from the master database
 * and the resources folder. A caller then runs the TurnUpdate coroutine, which opens input; Update
 * passes touch or mouse events to TouchBegan, TouchMove and TouchEnded, and a successful release
 * sets the velocity through AddForce. Update also clamps the ball to its bounds and damps it every
 * frame, while the trigger callbacks call HitReflection or HitPenetration on enemy contact and
 * incoming damage is mirrored onto playerDamageTarget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MelmeRa.Action;
using MelmeRa.BridavoUI;
using MelmeRa.Effect;
using MelmeRa.Weapon;
using MelmeRa.Weapon.Bomb;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
    /// <summary>
    /// Each instance adds itself to the static ball list in Awake, and the static list and player
    /// life are shared by all balls.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class Ball : CharacterBase
    {
        /// <summary>
        /// バトルタイプによる減速値
        /// </summary>
        public const float DECELERATION_BATTLETYPE_BALANCE = 0.9f;
        /// <summary>
        /// Setup picks one of these four factors by battle type and stores it in deceleration.
        /// Update multiplies the velocity by it every frame while the ball is not active, so a
        /// Power ball at 0.8 per frame settles faster than a Speed ball at 0.95. Battle types
        /// without a case keep 1.0, which means no such damping.
        /// </summary>
        public const float DECELERATION_BATTLETYPE_POWER = 0.8f;
        public const float DECELERATION_BATTLETYPE_SHELLING = 0.9f;
        public const float DECELERATION_BATTLETYPE_SPEED = 0.95f;
        /// <summary>
        /// 壁跳ね返り時の減速値
        /// </summary>
        public const float WALL_DECELERATION = 0.9f;
        /// <summary>
        /// 物理貫通時の減速値
        /// </summary>
        public const float PENETRATION_DECELERATION = 0.8f;
        /// <summary>
        /// 物理反射時の減速値
        /// </summary>
        public const float REFLECTION_DECELERATION = 0.9f;
        /// <summary>
        /// 止まる直前の減速値
        /// </summary>
        public const float LIMIT_DECELERATION = 0.1f;
        /// <summary>
        /// キャラが判定を許可する時間
        /// </summary>
        public const float CLEARANCE_TIME = 0.02f;
        /// <summary>
        /// 徐々に減速する限界値
        /// </summary>
        public const float DECELERATION = 0.1f;

        /// <summary>
        /// プレイヤー本体
        /// </summary>
        private static CharacterBase s_playerLife;
        /// <summary>
        /// キャラリスト
        /// </summary>
        private static List<Ball> s_ballList = new List<Ball>();
        /// <summary>
        /// アニメーション
        /// </summary>
        private Animator m_animator;
        /// <summary>
        /// 行動案内
        /// </summary>
        private AbilityGage m_abilityGage;
        /// <summary>
        /// マウスでドラッグされているかどうか
        /// </summary>
        private bool m_mouseDraging = false;
        /// <summary>
        /// Screen position where the captured touch or mouse press began; TouchMove measures the
        /// drag from here on every move.
        /// </summary>
        private Vector2 m_touchBegan;
        /// <summary>
        /// 指の角度
        /// </summary>
        private float m_angle;
        /// <summary>
        /// Aim arrow shown while the drag is longer than the cancel distance; CreateArrow makes it,
        /// and it is destroyed on release or when the drag shrinks back inside the cancel zone.
        /// </summary>
        private GameObject m_arrowObj;
        /// <summary>
        /// キャンセル
        /// </summary>
        private bool m_cancel;
        /// <summary>
        /// キャラが判定を許可するまでの時間
        /// </summary>
        private float m_hitTimeCount;
        /// <summary>
        /// True from the start of a turn until a launch succeeds; Update reads input only while it
        /// is set.
        /// </summary>
        private bool m_moveFlag;
        /// <summary>
        /// Result of the last TouchEnded, true once a real launch happened; TurnUpdate waits for it
        /// together with isMoved before checking the stop conditions.
        /// </summary>
        private bool m_endFlag;
        /// <summary>
        /// Finger ID of the captured touch, 0 for the mouse, or -1 while nothing is captured; only
        /// this ID drives TouchMove and TouchEnded.
        /// </summary>
        private int m_touchID = -1;
        /// <summary>
        /// 移動減速値
        /// </summary>
        private float m_deceleration = 1.0f;
        /// <summary>
        /// 移動減速値
        /// </summary>
        public float deceleration { get; set; }
        /// <summary>
        /// 反射、貫通力
        /// </summary>
        private float m_force = 1.0f;
        /// <summary>
        /// 最後に当たったオブジェクト
        /// </summary>
        private GameObject[] m_lastHitObjects = new GameObject[2];
        /// <summary>
        /// 目標垢許可フラッグ
        /// 弾が当たって反射した時に使用する
        /// </summary>
        private bool m_clearance;
        /// <summary>
        /// 移動開始時間
        /// </summary>
        private float m_timeCount;
        /// <summary>
        /// 物理タイプ
        /// </summary>
        private THStrike.PhysicsType m_physicsType;
        /// <summary>
        /// 物理タイプのバックアップ
        /// </summary>
        private THStrike.PhysicsType m_physicsTypeBackup;
        /// <summary>
        /// 装備オブジェクトのスクリプト
        /// </summary>
        private PlayerShotTrigger m_weapon;
        /// <summary>
        /// 装備オブジェクトのスクリプト
        /// </summary>
        private PlayerShotTrigger m_subWeapon;
        /// <summary>
        /// ボム
        /// </summary>
        private BombBase m_bomb;
        /// <summary>
        /// ボム使用可能フラグ
        /// </summary>
        private bool m_bombFlag;
        /// <summary>
        /// ボム使用可能フラグ
        /// </summary>
        public bool bombFlag { get { return m_bombFlag; } set { m_bombFlag = value; } }
        /// <summary>
        /// ボムオブジェクトを取得
        /// </summary>
        public BombBase bomb { get { return m_bomb; } }
        /// <summary>
        /// 物理タイプを取得
        /// </summary>
        public THStrike.PhysicsType physicsType { get { return m_physicsType; } }
        /// <summary>
        /// 通常武器アクセサ
        /// </summary>
        public PlayerShotTrigger weapon { get { return m_weapon; } }
        /// <summary>
        /// サブ武器アクセサ
        /// </summary>
        public PlayerShotTrigger subWeapon { get { return m_subWeapon; } }
        /// <summary>
        /// 攻撃可能フラグ
        /// </summary>
        public bool attackEnable { get; set; }
        /// <summary>
        /// 力
        /// </summary>
        [SerializeField]
        BallForce m_ballForce;
        /// <summary>
        /// 力アクセサ
        /// </summary>
        public BallForce ballForce { get { return m_ballForce; } }
        /// <summary>
        /// 投げる力
        /// </summary>
        private float m_speed = 0.0f;
        /// <summary>
        /// 素材
        /// </summary>
        [SerializeField]
        BallMaterial m_ballMaterial = BallMaterial.None;
        /// <summary>
        /// ギミック上にいるかどうか
        /// </summary>
        public bool inGimmick { get; set; }
        /// <summary>
        /// ゲージ速度
        /// </summary>
        float m_gageSpeed = 1.0f;
        /// <summary>
        /// ガイドしるしを表示するか
        /// </summary>
        [SerializeField]
        private bool m_guide = false;
        /// <summary>
        /// 魔法陣オブジェクトへの参照
        /// </summary>
        [Space, SerializeField]
        private GameObject m_magicCircleObj;
        /// <summary>
        /// ゲージオブジェクトへの参照
        /// </summary>
        [SerializeField]
        GameObject m_gagePrefab;
        /// <summary>
        /// 壁エフェクトへの参照
        /// </summary>
        [SerializeField]
        GameObject m_wallHitEffectPrefab;
        /// <summary>
        /// ボム予告エフェクトへの参照
        /// </summary>
        [SerializeField, Space]
        GameObject[] m_bombReadyEffectPrefabs;
        /// <summary>
        /// ガイドオブジェクトへの参照
        /// </summary>
        [SerializeField, Space]
        GameObject[] m_guideObjects;
        /// <summary>
        /// 画面端への参照
        /// </summary>
        [SerializeField, Space]
        float m_left, m_top, m_right, m_bottom;
        /// <summary>
        /// キャラのスプライトオブジェクト
        /// </summary>
        private GameObject m_ballSpriteObj;
        /// <summary>
        /// ボムエフェクトへの参照
        /// </summary>
        private GameObject m_bombReadyEffect;
        /// <summary>
        /// レベル
        /// </summary>
        private int m_level;
        /// <summary>
        /// 幸運値
        /// </summary>
        private int m_luck;
        /// <summary>
        /// HP増減値
        /// </summary>
        private int m_addLife;
        /// <summary>
        /// 攻撃力増減値
        /// </summary>
        private int m_addAttack;
        /// <summary>
        /// スピード増減値
        /// </summary>
        private float m_addSpeed;
        /// <summary>
        /// キャラリスト
        /// </summary>
        public static List<Ball> ballList { get { return s_ballList; } }
        /// <summary>
        /// プレイヤー本体
        /// </summary>
        public static CharacterBase playerLife { get { return s_playerLife; } set { s_playerLife = value; } }
        /// <summary>
        /// レベルアクセサ
        /// </summary>
        public int level { get { return m_level; } set { m_level = value; } }
        /// <summary>
        /// 幸運値アクセサ
        /// </summary>
        public int luck { get { return m_luck; } set { m_luck = value; } }
        /// <summary>
        /// HP増減値アクセサ
        /// </summary>
        public int addLife { get { return m_addLife; } set { m_addLife = value; } }
        /// <summary>
        /// 攻撃力増減値アクセサ
        /// </summary>
        public int addAttack { get { return m_addAttack; } set { m_addAttack = value; } }
        /// <summary>
        /// スピード増減値アクセサ
        /// </summary>
        public float addSpeed { get { return m_addSpeed; } set { m_addSpeed = value; } }
        /// <summary>
        /// スピードアクセサ
        /// </summary>
        public float speed { get { return m_speed; } set { m_speed = value; } }
        /// <summary>
        /// キャラのスプライトアクセサ
        /// </summary>
        public GameObject ballSpriteObject { get { return m_ballSpriteObj; } }
        /// <summary>
        /// 移動開始時間アクセサ
        /// </summary>
        public float moveTimeCount { get { return m_timeCount; } set { m_timeCount = value; } }
        /// <summary>
        /// ターゲットキャラの目標アクセサ
        /// </summary>
        public bool clearance { get { return m_clearance; } set { m_clearance = value; } }
        /// <summary>
        /// ガイド研修オブジェクトを表示するかどうかのアクセサ
        /// </summary>
        public bool guide { get { return m_guide; } set { m_guide = value; } }
        /// <summary>
        /// プレイヤーのダメージターゲット
        /// </summary>
        public CharacterBase playerDamageTarget
        {
            // Every damage override returns without any effect while this is null; otherwise
            // damage is applied to the ball and forwarded here, and drain abilities heal this
            // target.
            get;
            set;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Attacks start allowed; HitReflection and HitPenetration return early while
            // attackEnable is false.
            attackEnable = true;

            inGimmick = false;

            // 必要コンポーネントを格納する
            m_animator = GetComponent<Animator>();
            // キャラリストに加える
            s_ballList.Add(this);
            // 初期状態では移動していない状態にする
            isMoved = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
            // Animation checks for the sprite only on its first step, which runs inside
            // StartCoroutine, so Setup must have created the sprite before Start or this ball
            // never bobs or vibrates.
            base.Start();
            // アニメーション
            StartCoroutine(Animation());
        }

        /// <summary>
        /// 壁との反射
        /// 0.9は反射リダイレクト(ここで指定)
        /// </summary>
        void WallReflect(Vector2 inNormal)
        {
            // The wall hit effect spawns at the ball with a random spin about Z, and only when a
            // prefab is assigned.
            if (m_wallHitEffectPrefab != null)
            {
                Instantiate(m_wallHitEffectPrefab, transform.position, Quaternion.Euler(new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(0.0f, 360.0f))));
            }
            // Speed is cut to 90% and the direction mirrored about the wall normal: a velocity of
            // (-3, 4) hitting the left wall with normal (1, 0) becomes (0.6, 0.8) * 4.5 = (2.7,
            // 3.6).
            float speed = body.velocity.magnitude * WALL_DECELERATION;
            body.velocity = Vector2.Reflect(body.velocity.normalized, inNormal) * speed;

            GameAudioManager.Instance.wallHitSE.Play();

            // Clearing the hit history lets OnTriggerStay2D treat the next enemy as a fresh hit,
            // even the one touched just before the wall.
            m_lastHitObjects[0] = null;
            m_lastHitObjects[1] = null;
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            // Time since the last launch or clearance reset; OnTriggerStay2D compares it with
            // CLEARANCE_TIME to decide clearance.
            m_hitTimeCount += UnityEngine.Time.deltaTime;
            

            // 移動中の場合
            if (isMoved)
            {
                    // 左の突き抜け処理
                    if (transform.position.x < m_left)
                    {
                        // The ball is put back on the bound before reflecting, so the next frame
                        // does not see it outside and reflect again. The x and y checks are
                        // separate, so a ball past a corner reflects off both walls in one frame.
                        Vector2 vec = transform.position;
                        vec.x = m_left;
                        transform.position = vec;

                        WallReflect(new Vector2(1.0f, 0.0f));
                    }
                    // 右の突き抜け処理
                    else if (transform.position.x > m_right)
                    {
                        Vector2 vec = transform.position;
                        vec.x = m_right;
                        transform.position = vec;

                        WallReflect(new Vector2(-1.0f, 0.0f));
                    }

                    // 下の突き抜け処理
                    if (transform.position.y < m_bottom)
                    {
                        Vector2 vec = transform.position;
                        vec.y = m_bottom;
                        transform.position = vec;

                        WallReflect(new Vector2(0.0f, 1.0f));
                    }
                    // 上の突き抜け処理
                    else if (transform.position.y > m_top)
                    {
                        Vector2 vec = transform.position;
                        vec.y = m_top;
                        transform.position = vec;

                        WallReflect(new Vector2(0.0f, -1.0f));
                    }
            }

            // 有効だったら
            if (isActive)
            {
                // 速度に比例して徐々に減速する
                if (m_timeCount > speed / 100)
                {
                    // Once the ball has moved for longer than speed / 100 seconds, the damping
                    // factor falls by 0.1 per second. Speed 200 gives 2 seconds at full factor,
                    // then 10 more seconds for the factor to fall from 1.0 to 0. Because the
                    // velocity is multiplied by the factor every frame, the motion fades much
                    // faster than the factor does.
                    m_deceleration -= UnityEngine.Time.deltaTime * DECELERATION;
                }

                if (m_deceleration < 0.0f)
                {
                    // Clamping at 0 makes the next multiplication set the velocity to exactly
                    // zero, which is the stop condition TurnUpdate waits for.
                    m_deceleration = 0.0f;
                }
                // The timer advances after the check. AddForce and SpeedUp reset it, and limit
                // hits set it to 1000 so that decay starts at once.
                m_timeCount += UnityEngine.Time.deltaTime;
                body.velocity *= m_deceleration;
            }
            // 有効でなければ
            else
            {
                // While the turn is not active, only the battle-type factor applies, for example
                // 0.9 per frame for Balance.
                body.velocity *= deceleration;
            }

            // Input is read only between TurnUpdate opening the turn and a successful launch.
            if (m_moveFlag)
            {
                // 指の取り盗り処理
                if (UnityEngine.Input.touchCount > 0)
                {
                    for (int i = 0; i < UnityEngine.Input.touchCount; ++i)
                    {
                        Touch touch = UnityEngine.Input.GetTouch(i);
                        // Touches over event-system UI are ignored in every phase, and a new touch
                        // is also rejected if any UI raycast hits its position, so presses on
                        // buttons never start a drag.
                        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                        {
                            // Only Began, Moved and Ended are handled; stationary fingers produce
                            // no calls.
                            switch (touch.phase)
                            {
                                case TouchPhase.Began:
                                    if (!IsPointerOver(touch.position))
                                    {
                                        TouchBegan(touch.fingerId, touch.position);
                                    }
                                    break;
                                case TouchPhase.Moved:
                                    TouchMove(touch.fingerId, touch.position);
                                    break;
                                case TouchPhase.Ended:
                                    // TouchEnded returns true only for the captured finger, and
                                    // only after a launch.
                                    m_endFlag = TouchEnded(touch.fingerId, touch.position);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // With no touches the mouse stands in as finger 0. TouchMove runs every frame
                    // while the button is held, not only when the pointer moves.
                    if (UnityEngine.Input.GetMouseButtonDown(0) && !IsPointerOver(UnityEngine.Input.mousePosition))
                    {
                        m_mouseDraging = true;
                        TouchBegan(0, UnityEngine.Input.mousePosition);
                    }

                    if (m_mouseDraging)
                    {
                        TouchMove(0, UnityEngine.Input.mousePosition);
                    }

                    if (UnityEngine.Input.GetMouseButtonUp(0))
                    {
                        m_mouseDraging = false;
                        // A release with no captured press returns false from TouchEnded, because
                        // ID 0 does not match the uncaptured -1.
                        m_endFlag = TouchEnded(0, UnityEngine.Input.mousePosition);
                    }
                }

                // 移動し終わったら処理をしない
                if (m_endFlag)
                {
                    // Closes input once a launch has happened; TurnUpdate opens it again on the
                    // next turn.
                    m_moveFlag = false;
                }

                // 行動ゲージの更新
                if (m_abilityGage != null)
                {
                    // The ability gauge advances every frame while input is open, whether or not a
                    // drag is in progress.
                    m_abilityGage.UpdateGage();
                }
            }

        }


        /// <summary>
        /// Returns true when any event-system raycaster reports a hit at the screen position, that
        /// is, the point lies over some UI element; it keeps a press on a button from starting a
        /// drag.
        /// </summary>
        bool IsPointerOver(Vector3 pos)
        {
            var results = new List<UnityEngine.EventSystems.RaycastResult>();
            var eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

            eventData.position = pos;
            // こいつでUIへのRayをレイキャストしてくれるっぽい
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, results);

            if (results.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="charaID">キャラID</param>
        /// <param name="level">キャラレベル</param>
        /// <param name="addLife">HP増減値</param>
        /// <param name="addAttack">攻撃力増減値</param>
        /// <param name="addSpeed">スピード増減値</param>
        /// <param name="luck">幸運値</param>
        public void Setup(int charaID, int level, int addLife, int addAttack, float addSpeed, int luck)
        {
            // ID設定
            characterID = charaID;

            MasterDB db = SingletonMonoBehaviour<MasterDB>.Instance;
            CharacterTable character = db.GetCharacter(charaID);

            // キャラステータス算出
            int outLife = 0;
            int outAttack = 0;
            float outSpeed = 0.0f;
            // Final stats are the master values for this level plus the bonuses: a master attack
            // of 120 with addAttack 30 gives attack 150, and the same sum applies to speed and
            // life.
            db.CalcCharacterStatus(charaID, level, ref outLife, ref outAttack, ref outSpeed);
            // ステータス増減
            attack = outAttack + addAttack;
            speed = outSpeed + addSpeed;
            life = outLife + addLife;


            // キャラの種類を設定
            characterType = (THStrike.CharacterType)System.Enum.Parse(typeof(THStrike.CharacterType), db.GetCharacterType(character.Type).Tag);

            // 時間のかからない処理
            THStrike.PhysicsType physicsType;
            // The physics type comes from the master row. The backup lets TurnUpdate restore it at
            // the end of each turn, after anything has changed it through ChangePhysicsType.
            physicsType = (THStrike.PhysicsType)character.PhysicsType;
            // 物理反射タイプ設定
            ChangePhysicsType(physicsType);
            // バックアップを取る
            m_physicsTypeBackup = physicsType;

            // キャライメージロード
            var prefab = Resources.Load<GameObject>("Prefab/Sprite/Ball/" + charaID);
            // The sprite prefab is found by character ID. If none exists, the ball has no sprite
            // and no shadow, and Animation exits at once.
            if (prefab != null)
            {
                m_ballSpriteObj = GameObject.Instantiate(prefab, transform, false);
                // 影をつける
                var shadow = m_ballSpriteObj.AddComponent<Shadow>();
                shadow.target = transform;
                shadow.distance = 0.4f;
            }
            // 通常武器を追加
            m_weapon = CreateWeapon(level, character.WeaponID, (Attribute)character.Attribute2);
            // The main and sub weapons use the second and third attributes. Either is null when no
            // asset exists at its prefab path, and only the non-null ones get their player set
            // below.
            m_subWeapon = CreateWeapon(level, character.SubWeaponID, (Attribute)character.Attribute3);

            // 属性設定
            attribute = (Attribute)character.Attribute1;

            // アビリティ，テーブル取得
            var ab1Table = db.GetAbility(character.Ability1);
            var ab2Table = db.GetAbility(character.Ability2);
            var gageAb1Table = db.GetAbility(character.GageAbility1);
            var gageAb2Table = db.GetAbility(character.GageAbility2);

            // Each call makes fresh AbilityData objects; GetAbility throws if a table tag names no
            // Ability member.
            ability1 = new AbilityData();
            ability2 = new AbilityData();
            gageAbility1 = new AbilityData();
            gageAbility2 = new AbilityData();

            // アビリティ，種類設定
            ability1.ability = this.GetAbility(ab1Table.Tag);
            ability2.ability = this.GetAbility(ab2Table.Tag);
            gageAbility1.ability = this.GetAbility(gageAb1Table.Tag);
            gageAbility2.ability = this.GetAbility(gageAb2Table.Tag);
            // アビリティ，値設定 
            ability1.value1 = ab1Table.Value1;
            ability2.value1 = ab2Table.Value1;
            ability1.value2 = ab1Table.Value2;
            ability2.value2 = ab2Table.Value2;
            ability1.value3 = ab1Table.Value3;
            ability2.value3 = ab2Table.Value3;
            // ゲージアビリティ，値設定
            gageAbility1.value1 = gageAb1Table.Value1;
            gageAbility2.value1 = gageAb2Table.Value1;
            gageAbility1.value2 = gageAb1Table.Value2;
            gageAbility2.value2 = gageAb2Table.Value2;
            gageAbility1.value3 = gageAb1Table.Value3;
            gageAbility2.value3 = gageAb2Table.Value3;

            // ゲージアビリティ速度設定
            m_gageSpeed = character.GageSpeed;

            // バトルタイプによって減速値を変更する
            deceleration = 1.0f;
            // Battle types without a case leave deceleration at 1.0, so they have no extra damping
            // while inactive.
            switch ((THStrike.BattleType)character.BattleType)
            {
                case THStrike.BattleType.Balance:

                    deceleration = DECELERATION_BATTLETYPE_BALANCE;
                    break;
                case THStrike.BattleType.Power:
                    deceleration = DECELERATION_BATTLETYPE_POWER;
                    break;
                case THStrike.BattleType.Shelling:
                    deceleration = DECELERATION_BATTLETYPE_SHELLING;
                    break;
                case THStrike.BattleType.Speed:
                    deceleration = DECELERATION_BATTLETYPE_SPEED;
                    break;
            }
            if (m_weapon != null)
            {
                m_weapon.player = this;
            }
            if (m_subWeapon != null)
            {
                m_subWeapon.player = this;
            }

            // ボム
            m_bomb = CreateBomb(character.BombID, (Attribute)character.Attribute4, (THStrike.BattleType)character.BattleType);
            // ボム予告
            m_bombReadyEffect = Instantiate(m_bombReadyEffectPrefabs[(int)attribute], transform, false);
            // The bomb-ready effect prefab is chosen by the value of the first attribute, so the
            // array needs an entry for every attribute value, and attribute must already be set
            // above. The effect starts hidden, and TurnUpdate shows it while bombFlag is set.
            m_bombReadyEffect.SetActive(false);
            // The material decides whether incoming damage is cut to 1 point in the Damage
            // overrides.
            m_ballMaterial = (BallMaterial)character.Material;
        }

        /// <summary>
        /// アビリティの変換
        /// </summary>
        /// <param name="tag">タグ</param>
        /// <returns>Ability型</returns>
        Ability GetAbility(string tag)
        {
            // Parses the tag as an Ability member name; an unknown tag throws.
            return (Ability)(System.Enum.Parse(typeof(Ability), tag));
        }

        public void Setup()
        {
            // Rebuilds from the current characterID, level and bonus properties, so set those
            // first. Each call creates a new sprite, weapons, bomb and ready effect.
            Setup(characterID, level, addLife, addAttack, addSpeed, luck);
        }

        /// <summary>
        /// アニメーションを実行する
        /// </summary>
        IEnumerator Animation()
        {
            // スプライトがない場合はアニメーションをスキップする
            if (m_ballSpriteObj == null)
            {
                yield break;
            }

            float f = 0.0f;
            // 待機中の揺れ
            f = UnityEngine.Random.Range(0.0f, 10.0f);
            while (true)
            {
                if (vibration)
                {
                    // A pending vibration plays to the end before bobbing resumes. The flag is
                    // cleared afterwards, so each request plays once.
                    yield return StartCoroutine(Vibration(5, CLEARANCE_TIME, CLEARANCE_TIME));
                    vibration = false;
                }

                // Only the local y is overwritten, so any x offset on the sprite is kept.
                Vector2 pos = m_ballSpriteObj.transform.localPosition;
                pos.y = Mathf.Sin(f) * 0.05f;
                m_ballSpriteObj.transform.localPosition = pos;
                f += UnityEngine.Time.deltaTime * 2.0f;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// 振動する
        /// </summary>
        IEnumerator Vibration(int count, float amp, float second)
        {
            // Makes count jolts of amp in random directions, each held for second seconds;
            // Animation passes CLEARANCE_TIME for both. The offsets add up from jolt to jolt, and
            // the saved position is restored at the end, so no drift remains.
            Vector2 positionBackup = m_ballSpriteObj.transform.localPosition;
            for (int i = 0; i < count; ++i)
            {
                float rad = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
                Vector2 pos = m_ballSpriteObj.transform.localPosition;
                pos.x += Mathf.Cos(rad) * amp;
                pos.y += Mathf.Sin(rad) * amp;
                m_ballSpriteObj.transform.localPosition = pos;
                yield return new WaitForSeconds(second);
            }
            m_ballSpriteObj.transform.localPosition = positionBackup;
        }

        /// <summary>
        /// ボムを発射の演出
        /// </summary>
        IEnumerator CreateBombEffect()
        {
            var se = GameAudioManager.Instance.bombShotSE;
            // The sound plays even when no character image exists.
            se.Play();

            GameObject imagePrefab = Resources.Load<GameObject>("Prefab/Image/CharacterImage/" + characterID);
            if (imagePrefab)
            {
                // The character image goes under the game UI root, anchored at the centre, 600 by
                // 600, starting 700 units to the left of centre.
                GameObject obj = Instantiate(imagePrefab, SingletonMonoBehaviour<GameUI>.Instance.ui.transform, false);
                RectTransform rt = obj.transform as RectTransform;
                rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(600.0f, 600.0f);
                rt.localPosition = new Vector3(-700.0f, 0.0f, 0.0f);
                // The move, fade and self-destroy actions are queued on a Sequence and run. The
                // 1.5-second wait below equals the 0.5-second move plus the 1-second fade.
                Sequence sq = obj.AddComponent<Sequence>();

                MoveTo mt = obj.AddComponent<MoveTo>();
                FadeInForImage fii = obj.AddComponent<FadeInForImage>();
                DestroyObject dobj = obj.AddComponent<DestroyObject>();

                mt.time = 0.5f;
                mt.target = obj.transform;
                mt.position = new Vector3(0.0f, 0.0f, 0.0f);
                mt.local = true;

                fii.target = obj.GetComponent<UnityEngine.UI.Image>();
                fii.time = 1.0f;

                dobj.targetObject = obj;

                sq.actions.Add(mt);
                sq.actions.Add(fii);
                sq.actions.Add(dobj);

                sq.Run();
            }
            // The caller waits this long whether or not an image was found.
            yield return new WaitForSeconds(1.5f);
        }

        /// <summary>
        /// 移動ターンの更新
        /// </summary>
        public override IEnumerator TurnUpdate()
        {
            // Opens the turn: input is accepted, the ball counts as active for damping and hits,
            // and the bomb button stays usable until a launch.
            clearance = false;
            // ドラッグできるようにする
            m_moveFlag = true;
            m_endFlag = false;
            // 移動できる状態にする
            isActive = true;
            ballForce.isRun = true;
            m_animator.SetBool("Run", true);

            // ボムボタンインタラクタブルをON
            SingletonMonoBehaviour<GameUI>.Instance.bombButtonInteractable = true;

            // 移動状態が終わるまで続ける
            while (true)
            {
                // 移動終了条件
                //    ・移動フラグがオンの場合
                //    ・マウス、タッチが押されていない場合
                //    ・キャラリストの移動終了フラグが全てオンの場合
                if (isMoved && m_endFlag)
                {
                    // 行動ゲージによる分岐
                    if (m_bombFlag)
                    {
                        // After its cut-in, the bomb fires at the last aim angle. Clearing
                        // bombFlag afterwards sends the following frames into the stop checks
                        // below.
                        if (m_bomb)
                        {
                            yield return StartCoroutine(CreateBombEffect());
                            yield return StartCoroutine(m_bomb.Fire(this, m_angle ));
                            m_bombFlag = false;
                        }
                    }
                    else if (clearance)
                    {
                        // With clearance set, the turn ends once the ball has moved for longer
                        // than speed / 100 seconds, even if it is still sliding. A limit hit that
                        // sets the timer to 1000 meets this at once.
                        if (clearance && m_timeCount > speed / 100)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // 動きがなくなったら抜ける
                        if (body.velocity.x == 0.0f)
                        {
                            if (body.velocity.y == 0.0f)
                            {
                                break;
                            }
                        }
                    }
                }
                // The ready effect follows bombFlag every frame, so setting the flag from outside
                // makes it appear.
                if (m_bombReadyEffect)
                {
                    m_bombReadyEffect.SetActive(bombFlag);
                }
                yield return new WaitForEndOfFrame();
            }
            // Two seconds pass after the ball stops. Then the animation, flags, collider and
            // physics type are reset, and the physics type comes back from the backup taken in
            // Setup.
            yield return new WaitForSeconds(2.0f);
            // アニメーション終了
            m_animator.SetBool("Run", false);
            // 移動できない状態にする
            isActive = false;
            bombFlag = false;
            m_bombReadyEffect.SetActive(false);
            ballForce.isRun = false;

            // コリジョンを戻す
            CircleCollider2D collider = this.gameObject.GetComponent<CircleCollider2D>();
            // The collider becomes solid again after flying as a trigger, a state set by
            // TouchEnded.
            collider.isTrigger = false;

            // ゲージアビリティフラグを戻す
            gageSuccessFlag = false;

            // 物理タイプを戻す
            ChangePhysicsType(m_physicsTypeBackup);

            // ターゲットが視認できないようにする
            clearance = false;
            // 移動中フラグをオフにする
            isMoved = false;
        }

        /// <summary>
        /// 指が触れた時の処理
        /// </summary>
        void TouchBegan(int id, Vector2 pos)
        {
            // Only the first press is captured; other fingers are ignored until the captured one
            // ends.
            if (m_touchID < 0)
            {
                m_touchID = id;
                m_touchBegan = pos;
                // A new touch counts as cancelled until a move leaves the cancel zone, so a tap
                // with no move launches nothing.
                m_cancel = true;


                // ゲージアビリティを持っている場合矢印を付ける
                if (gageAbility1.ability != Ability.None || gageAbility2.ability != Ability.None)
                {
                    // 行動ゲージの生成
                    m_abilityGage = GameObject.Instantiate(m_gagePrefab).GetComponent<AbilityGage>();
                    // ゲージスピードを設定する
                    m_abilityGage.gageSpeed = m_gageSpeed;
                    // The gauge exists only when a gauge ability is present. Its wait is half the
                    // gauge speed, so a speed of 2.0 gives 1.0.
                    m_abilityGage.gageWait = m_gageSpeed / 2.0f;
                }
            }
        }

        /// <summary>
        /// 指が動いた時の処理
        /// </summary>
        void TouchMove(int id, Vector2 pos)
        {
            // 逆方向処理
            if (id == m_touchID)
            {
                // Points are converted to world space, and the aim runs from the current finger
                // back to the start, so pulling down-left aims up-right. Dragging from world (0,
                // 0) to (-1, 0) gives atan2(0, 1) = 0 degrees, a launch to the right. The angle is
                // floored to whole degrees.
                Vector2 begin = Camera.main.ScreenToWorldPoint(m_touchBegan);
                Vector2 end = Camera.main.ScreenToWorldPoint(pos);
                m_angle = Mathf.Floor(Mathf.Atan2(begin.y - end.y, begin.x - end.x) * Mathf.Rad2Deg);
                // Drag length in world units; it stretches the arrow along x and decides the
                // cancel check below.
                float distance = Mathf.Abs(Vector2.Distance(begin, end));
                if (m_arrowObj != null)
                {
                    m_arrowObj.transform.rotation = Quaternion.Euler(0.0f, 0.0f, m_angle);
                    m_arrowObj.transform.localScale = new Vector3(1.0f * distance, 1.0f, 1.0f);

                    // The guide needs m_guide and an existing arrow, so it appears only after the
                    // drag has passed the cancel distance.
                    if (m_guide)
                    {
                        m_guideObjects[0].SetActive(true);
                        m_guideObjects[1].SetActive(true);

                        float rad = m_angle * Mathf.Deg2Rad;
                        Vector2 dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));

                        RaycastHit2D[] hits;
                        // A reflecting ball's guide stops at enemies. A penetrating ball's guide
                        // sees only walls and blocks, because it passes through enemies.
                        if (physicsType == PhysicsType.Reflection)
                        {
                            hits = Physics2D.RaycastAll(transform.position, dir, 100.0f, LayerMask.GetMask("Wall", "Enemy", "Block"));
                        }
                        else
                        {
                            hits = Physics2D.RaycastAll(transform.position, dir, 100.0f, LayerMask.GetMask("Wall", "Block"));
                        }
                        RaycastHit2D hit = new RaycastHit2D();
                        Vector2 afterGuideDirection = new Vector2();

                        for (int i = 0; i < hits.Length; i++)
                        {
                            // Hits at distance 0, such as colliders already overlapping the ball's
                            // position, are skipped, so the first segment ends at the first
                            // surface ahead.
                            if (hits[i].distance > 0.0f)
                            {
                                hit = hits[i];

                                // Walls bend the guide by the raycast normal. Anything else goes
                                // through BallReflect with a throwaway flag, the same way a real
                                // hit would turn the ball.
                                if (hit.collider.gameObject.tag == "Wall")
                                {
                                    afterGuideDirection = Vector2.Reflect(dir, hit.normal);
                                }
                                else
                                {
                                    bool reflectFlag = false;
                                    afterGuideDirection = BallReflect(hit.collider, dir, ref reflectFlag);
                                }
                                m_guideObjects[0].transform.position = transform.position;
                                m_guideObjects[0].transform.rotation = Quaternion.Euler(0.0f, 0.0f, m_angle);
                                // The segment length is the hit distance times 128 on x, with a
                                // fixed y scale of 6.
                                m_guideObjects[0].transform.localScale = new Vector3(hit.distance * 128.0f, 6.0f, 1.0f);
                                break;
                            }
                        }

                        // The second segment starts at the first bounce point and follows the bent
                        // direction.
                        Vector2 newOrigin = hit.point;

                        if (physicsType == PhysicsType.Reflection)
                        {
                            hits = Physics2D.RaycastAll(newOrigin, afterGuideDirection, 100.0f, LayerMask.GetMask("Wall", "Enemy", "Block"));
                        }
                        else
                        {
                            hits = Physics2D.RaycastAll(newOrigin, afterGuideDirection, 100.0f, LayerMask.GetMask("Wall", "Block"));
                        }
                        for (int i = 0; i < hits.Length; i++)
                        {
                            // The zero-distance skip drops the surface that the second ray starts
                            // on.
                            if (hits[i].distance > 0.0f)
                            {
                                hit = hits[i];

                                float angle = Mathf.Atan2(afterGuideDirection.y, afterGuideDirection.x) * Mathf.Rad2Deg;
                                m_guideObjects[1].transform.position = newOrigin;
                                m_guideObjects[1].transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
                                m_guideObjects[1].transform.localScale = new Vector3(hit.distance * 128.0f, 6.0f, 1.0f);
                                break;
                            }
                        }
                    }
                }
                // At 0.7 world units or less the drag counts as cancelled: the arrow and guides go
                // away, and a release launches nothing. Beyond that distance the arrow is created
                // once and reused, so it picks up the angle on the next move.
                if (distance <= 0.7f)
                {
                    m_cancel = true;
                    Destroy(m_arrowObj);
                    m_arrowObj = null;
                    // Both guide entries are touched here even with m_guide off, so m_guideObjects
                    // needs at least two elements.
                    m_guideObjects[0].SetActive(false);
                    m_guideObjects[1].SetActive(false);
                }
                else
                {
                    if (m_arrowObj == null)
                    {
                        CreateArrow();
                    }
                    m_cancel = false;
                }
            }
        }

        /// <summary>
        /// 指が離れた時の処理
        /// </summary>
        bool TouchEnded(int id, Vector2 pos)
        {
            // 逆方向処理
            if (id == m_touchID)
            {
                if (m_abilityGage != null)
                {
                    // The gauge result is read at release, so gauge abilities count only if the
                    // gauge succeeded at that moment.
                    gageSuccessFlag = m_abilityGage.isSuccess;
                    m_abilityGage.DestroyGage();
                }

                m_touchID = -1;

                // キャンセル処理
                if (m_cancel)
                {
                    // A cancelled drag launches nothing and returns false. m_moveFlag stays set,
                    // so the player can drag again in the same turn.
                    return false;
                }

                // 弾が飛んでいる最中はコリジョンを無くす
                CircleCollider2D collider = this.gameObject.GetComponent<CircleCollider2D>();
                // During flight the collider is a trigger, so enemies raise trigger callbacks
                // instead of solid contacts. With bombFlag set, no velocity is given here;
                // TurnUpdate fires the bomb at m_angle instead.
                collider.isTrigger = true;

                // ボム使用時は力を加えない
                if (!m_bombFlag)
                {
                    // 指定した方向に力を加える
                    AddForce(m_angle);
                }
                
                m_touchID = -1;
                Destroy(m_arrowObj);
                m_guideObjects[0].SetActive(false);
                m_guideObjects[1].SetActive(false);
                // 動いている
                isMoved = true;
                // The guide is shown for one shot only, and it stays off until guide is set again.
                m_guide = false;
                // ボムボタンインタラクタブルをOFF
                SingletonMonoBehaviour<GameUI>.Instance.bombButtonInteractable = false;
                // 最後に当たったオブジェクトを初期化
                m_lastHitObjects[0] = null;
                // Hit history, hit timer and clearance restart, so the first contact of this
                // flight is judged on its own.
                m_lastHitObjects[1] = null;
                // 当たるまでの時間を初期化
                m_hitTimeCount = 0;
                clearance = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 矢印を生成する
        /// </summary>
        void CreateArrow()
        {
            // Blue arrow for penetration, red for reflection and for any other type. It is
            // parented without keeping world position, so it sits at the ball's origin.
            switch (m_physicsType)
            {
                case THStrike.PhysicsType.Reflection:
                    m_arrowObj = Instantiate(Resources.Load("Prefab/Arrow/Red"), Vector3.zero, Quaternion.identity) as GameObject;
                    break;
                case THStrike.PhysicsType.Penetration:
                    m_arrowObj = Instantiate(Resources.Load("Prefab/Arrow/Blue"), Vector3.zero, Quaternion.identity) as GameObject;
                    break;
                default:
                    m_arrowObj = Instantiate(Resources.Load("Prefab/Arrow/Red"), Vector3.zero, Quaternion.identity) as GameObject;
                    break;
            }
            m_arrowObj.transform.SetParent(transform, false);
        }

        /// <summary>
        /// 押した位置によって力を加える
        /// </summary>
        /// <param name="angle">角度</param>
        public void AddForce(float angle)
        {
            Vector2 inputForce = Vector2.zero;
            float rad = angle * Mathf.Deg2Rad;
            // Launch speed is the stat raised by speedBuf, divided by 10 and never negative. Speed
            // 200 with speedBuf 0.5 gives (200 + 100) / 10 = 30 units per second, and speedBuf
            // -1.5 gives 0.
            float spd = (speed + speed * speedBuf) / 10;
            if (spd < 0.0f)
            {
                spd = 0.0f;
            }
            inputForce.x = Mathf.Cos(rad) * spd;
            inputForce.y = Mathf.Sin(rad) * spd;

            // The velocity is replaced, not added to, so any earlier motion is discarded.
            body.velocity = inputForce;

            // Resets the damping factor and timer, so Update's full-speed window of speed / 100
            // seconds starts now.
            m_deceleration = 1.0f;
            m_timeCount = 0;
        }

        public void Stop()
        {
            // Only the velocity is zeroed; flags and damping state stay as they are.
            body.velocity = Vector2.zero;
        }

        public void SpeedUp(float speed)
        {
            Vector2 velocity = body.velocity;
            // Adds speed along the current heading. A ball at rest stays at rest, because
            // normalized returns zero for a zero vector.
            velocity += velocity.normalized * speed;
            body.velocity = velocity;

            // Like AddForce, it restarts the full-speed window so the boost is not damped away at
            // once.
            m_deceleration = 1.0f;
            m_timeCount = 0;

            GameAudioManager.Instance.accelSE.Play();
        }

        /// <summary>
        /// 物理タイプ設定
        /// </summary>
        /// <param name="physicsType">物理タイプ</param>
        public void ChangePhysicsType(THStrike.PhysicsType physicsType)
        {
            // Only the field changes. The arrow colour, guide rays and hit handling read it later,
            // and TurnUpdate puts the Setup value back at the end of the turn.
            m_physicsType = physicsType;
        }

        /// <summary>
        /// 武器を生成する
        /// </summary>
        private PlayerShotTrigger CreateWeapon(int charaLevel, int weaponID, Attribute attribute)
        {
            PlayerShotTrigger weapon = null;

            var weaponTable = SingletonMonoBehaviour<MasterDB>.Instance.GetWeapon(weaponID);
            string tag = weaponTable.Tag;
            // Indexed by the Attribute value, so that value must be 0 to 5; the name picks the
            // prefab variant inside the weapon tag's folder.
            string[] attributes = {
                "None",
                "Fire",
                "Water",
                "Wood",
                "Light",
                "Dark",
            };
            var prefab = Resources.Load<GameObject>("Prefab/Weapon/" + tag + "/" + attributes[(int)attribute]);

            // With no prefab the method returns null, and Setup skips null weapons.
            if (prefab != null)
            {
                GameObject weaponInstance = Instantiate(prefab);
                ShotBase shotBase = weaponInstance.GetComponent<ShotBase>();

                shotBase.rapidShotCount = weaponTable.RapidCount;
                shotBase.shotCount = weaponTable.Count;
                shotBase.scale = weaponTable.Scale;
                shotBase.shotOwnerObject = gameObject;
                shotBase.targetTags = new List<string>();
                shotBase.targetTags.Add("Enemy");
                // Attack rises linearly from Attack at level 0 to MaxAttack at level 99 and is
                // truncated: Attack 100, MaxAttack 200 and level 50 give 150.5, stored as 150.
                // Mathf.Lerp clamps t, so levels above 99 stay at MaxAttack.
                shotBase.attack = (int)Mathf.Lerp(weaponTable.Attack, weaponTable.MaxAttack, charaLevel / 99.0f);

                // Parented after its settings are filled, keeping its local transform values.
                weaponInstance.transform.SetParent(transform, false);

                weapon = weaponInstance.GetComponent<PlayerShotTrigger>();
            }

            return weapon;
        }

        private BombBase CreateBomb(int bombID, Attribute attribute, THStrike.BattleType battleType)
        {
            BombBase bomb = null;

            var bombTable = SingletonMonoBehaviour<MasterDB>.Instance.GetBomb(bombID);
            string tag = bombTable.Tag;

            string[] attributes = {
                "None",
                "Fire",
                "Water",
                "Wood",
                "Light",
                "Dark",
            };
            // Uses the same attribute naming as the weapons, but the bomb is created under the
            // ball straight away.
            var prefab = Resources.Load<GameObject>("Prefab/Bomb/" + tag + "/" + attributes[(int)attribute]);
            if (prefab != null)
            {
                GameObject bombObject = Instantiate(prefab, transform, false);
                bomb = bombObject.GetComponent<BombBase>();
                // Startup runs before the targets and owner are set on the bomb.
                bomb.Startup(bombTable, attribute, battleType);
                bomb.targetTags = new List<string>();
                bomb.targetTags.Add("Enemy");
                bomb.shotOwner = this;
                bomb.shotOwnerObject = gameObject;
            }
            return bomb;
        }

        ////////////////////////////////////////////////
        //	持続ダメージ
        ////////////////////////////////////////////////
        public override void ConstantDamage(int damage)
        {
            // Without a damage target the ball takes no damage. Otherwise the same amount is
            // applied to this ball and to the target.
            if (playerDamageTarget == null)
            {
                return;
            }


            base.ConstantDamage(damage);
            playerDamageTarget.ConstantDamage(damage);
        }




        ////////////////////////////////////////////////
        //	ダメージを与えた時コール(属性を白と想定してダメージ計算を行う)
        //
        //	damage	ダメージ量を受け渡す
        ////////////////////////////////////////////////
        public override void Damage(int damage, Attribute attacker)
        {
            if (playerDamageTarget == null)
            {
                return;
            }
            // A metal ball turns every hit into 1 point of constant damage on both itself and the
            // target, whatever the amount or attributes.
            if (m_ballMaterial == BallMaterial.Metal)
            {
                base.ConstantDamage(damage: 1);

                playerDamageTarget.ConstantDamage(1);
            }
            else
            {
                base.Damage(damage, attacker);

                // The target receives this ball's own attribute as the receiver attribute.
                playerDamageTarget.Damage(damage, this.attribute, attacker);
            }
        }

        ////////////////////////////////////////////////
        //	ダメージを与えた時コール
        //
        //	damage		ダメージ量を受け渡す
        //	receiver	受けた属性	
        //	attacker	攻撃属性
        ////////////////////////////////////////////////
        public override void Damage(int damage, Attribute receiver, Attribute attacker)
        {
            if (playerDamageTarget == null)
            {
                return;
            }
            if (m_ballMaterial == BallMaterial.Metal)
            {
                base.ConstantDamage(damage: 1);

                playerDamageTarget.ConstantDamage(1);
            }
            else
            {
                base.Damage(damage, receiver, attacker);

                playerDamageTarget.Damage(damage, receiver, attacker);
            }
        }

        ////////////////////////////////////////////////
        //	ダメージを与えた時コール(人対人)
        //
        //	damage		ダメージ量を受け渡す
        //	attacker	攻撃属性	
        //  killer      キルフラグ
        ////////////////////////////////////////////////
        public override void Damage(int damage, IActorInterface attacker, ref bool killer)
        {
            if (playerDamageTarget == null)
            {
                return;
            }
            if (m_ballMaterial == BallMaterial.Metal)
            {
                base.ConstantDamage(damage: 1);

                playerDamageTarget.ConstantDamage(1);
            }
            else
            {
                base.Damage(damage, attacker, ref killer);

                // The target is told this ball is the receiver. Both calls get the same killer
                // flag by reference, so either can set it.
                playerDamageTarget.Damage(damage, this, attacker, ref killer);
            }
        }

        ////////////////////////////////////////////////
        //	ダメージを与えた時コール(人対人)
        //
        //	damage		ダメージ量を受け渡す
        //	receiver	ダメージを受ける側
        //	attacker	攻撃属性	
        //  killer      キルフラグ
        ////////////////////////////////////////////////
        public override void Damage(int damage, IActorInterface receiver, IActorInterface attacker, ref bool killer)
        {
            if (playerDamageTarget == null)
            {
                return;
            }
            if (m_ballMaterial == BallMaterial.Metal)
            {
                base.ConstantDamage(damage: 1);

                playerDamageTarget.ConstantDamage(1);
            }
            else
            {
                base.Damage(damage, receiver, attacker, ref killer);

                playerDamageTarget.Damage(damage, receiver, attacker, ref killer);
            }
        }








        ////////////////////////////////////////////////
        //	コリジョンタッチ
        //
        //	col			接触したオブジェクト
        ////////////////////////////////////////////////
        void OnTriggerEnter2D(Collider2D col)
        {
            // Only enemy-tagged objects matter here. A penetrating ball damages on entry, and the
            // bomb sees every enemy entry whatever the physics type.
            if (col.gameObject.tag == "Enemy")
            {
                // 貫通タイプであれば
                if (physicsType == PhysicsType.Penetration)
                {
                    HitPenetration(col);
                }

                // ボムにトリガーを渡す
                if (bomb)
                {
                    bomb.OnTriggerEnter2D(col);
                }
            }
        }

        /// <summary>
        /// Bends a heading off an enemy as if the enemy were an axis-aligned box: the angle from
        /// the enemy's centre to the ball picks a side, then one component of dir is negated.
        /// Vector2.Reflect with an axis normal negates that component whatever the sign of the
        /// normal, so each pair of sibling branches gives the same result. Every matched branch
        /// sets reflectFlag.
        /// </summary>
        public Vector2 BallReflect(Collider2D col, Vector2 dir, ref bool reflectFlag)
        {
            Vector2 myPosition = transform.position;
            Vector2 enemyPosition = col.gameObject.transform.position;
            // 反射対象からのベクトルを求める
            int valN = (int)(Mathf.Atan2(myPosition.y - enemyPosition.y, myPosition.x - enemyPosition.x) * Mathf.Rad2Deg);
            // 負の数だった場合は360度の位置に調整する
            if (valN < 0)
            {
                // The angle is truncated to whole degrees and shifted into 0 to 359, with 180
                // possible directly. Sectors are tested in order, so 45 and 315 count as right and
                // 135 and 225 count as left.
                valN += 360;
            }

            // 反射処理（右）
            if (valN <= 45.0f || valN >= 315.0f)
            {
                // 右から当たった
                if (dir.y >= 0.9f)
                {
                    // On the left or right side, a nearly vertical heading (|y| >= 0.9) has y
                    // negated and any other has x negated: a ball at 10 degrees heading (-0.8,
                    // 0.6) leaves as (0.8, 0.6).
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, -1.0f));
                }
                else if (dir.y <= -0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, 1.0f));
                }
                else if (dir.x < 0.0f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(1.0f, 0.0f));
                }
                else
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(-1.0f, 0.0f));
                }
            }
            // 反射処理（左）
            else if (valN <= 225.0f && valN >= 135.0f)
            {
                if (dir.y >= 0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, -1.0f));
                }
                else if (dir.y <= -0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, 1.0f));
                }
                else if (dir.x > 0.0f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(-1.0f, 0.0f));
                }
                else
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(1.0f, 0.0f));
                }
            }
            // 反射処理（上）
            else if (valN <= 135.0f && valN >= 45.0f)
            {
                // Above or below, a nearly horizontal heading (|x| >= 0.9) has x negated, and any
                // other has y negated.
                if (dir.x >= 0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(-1.0f, 0.0f));
                }
                else if (dir.x <= -0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(1.0f, 0.0f));
                }
                else if (dir.y < 0.0f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, 1.0f));
                }
                else
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, -1.0f));
                }
            }
            // 反射処理（下）
            else if (valN <= 315.0f && valN >= 225.0f)
            {
                if (dir.x >= 0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(-1.0f, 0.0f));
                }
                else if (dir.x <= -0.9f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(1.0f, 0.0f));
                }
                else if (dir.y > 0.0f)
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, -1.0f));
                }
                else
                {
                    reflectFlag = true;
                    return Vector2.Reflect(dir, new Vector2(0.0f, 1.0f));
                }
            }
            Debug.Log("イレギュラーバウンド");
            return Vector2.zero;
        }



        ////////////////////////////////////////////////
        //	コリジョンコンタクト(クリアランス処理も行う)
        //
        //	col			接触したオブジェクト
        ////////////////////////////////////////////////
        void OnTriggerStay2D(Collider2D col)
        {
            // Bounces matter only for a moving, reflecting ball against enemies; penetration is
            // handled on enter and exit.
            if (isMoved)
            {
                if (col.gameObject.tag == "Enemy")
                {
                    if (physicsType == PhysicsType.Reflection)
                    {
                        // クリアランス計測
                        if (m_hitTimeCount <= CLEARANCE_TIME)
                        {
                            // m_hitTimeCount grows every frame in Update. A stay within
                            // CLEARANCE_TIME of the last reset sets clearance; otherwise the timer
                            // restarts, so a contact reported again within 0.02 seconds of that
                            // restart sets it.
                            clearance = true;
                        }
                        else
                        {
                            m_hitTimeCount = 0;
                        }

                        // クリアランスを満たして当たった物が最後とっぷの物でなければ
                        bool reflectFlag = false;
                        // The newest history entry is skipped, so staying inside the same enemy
                        // does not bounce or damage again until another object or a wall clears
                        // the history.
                        if (clearance && m_lastHitObjects[0] != col.gameObject)
                        {
                            // 最終ヒットオブジェクトをずらして代入する
                            m_lastHitObjects[1] = m_lastHitObjects[0];
                            m_lastHitObjects[0] = col.gameObject;

                            if (m_lastHitObjects[0].transform.position == col.gameObject.transform.position)
                            {
                                clearance = false;
                            }

                            // 全く同じ位置に存在できないので方向転換する。
                            // 力の向きを反転させる

                            Vector2 dir = body.velocity.normalized;

                            // With two recent hits, the heading is replaced by the direction from
                            // the older hit object to the newer one before reflecting.
                            if (m_lastHitObjects[0] != null && m_lastHitObjects[1] != null)
                            {
                                float y = m_lastHitObjects[0].transform.position.y - m_lastHitObjects[1].transform.position.y;
                                float x = m_lastHitObjects[0].transform.position.x - m_lastHitObjects[1].transform.position.x;
                                float angle = Mathf.Atan2(y, x);
                                dir.x = Mathf.Cos(angle);
                                dir.y = Mathf.Sin(angle);
                            }

                            // The speed magnitude is kept and only the heading changes;
                            // HitReflection then applies damage and slowdown.
                            float speed = body.velocity.magnitude;
                            body.velocity = BallReflect(col, dir, ref reflectFlag) * speed;

                            if (reflectFlag)
                            {
                                HitReflection(col);
                            }
                        }
                        else if (m_lastHitObjects[0] != col.gameObject)
                        {
                            // Without clearance the current heading is reflected, and the history
                            // is shifted afterwards.
                            Vector2 dir = body.velocity.normalized;

                            float speed = body.velocity.magnitude;
                            body.velocity = BallReflect(col, dir, ref reflectFlag) * speed;

                            if (reflectFlag)
                            {
                                HitReflection(col);
                            }

                            m_lastHitObjects[1] = m_lastHitObjects[0];
                            m_lastHitObjects[0] = col.gameObject;
                        }
                    }
                }
            }
        }

        ////////////////////////////////////////////////
        //	コリジョンアウト
        //
        //	col			接触したオブジェクト
        ////////////////////////////////////////////////
        void OnTriggerExit2D(Collider2D col)
        {
            // 攻撃中
            if (isMoved)
            {
                // A penetrating ball also damages on exit, so an enemy it crosses from entry to
                // exit is hit twice.
                if (col.gameObject.tag == "Enemy")
                {
                    // 貫通タイプであれば
                    if (physicsType == PhysicsType.Penetration)
                    {
                        HitPenetration(col);
                    }
                }
            }
        }

        /// <summary>
        /// 当たった時の処理（物理反射タイプ）
        /// </summary>
        /// <param name="col">衝突しているコライダ</param>
        private void HitReflection(Collider2D col)
        {
            // 攻撃不可の場合は終了
            if (!attackEnable)
            {
                // All three guards must pass: attacks allowed, ball launched, and turn active.
                return;
            }
            // 移動中でない場合は終了
            if (!isMoved)
            {
                return;
            }
            // 攻撃中で
            if (isActive)
            {
                //// アビリティ　どのアビリティで攻撃したかで引き起こす処理が変わる
                //// ドレイン
                Enemy enemy = col.gameObject.GetComponent<Enemy>();

                // Drain choice: ability1 wins over ability2, and after a successful gauge a gauge
                // Drain replaces either. The heal is value1 truncated to an int.
                AbilityData drainAbility = null;
                if (ability1.ability == Ability.Drain)
                {
                    drainAbility = ability1;
                }
                else if (ability2.ability == Ability.Drain)
                {
                    drainAbility = ability2;
                }

                if (gageSuccessFlag)
                {
                    if (gageAbility1.ability == Ability.Drain)
                    {
                        drainAbility = gageAbility1;
                    }
                    else if (gageAbility2.ability == Ability.Drain)
                    {
                        drainAbility = gageAbility2;
                    }
                }

                if (drainAbility != null)
                {
                    playerDamageTarget.Healing((int)drainAbility.value1);

                    SingletonMonoBehaviour<GameUI>.Instance.playerLifeGage.GageUpdate();
                }

                // The enemy object must carry a DamagePoint, which receives the ball's attack.
                DamagePoint dp = col.gameObject.GetComponent<DamagePoint>();
                dp.Damage(attack, this);

                // キャラの反発を考える
                if (enemy != null)
                {
                    // Slowdown depends on the enemy material. Default keeps 90%. A limit matching
                    // the ball's physics type cuts speed to 10% and sets the move timer to 1000,
                    // which passes speed / 100 for any speed below 100000, so Update starts
                    // decaying at once. A non-matching limit keeps 90%, and a material with no
                    // case leaves the speed alone.
                    switch (enemy.enemyMaterial)
                    {
                        // 敵の反発値はないので徐々に減速
                        case Enemy.EnemyMaterial.Default:
                            body.velocity *= REFLECTION_DECELERATION;
                            break;
                        // 貫通の限界値
                        case Enemy.EnemyMaterial.PenetrationLimit:
                            if (physicsType == PhysicsType.Penetration)
                            {
                                body.velocity *= LIMIT_DECELERATION;
                                moveTimeCount = 1000;
                            }
                            else
                            {
                                body.velocity *= REFLECTION_DECELERATION;
                            }
                            break;
                        // 反射の限界値
                        case Enemy.EnemyMaterial.ReflectionLimit:
                            if (physicsType == PhysicsType.Reflection)
                            {
                                body.velocity *= LIMIT_DECELERATION;
                                moveTimeCount = 1000;
                            }
                            else
                            {
                                body.velocity *= REFLECTION_DECELERATION;
                            }
                            break;
                    }
                }
                // なければ徐々に減速
                else
                {
                    body.velocity *= REFLECTION_DECELERATION;
                }

                // The over-hit sound plays when the first target of the DamagePoint has exactly 0
                // life after the hit; otherwise the normal reflection sound plays.
                if (dp.targets[0].GetComponent<CharacterBase>().life == 0)
                {
                    GameAudioManager.Instance.overHitSE.Play();
                }
                else
                {
                    GameAudioManager.Instance.reflectionSE.Play();
                }

            }
        }

        /// <summary>
        /// 当たった時の処理（物理貫通タイプ）
        /// </summary>
        /// <param name="col">衝突しているコライダ</param>
        private void HitPenetration(Collider2D col)
        {
            // 攻撃不可の場合は終了
            if (!attackEnable)
            {
                return;
            }
            // 移動中でない場合は終了
            if (!isMoved)
            {
                return;
            }
            // 今動いてる
            if (isActive)
            {
                // アビリティ　どのアビリティで攻撃したかで引き起こす処理が変わる
                // ドレイン
                Enemy enemy = col.gameObject.GetComponent<Enemy>();

                // Drain selection, healing and damage follow the same rules as HitReflection.
                AbilityData drainAbility = null;
                if (ability1.ability == Ability.Drain)
                {
                    drainAbility = ability1;
                }
                else if (ability2.ability == Ability.Drain)
                {
                    drainAbility = ability2;
                }

                if (gageSuccessFlag)
                {
                    if (gageAbility1.ability == Ability.Drain)
                    {
                        drainAbility = gageAbility1;
                    }
                    else if (gageAbility2.ability == Ability.Drain)
                    {
                        drainAbility = gageAbility2;
                    }
                }

                if (drainAbility != null)
                {
                    playerDamageTarget.Healing((int)drainAbility.value1);

                    SingletonMonoBehaviour<GameUI>.Instance.playerLifeGage.GageUpdate();
                }
                DamagePoint dp = col.gameObject.GetComponent<DamagePoint>();
                dp.Damage(attack, this);

                // キャラの反発を考える
                if (enemy != null)
                {
                    switch (enemy.enemyMaterial)
                    {
                        // 敵の反発値はないので徐々に減速
                        case Enemy.EnemyMaterial.Default:
                            // Penetration slows the ball by 20% per hit instead of 10%; the limit
                            // cases mirror HitReflection.
                            body.velocity *= PENETRATION_DECELERATION;
                            break;
                        // 貫通の限界値
                        case Enemy.EnemyMaterial.PenetrationLimit:
                            if (physicsType == PhysicsType.Penetration)
                            {
                                body.velocity *= LIMIT_DECELERATION;
                                moveTimeCount = 1000;
                            }
                            else
                            {
                                body.velocity *= PENETRATION_DECELERATION;
                            }
                            break;
                        // 反射の限界値
                        case Enemy.EnemyMaterial.ReflectionLimit:
                            if (physicsType == PhysicsType.Reflection)
                            {
                                body.velocity *= LIMIT_DECELERATION;
                                moveTimeCount = 1000;
                            }
                            else
                            {
                                body.velocity *= PENETRATION_DECELERATION;
                            }
                            break;
                    }
                }
                // なければ徐々に減速
                else
                {
                    body.velocity *= PENETRATION_DECELERATION;
                }

                // The penetration sound plays on every hit, whatever the target's life.
                GameAudioManager.Instance.penetrationSE.Play();
            }
        }

        /// <summary>
        /// 素材
        /// </summary>
        public enum BallMaterial
        {
            /// <summary>
            /// Metal makes every incoming damage call apply 1 point; None uses normal damage.
            /// </summary>
            None = 0,
            Metal = 1,
        }
    }
}
