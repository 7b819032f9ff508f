/*
 * A barrier gimmick that grows into place and then damages balls passing through it, unless they
 * hold an ability against it. Awake shrinks it to a thin strip and detaches two guide lines. Start
 * runs LineUpdate, which every frame stretches and turns those lines from shotPosition toward two
 * points, and DmgWallStart, which after half a second grows the wall to the width set by SetSize,
 * then stops the lines and destroys them and the points. TurnUpdate removes the wall once
 * lifeTimeTurn turns have passed.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.THStrike;
using MelmeRa.BridavoUI;

namespace MelmeRa.Actor
{
    /// <summary>
    /// ダメージが与えられる障壁
    /// </summary>
    public class DamageWall : GimmickBase
    {
        [SerializeField]
        private BoxCollider2D       m_boxCollider2D;        //!< 当たり判定

        [SerializeField]
        private Transform           m_point1;               //!< 線の始点目

        [SerializeField]
        private Transform           m_point2;               //!< 線の始点目

        [SerializeField]
        private SpriteRenderer      m_line1;                //!< 線の始点から描画する線

        [SerializeField]
        private SpriteRenderer      m_line2;                //!< 線の始点から描画する線

        [SerializeField]
        private string              m_targetTag = "Player"; //!< 判定タグ名

        /// <summary>
        /// Counts TurnUpdate calls so they can be compared with lifeTimeTurn.
        /// </summary>
        private int                 m_turnCount;            //!< 消滅カウンター

        private Coroutine           m_lineUpdate;           //!< 線の描画の更新処理

        /// <summary>
        /// Set only by SetSize and read by DmgWallStart during Start.
        /// </summary>
        private Vector3             m_trueSize;                 //!< 本来の大きさ


        /// <summary>
        /// 開始処理
        /// </summary>
        protected override void Start()
        {
            base.Start();

            m_lineUpdate = StartCoroutine(LineUpdate());       //線の描画の更新処理

            // DmgWallStart copies m_trueSize before its first wait, so SetSize must be called
            // before Start runs, or the wall grows toward a zero scale.
            StartCoroutine(DmgWallStart());
        }

        /// <summary>
        /// 起動時処理
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The width starts at 0.1 so DmgWallStart can grow it in from a thin strip.
            transform.localScale = new Vector3(0.1f, 1, 1);
            // Detached to the scene root with their local values kept, so later changes to the
            // wall's scale do not stretch or move the lines.
            m_line1.transform.SetParent(null, false);
            m_line2.transform.SetParent(null, false);
        }

        /// <summary>
        /// ターン経過による更新
        /// </summary>
        public override IEnumerator TurnUpdate()
        {
            // A lifeTimeTurn of 0 or less means the wall never expires; with 2, the calls at
            // counts 0 and 1 only count up, and the third call finds 2 and removes the wall.
            if (lifeTimeTurn > 0)
            {
                if (m_turnCount >= lifeTimeTurn)
                {
                    yield return StartCoroutine(ScaleDownAnimation(2.0f, true));
                }
                m_turnCount++;
            }

            yield break;
        }

        /// <summary>
        /// 縮小アニメーション
        /// </summary>
        protected override IEnumerator ScaleDownAnimation(float speed, bool destroy)
        {
            // This override destroys the wall at once and ignores both speed and destroy.
            Destroy(gameObject);

            yield break;
        }

        /// <summary>
        /// 線の描画の更新処理	
        /// </summary>
        private IEnumerator LineUpdate()
        {
            while (true)
            {

                var distance1 = Mathf.Abs(Vector3.Distance(m_point1.position, shotPosition));
                var distance2 = Mathf.Abs(Vector3.Distance(m_point2.position, shotPosition));
                // The x scale is the distance times 100, per the pixelPerUnit note, so a point 1.5
                // units away gives 150; the thickness stays at 8.
                m_line1.transform.localScale = new Vector3(distance1 * 100/*pixelPerUnit*/, 8, 1);	//始点から終点までの距離に合わせて長さを変更
                m_line2.transform.localScale = new Vector3(distance2 * 100/*pixelPerUnit*/, 8, 1);	//始点から終点までの距離に合わせて長さを変更

                var lineAngle1 = Mathf.Atan2(m_point1.position.y - shotPosition.y, m_point1.position.x - shotPosition.x);	//始点と終点の角度を求める
                m_line1.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Rad2Deg * lineAngle1);	//始点から終点に向かうように角度を変更
                var lineAngle2 = Mathf.Atan2(m_point2.position.y - shotPosition.y, m_point2.position.x - shotPosition.x);	//始点と終点の角度を求める
                m_line2.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Rad2Deg * lineAngle2);	//始点から終点に向かうように角度を変更

                // Both lines are moved to shotPosition on every frame.
                m_line1.transform.position = shotPosition;
                m_line2.transform.position = shotPosition;
                // Loops until DmgWallStart stops it.
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// ダメージウォールのスタート時の演出
        /// </summary>
        private IEnumerator DmgWallStart()
        {
            float t = 0.0f;
            Vector3 scale = m_trueSize;
            yield return new WaitForSeconds(0.5f);

            // t grows by frame time, so growing from 0.1 width to full size takes about one
            // second; the exact size is then set after the loop.
            while (t < 1.0f)
            {
                t += Time.deltaTime;
                transform.localScale = Vector3.Lerp(new Vector3(0.1f, 1, 1), scale, t);
                yield return new WaitForEndOfFrame();
            }

            transform.localScale = scale;

            // Stopped before the destroys below, so the loop never reads the destroyed point
            // transforms.
            StopCoroutine(m_lineUpdate);

            Destroy(m_line1.gameObject);
            Destroy(m_line2.gameObject);
            Destroy(m_point1.gameObject);
            Destroy(m_point2.gameObject);
        }

        /// <summary>
        /// ダメージウォールの当たり判定
        /// </summary>
        /// <param name="col">接触したコライダー</param>
        private void OnTriggerEnter2D(Collider2D col)
        {
            //指定したタグを持っていた場合の処理
            if (col.gameObject.tag == m_targetTag)
            {
                var ball = col.gameObject.GetComponent<Ball>();
                if (!ball.isActive)
                {
                    return;
                }

                // An AbilityLock ailment switches off the ball's AntiDamageWall checks, so a
                // locked ball is always damaged.
                var status = ball.statusAilments.Find(ailment => ailment.statusAilmentType == StatusAilment.AbilityLock);
                if (status == null)
                {
                    if (ball.ability1.ability == Ability.AntiDamageWall || ball.ability2.ability == Ability.AntiDamageWall)
                    {
                        CreateInvalidEffect(ball.transform);
                        return;
                    }

                    // Gage abilities count only when the ball's attack came from a successful gage
                    // spell.
                    if (ball.gageSuccessFlag)
                    {
                        if (ball.gageAbility1.ability == Ability.AntiDamageWall || ball.gageAbility2.ability == Ability.AntiDamageWall)
                        {
                            CreateInvalidEffect(ball.transform);
                            return;
                        }
                    }
                }

                var point = ball.gameObject.GetComponent<DamagePoint>();
                // Uses the gimmick's attack and attribute through DamagePoint's attribute
                // overload, so the ball's defense and sleep still apply, but no attacker buff
                // does.
                point.Damage(attack, attribute);
                CreateHitEffect(ball.transform);
                SingletonMonoBehaviour<GameAudioManager>.Instance.damageWallSE.Play();
            }
        }

        /// <summary>
        /// サイズ変更
        /// </summary>
        /// <param name="size">横方向の大きさ</param>
        public override void SetSize(float size)
        {
            m_trueSize = new Vector3(size, 1, 1);
        }
    }
}
