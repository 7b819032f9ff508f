using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
	/// <summary>
	/// ギミックベース.
	/// </summary>
	public class GimmickBase : MonoBehaviour, IActorInterface
	{
		/// <summary>
		/// アプリケーションを閉じたかどうかのフラグ.
		/// </summary>
		protected bool m_isAppQuit;

		/// <summary>
		/// 属性.
		/// </summary>
		[SerializeField]
		private Attribute m_attribute;

		/// <summary>
		/// ヒットエフェクト.
		/// </summary>
		[SerializeField]
		private GameObject m_hitEffectPrefab;

		/// <summary>
		/// 無効エフェクト.
		/// </summary>
		[SerializeField]
		private GameObject m_invalidEffectPrefab;

		/// <summary>
		/// 攻撃力.
		/// </summary>
		[SerializeField]
		private int m_attack = 2000;

		/// <summary>
		/// ギミックが消えるまでのターン数.
		/// </summary>
		[SerializeField]
		private int m_lifeTimeTurn = 1;

		/// <summary>
		/// 攻撃時に相手また自身に付与される状態異常.
		/// </summary>
		[SerializeField]
		private StatusAilmentData m_attackAilment = new StatusAilmentData();

		/// <summary>
		/// モデルの初期サイズ.
		/// </summary>
		private Vector3 m_startScale;

		/// <summary>
		/// 攻撃時に相手また自身に付与される状態異常.
		/// </summary>
		public StatusAilmentData attackAilment
		{
			get { return m_attackAilment; }
			set { m_attackAilment = value; }
		}

		/// <summary>
		/// ギミックが消えるまでのターン数.
		/// </summary>
		public int lifeTimeTurn
		{
			get { return m_lifeTimeTurn; }
			set { m_lifeTimeTurn = value; }
		}

		/// <summary>
		/// 攻撃力.
		/// </summary>
		public int attack
		{
			get { return m_attack; }
			set { m_attack = value; }
		}

		/// <summary>
		/// 属性.
		/// </summary>
		public Attribute attribute
		{
			get { return m_attribute; }
			set { m_attribute = value; }
		}

		/// <summary>
		/// ターゲット用オブジェクトのトランスフォーム.
		/// </summary>
		public Transform target { get; set; }

		/// <summary>
		/// 子オブジェクトかどうか.
		/// </summary>
		public bool isChild { get; set; }

		/// <summary>
		/// 親オブジェクトと寿命を同期するかどうか.
		/// </summary>
		public bool syncToOwnerLife { get; set; }

		/// <summary>
		/// 初期配置指定座標.
		/// </summary>
		public Vector3 settingPosition { get; set; }

		/// <summary>
		/// 射出座標.
		/// </summary>
		public Vector3 shotPosition { get; set; }

		/// <summary>
		/// 生存.
		/// </summary>
		public int life { get; set; }

		/// <summary>
		/// オブジェクトタグ.
		/// </summary>
		public string actorTag { get; set; }

		/// <summary>
		/// キャラクターの種類.
		/// </summary>
		public CharacterType characterType { get; set; }

		/// <summary>
		/// 最後に直接的なダメージを与えたキャラクターの種類.
		/// </summary>
		public CharacterType lastDamageEnemyType { get; set; }

		/// <summary>
		/// ゲージ前の通常アビリティ1.
		/// </summary>
		public AbilityData ability1 { get; set; }

		/// <summary>
		/// ゲージ前の通常アビリティ2.
		/// </summary>
		public AbilityData ability2 { get; set; }

		/// <summary>
		/// ゲージ成功時のアビリティ1.
		/// </summary>
		public AbilityData gageAbility1 { get; set; }

		/// <summary>
		/// ゲージ成功時のアビリティ2.
		/// </summary>
		public AbilityData gageAbility2 { get; set; }

		/// <summary>
		/// ゲージに成功しているフラグ.
		/// </summary>
		public bool gageSuccessFlag { get; set; }

		/// <summary>
		/// 防御バフ.
		/// </summary>
		public float defenseBuf { get; set; }

		/// <summary>
		/// 攻撃バフ.
		/// </summary>
		public float attackBuf { get; set; }

		/// <summary>
		/// 初期化処理.
		/// </summary>
		protected virtual void Start()
		{
			// Captured here, so both scale animations grow to and shrink from the scale set before
			// Start, including any SetSize call made earlier.
			m_startScale = transform.localScale;
		}

		/// <summary>
		/// 初期化前の初期化処理.
		/// </summary>
		protected virtual void Awake()
		{
		}

		/// <summary>
		/// Unityの更新処理.
		/// </summary>
		protected virtual void Update()
		{
		}

		/// <summary>
		/// Unityが提供するライフサイクルのひとつ.アプリケーション終了時に呼び出される.
		/// </summary>
		protected virtual void OnApplicationQuit()
		{
			// Set so subclasses can tell an OnDestroy caused by quitting from a normal one.
			m_isAppQuit = true;
		}

		/// <summary>
		/// Unityが提供するライフサイクルのひとつ.ある MonoBehaviour が破壊された場合に呼び出される.
		/// </summary>
		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// 無効エフェクトを生成する.
		/// </summary>
		/// <returns>生成した無効エフェクト</returns>
		/// <param name="pos">無効エフェクトを紐づける親オブジェクト</param>
		protected GameObject CreateInvalidEffect(Transform pos)
		{
			// With no prefab assigned there is no effect and no sound, and callers get null.
			if(m_invalidEffectPrefab == null)
			{
				return null;
			}

			var effect = Instantiate(m_invalidEffectPrefab);
			// worldPositionStays is false, so the prefab keeps its local offset under pos and
			// follows it.
			effect.transform.SetParent(pos, false);

			// The invalid sound plays only when an effect was actually created.
			GameAudioManager.Instance.invalidSE.Play();

			return effect;
		}

		/// <summary>
		/// ヒットエフェクトを生成する.
		/// </summary>
		/// <returns>生成したヒットエフェクト</returns>
		/// <param name="pos">ヒットエフェクトを紐づける親オブジェクト</param>
		protected GameObject CreateHitEffect(Transform pos)
		{
			if(m_hitEffectPrefab == null)
			{
				return null;
			}

			GameObject effect = Instantiate(m_hitEffectPrefab);
			effect.transform.SetParent(pos, false);

			return effect;
		}

		/// <summary>
		/// サイズを変化させる.
		/// </summary>
		/// <param name="size">サイズ</param>
		public virtual void SetSize(float size)
		{
			// Z stays 1, so only the 2D footprint changes.
			transform.localScale = new Vector3(size, size, 1.0f);
		}

		/// <summary>
		/// ターンアップデート処理.
		/// </summary>
		/// <returns>制御</returns>
		public virtual IEnumerator TurnUpdate()
		{
			// Base gimmicks do nothing per turn; subclasses yield their own turn work here.
			yield break;
		}

		/// <summary>
		/// 回復する.
		/// </summary>
		/// <param name="heal">回復量</param>
		public void Healing(int heal)
		{
		}

		/// <summary>
		/// 状態異常を付加する.
		/// </summary>
		/// <param name="ailment">状態異常情報</param>
		public void GrantStatusAilment(StatusAilmentData ailment)
		{
		}

		/// <summary>
		/// ダメージを与える.
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="attacker">攻撃者</param>
		/// <param name="killer">倒したかどうか</param>
		public void Damage(int damage, IActorInterface attacker, ref bool killer)
		{
		}

		/// <summary>
		/// ダメージを与える.
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="receiver">受け手</param>
		/// <param name="attacker">攻撃者</param>
		/// <param name="killer">倒したかどうか</param>
		public void Damage(int damage, IActorInterface receiver, IActorInterface attacker, ref bool killer)
		{
		}

		/// <summary>
		/// ダメージを与える.
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="attacker">攻撃者</param>
		public void Damage(int damage, Attribute attacker)
		{
		}

		/// <summary>
		/// ダメージを与える.
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="receiver">受け手</param>
		/// <param name="attacker">攻撃者</param>
		public void Damage(int damage, Attribute receiver, Attribute attacker)
		{
		}

		/// <summary>
		/// 逃げる.
		/// </summary>
		public void Escape()
		{
		}

		/// <summary>
		/// 拡大アニメーション.
		/// </summary>
		/// <param name="speed">拡大速度</param>
		/// <param name="destroy">演出後にこのオブジェクトを破棄するかどうか</param>
		/// <returns>制御</returns>
		protected virtual IEnumerator ScaleUpAnimation(float speed, bool destroy)
		{
			// t grows by deltaTime times speed, so speed 1 takes about one second and speed 2
			// about half a second.
			float t = 0.0f;
			var start = new Vector2(0.0f, 0.0f);
			var end = (Vector2)m_startScale;
			while(t < 1.0f)
			{
				t += Time.deltaTime * speed;
				// Assigning a Vector2 to localScale sets z to 0 for the whole animation.
				transform.localScale = Vector2.Lerp(start, end, t);
				yield return new WaitForEndOfFrame();
			}
			// t overshoots 1 on the last frame, so the exact end scale is set afterwards.
			transform.localScale = end;

			// 演出後にこのオブジェクトを破棄する
			if(destroy)
			{
				// Destroyed only after the final scale has been applied.
				Destroy(gameObject);
			}

			yield break;
		}

		/// <summary>
		/// 縮小アニメーション.
		/// </summary>
		/// <param name="speed">縮小速度</param>
		/// <param name="destroy">演出後にこのオブジェクトを破棄するかどうか</param>
		/// <returns>制御</returns>
		protected virtual IEnumerator ScaleDownAnimation(float speed, bool destroy)
		{
			float t = 0.0f;
			// Starts from the scale recorded in Start, not the current scale, so a cut-off grow
			// animation jumps to full size first.
			var start = (Vector2)m_startScale;
			var end = new Vector2(0.0f, 0.0f);
			while(t < 1.0f)
			{
				t += Time.deltaTime * speed;
				transform.localScale = Vector2.Lerp(start, end, t);
				yield return new WaitForEndOfFrame();
			}
			// Ends at zero scale, which the trigger code in subclasses treats as inactive.
			transform.localScale = end;

			// 演出後にこのオブジェクトを破棄する
			if(destroy)
			{
				Destroy(gameObject);
			}

			yield break;
		}
	}
}
