using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// アイテムベース.
	/// </summary>
	public class ItemBase : MonoBehaviour
	{
		/// <summary>
		/// アイテムレアリティ最大値.
		/// </summary>
		public const int MAX_RANK = 2;

		/// <summary>
		/// レアリティ0の大きさ.
		/// </summary>
		private const float RANK0_SCALE = 0.4f;

		/// <summary>
		/// レアリティ1の大きさ.
		/// </summary>
		private const float RANK1_SCALE = 0.8f;

		/// <summary>
		/// レアリティ2の大きさ.
		/// </summary>
		private const float RANK2_SCALE = 1.0f;

		/// <summary>
		/// アイテムの接触判定を得るオブジェクトのタグ一覧.
		/// </summary>
		[SerializeField]
		private List<string> m_targetTags = new List<string>();

		/// <summary>
		/// アイテムレアリティ.
		/// </summary>
		[SerializeField]
		private int m_rank;

		/// <summary>
		/// 食われたときの特殊エフェクト.
		/// </summary>
		[SerializeField]
		private GameObject m_getEffectPrefab;

		/// <summary>
		/// アイテムレアリティ.
		/// </summary>
		public int itemRank
		{
			get { return m_rank; }
			protected set { m_rank = value; }
		}

		/// <summary>
		/// アイテムを獲得できるオブジェクトのタグ.
		/// </summary>
		public List<string> targetTags
		{
			get { return m_targetTags; }
			set { m_targetTags = value; }
		}

		/// <summary>
		/// レアリティアップ処理までの経過ターン数.
		/// </summary>
		private int m_itemRankUpCount = 0;
		/// <summary>
		/// スケーリングアニメーションのコルーチン.
		/// </summary>
		private Coroutine m_scalingAnimation = null;

		/// <summary>
		/// 初期化処理.
		/// </summary>
		protected virtual void Start()
		{
			// サイズ変更用
			transform.localScale = Vector3.zero;

			// サイズをレアリティに合わせる.
			RankScale();
		}

		/// <summary>
		/// 初期化前の初期化処理.
		/// </summary>
		protected virtual void Awake()
		{
		}

		/// <summary>
		/// ターンアップデート処理.
		/// </summary>
		/// <returns>制御</returns>
		public virtual IEnumerator TurnUpdate()
		{
			// The first rank up comes on the fourth turn update. The count then restarts at 1, so
			// later rank ups come every third update.
			if(m_itemRankUpCount >= 3)
			{
				m_itemRankUpCount = 0;
				RankUp();
			}
			m_itemRankUpCount++;
			yield break;
		}

		/// <summary>
		/// 食べる.
		/// </summary>
		/// <param name="chara">食べるオブジェクトの主体</param>
		public virtual void Eat(CharacterBase chara)
		{
		}

		/// <summary>
		/// レアリティを上げる.
		/// </summary>
		public virtual void RankUp(int addRank = 1)
		{
			// レアリティ加算
			m_rank += addRank;
			// レアリティを範囲内に押し込める
			m_rank = Mathf.Clamp(m_rank, 0, MAX_RANK);

			// サイズをレアリティに合わせる.
			RankScale();
		}

		/// <summary>
		/// サイズをレアリティに合わせる.
		/// </summary>
		protected void RankScale()
		{
			// RankUp clamps rank to 0..MAX_RANK; any other value set directly falls back to the
			// rank 0 size.
			Vector3 rankScale = Vector3.zero;

			switch(itemRank)
			{
				case 0:
					rankScale = new Vector3(RANK0_SCALE, RANK0_SCALE, 1);
					break;
				case 1:
					rankScale = new Vector3(RANK1_SCALE, RANK1_SCALE, 1);
					break;
				case 2:
					rankScale = new Vector3(RANK2_SCALE, RANK2_SCALE, 1);
					break;
				default:
					rankScale = new Vector3(RANK0_SCALE, RANK0_SCALE, 1);
					break;
			}

			// サイズ変更アニメーション
			if(m_scalingAnimation != null)
			{
				// The earlier animation is stopped so the new one starts from the current scale.
				StopCoroutine(m_scalingAnimation);
			}
			m_scalingAnimation = StartCoroutine(_Scaling(rankScale));
		}

		/// <summary>
		/// スケーリングアニメーション.
		/// </summary>
		/// <param name="end">スケーリング後の状態</param>
		IEnumerator _Scaling(Vector3 end)
		{
			float t = 0.0f;
			// Starting from the current scale lets an interrupted animation carry on smoothly; in
			// Start this is zero.
			Vector3 start = transform.localScale;
			while(t < 1.0f)
			{
				// Takes about half a second.
				t += Time.deltaTime * 2.0f;
				transform.localScale = Vector3.Lerp(start, end, t);
				yield return new WaitForEndOfFrame();
			}
			transform.localScale = Vector3.Lerp(start, end, 1.0f);

			yield break;
		}

		/// <summary>
		/// コライダ接触時の処理.
		/// </summary>
		/// <param name="col">接触しているコライダ</param>
		protected virtual void OnTriggerStay2D(Collider2D col)
		{
			// 当たり判定を持つタグか
			foreach(var targetTag in targetTags)
			{
				if(col.gameObject.tag == targetTag)
				{
					// Objects with a target tag are expected to carry a CharacterBase component.
					var character = col.gameObject.GetComponent<CharacterBase>();

					// ロボットが非アクティブになっている場合は処理無し.
					if(!character.isActive)
					{
						// An inactive character is skipped and the remaining tags are still
						// checked.
						continue;
					}

					// アイテムの処理.
					Eat(character);

					// 食われたときの特殊エフェクト.
					if(m_getEffectPrefab)
					{
						Instantiate(m_getEffectPrefab, col.gameObject.transform, false);
					}

					// 食われたんでなくなる.
					Destroy(gameObject);

					// Destroy waits until the end of the frame, so the break stops one call from
					// eating twice.
					break;
				}
			}
		}
	}
}
