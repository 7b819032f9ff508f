using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// ホーミングミサイル.
	/// </summary>
	public class HomingBullet : Bullet
	{
		public enum HomingType
		{
			RandomTarget,
			NearTarget,
			FarTarget,
		}

		/// <summary>
		/// 最大ヒット数.
		/// </summary>
		private const int MAX_HIT_COUNT = 3;

		/// <summary>
		/// 角度加算値.
		/// </summary>
		private const float ADD_ANGLE = 15.0f;

		/// <summary>
		/// ターゲットにしているオブジェクト.
		/// </summary>
		private GameObject m_target;

		/// <summary>
		/// ヒットカウント.
		/// </summary>
		private int m_hitCount;

		/// <summary>
		/// ターゲットへの角度.
		/// </summary>
		private float m_targetAngle;

		/// <summary>
		/// ターゲットへのヒット待機時間.
		/// </summary>
		private float m_stayTime;

		/// <summary>
		/// ホーミングのターゲットの種類.
		/// </summary>
		public HomingType homingType { get; set; }

		/// <summary>
		/// 初期化前の初期化処理.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// 毎フレームの更新処理.
		/// </summary>
		protected override void Update()
		{
			// ターゲットが存在しないならターゲット検索
			if(m_target == null || m_target.activeInHierarchy == false)
			{
				// ホーミングターゲットタイプによって対象を絞る.
				switch(homingType)
				{
					case HomingType.NearTarget:
						// A target is chosen again whenever it is lost or inactive; no steering
						// happens on that frame.
						m_target = NearTarget();
						break;

					case HomingType.RandomTarget:
						m_target = RandomTarget();
						break;

					case HomingType.FarTarget:
						m_target = FarTarget();
						break;
				}
			}
			else
			{
				// ホーミングの回数以内に
				if(m_hitCount < MAX_HIT_COUNT)
				{
					// Steering stops after MAX_HIT_COUNT hits and the bullet keeps its last
					// heading.
					m_targetAngle = CalcAimAngle(m_target.transform.position);

					// DeltaAngle gives the shortest signed difference in -180..180, so turns take
					// the short way round.
					var deltaAngle = Mathf.DeltaAngle(shotAngle, m_targetAngle);

					// 角度の差が加算値未満なら調整を行わない.
					if(Mathf.Abs(deltaAngle) < ADD_ANGLE)
					{
						/* 処理無し */
					}
					// 角度が正なら右回転.
					else if(deltaAngle > 0.0f)
					{
						// The heading moves a fixed 15 degrees per frame. Gaps under 15 are left
						// alone, so it does not swing back and forth around the target.
						shotAngle += ADD_ANGLE;
					}
					// 角度が負なラ左回転.
					else
					{
						shotAngle -= ADD_ANGLE;
					}
				}
			}

			base.Update();
		}

		/// <summary>
		/// ターゲットのコライダが触った際の処理.
		/// </summary>
		/// <param name="col">触れたターゲットのコライダ</param>
		protected override void OnTriggerEnter2D(Collider2D col)
		{
			// In multiplayer only the server counts hits and applies damage.
			if(SingletonMonoBehaviour<GameMaster>.Instance.isMultiPlay && !isServer)
			{
				return;
			}

			// ターゲットと同じかどうか
			foreach(var targetTag in targetTags)
			{
				if(col.gameObject.tag == targetTag)
				{
					// Each matching tag adds one hit toward MAX_HIT_COUNT.
					m_hitCount++;
				}
			}

			base.OnTriggerEnter2D(col);
		}

		/// <summary>
		/// ターゲットのコライダが触っている際の処理.
		/// </summary>
		/// <param name="col">触れているターゲットのコライダ</param>
		void OnTriggerStay2D(Collider2D col)
		{
			if(SingletonMonoBehaviour<GameMaster>.Instance.isMultiPlay && !isServer)
			{
				return;
			}

			// Uses fixedDeltaTime because stay callbacks run on the physics step. One timer is
			// shared by every collider touching the bullet.
			m_stayTime += Time.fixedDeltaTime;

			if(m_stayTime >= 1.0f)
			{
				// ターゲットと同じかどうか
				foreach(var targetTag in targetTags)
				{
					if(col.gameObject.tag == targetTag)
					{
						m_hitCount++;
					}
				}
				// After one second of contact a hit is counted above, and the base hit is dealt
				// again without counting it a second time.
				base.OnTriggerEnter2D(col);

				m_stayTime = 0.0f;
			}
		}
	}
}
