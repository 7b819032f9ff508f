/*
 * Drives a networked projectile that moves each frame along a unit direction at its speed. It is
 * destroyed once it leaves a box around the world origin or has travelled limitDistance from where
 * it started. A trigger hit on a target-tagged object other than the shooter damages it through
 * DamagePoint and passes on the status ailment; the bullet is then destroyed unless it penetrates.
 * Wall hits reflect the bullet up to reflectionCount times. A static counter tracks live bullets,
 * and subclasses can pick the nearest, farthest or a random target by tag.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace MelmeRa.Actor {
	public class Bullet : NetworkBehaviour,IActorInterface {

		/// <summary>
		/// Set on quit so that objects destroyed during teardown do not change the live bullet
		/// count.
		/// </summary>
		bool m_appQuit;

		protected Vector2 m_startPosition;

		protected Vector2 m_dir;
		protected float m_rotate;
		protected float m_shotAngle;
		/// <summary>
		/// Counts the walls already bounced off; it is compared against the reflectionCount limit.
		/// </summary>
		protected int m_reflectionCount;
		/// <summary>
		/// Incremented in Awake and decremented in OnDestroy, except while the application is
		/// quitting.
		/// </summary>
		static int g_bulletCount = 0;


		[SerializeField]float m_defenseBuf = 0.0f;
		[SerializeField]float m_attackBuf = 0.0f;
		/// <summary>
		/// Half-extents of the allowed area, centred on the origin: with (4, 6) the bullet is
		/// destroyed once x leaves -4..4 or y leaves -6..6.
		/// </summary>
		[SerializeField]protected Vector2 m_range = new Vector2(4.0f, 6.0f);
		[SerializeField]protected bool m_autoDestroy = true;
		[SerializeField]List<string> m_targetTags = new List<string>();
		[SerializeField]protected MelmeRa.THStrike.SE_LIST m_hitSE = MelmeRa.THStrike.SE_LIST.BulletHit;
		[SerializeField]protected MelmeRa.THStrike.Attribute m_attribute = THStrike.Attribute.None;
		[SerializeField]THStrike.AbilityData m_ability1 = new THStrike.AbilityData();
		[SerializeField]THStrike.AbilityData m_ability2 = new THStrike.AbilityData();
		[SerializeField]THStrike.AbilityData m_gageAbility1 = new THStrike.AbilityData ();
		[SerializeField]THStrike.AbilityData m_gageAbility2 = new THStrike.AbilityData ();
		[SerializeField]protected string m_wallTag = "Wall";
		[SerializeField]protected float m_rotationSpeed = 0.0f;
		[SerializeField]THStrike.StatusAilmentData m_attackAilment = new THStrike.StatusAilmentData();
		[SerializeField]protected GameObject m_hitEffectPrefab = null;

		public Vector2 destroyRange { get { return m_range; } set { m_range = value; } }
		/// <summary>
		/// Defaults to 0, and the first Update measures a distance of 0 from the start position. It
		/// must therefore be set positive before then, or the bullet is destroyed at once.
		/// </summary>
		public float limitDistance { get; set; }
		public int life { get; set; }
		public string actorTag { get; set; }
		public THStrike.StatusAilmentData attackAilment { get { return m_attackAilment; } set { m_attackAilment = value; } }
		public THStrike.AbilityData ability1 { get { return m_ability1; } set { m_ability1 = value; } }	
		public THStrike.AbilityData ability2 { get { return m_ability2; } set { m_ability2 = value; } }
		public THStrike.AbilityData gageAbility1 { get { return m_gageAbility1; } set { m_gageAbility1 = value; } }
		public THStrike.AbilityData gageAbility2 { get { return m_gageAbility2; } set { m_gageAbility2 = value; } }
		public float defenseBuf { get { return m_defenseBuf; } set { m_defenseBuf = value; } }	
		public float attackBuf { get { return m_attackBuf; } set { m_attackBuf = value; } }
		public bool gageSuccessFlag { get; set; }
		public THStrike.CharacterType characterType { get; set; }
		public THStrike.CharacterType lastDamageEnemyType { get; set; }

		public BitArray flags { get; set; }
		public List<string> targetTags { get { return m_targetTags; } set { m_targetTags = value; } }
		public float speed { get; set; }
		public int attack { get; set; }
		public int reflectionCount { get; set; }
		public THStrike.Attribute attribute {get { return m_attribute; } set { m_attribute = value;}}
		public GameObject shotOwnerObject { get; set; }

		/// <summary>
		/// The setter builds the unit direction and stores the angle normalised through Atan2, so
		/// 270 gives direction (0, -1) and reads back as -90.
		/// </summary>
		public float shotAngle { 
			get { return m_shotAngle; }
			set {
				m_dir.x = Mathf.Cos (value * Mathf.Deg2Rad);
				m_dir.y = Mathf.Sin (value * Mathf.Deg2Rad);
				m_shotAngle = Mathf.Atan2 (m_dir.y, m_dir.x) * Mathf.Rad2Deg;		
			} 
		}

		/// <summary>
		/// Reads bit 0 of flags, which exists only after Awake has run.
		/// </summary>
		public bool penetration { get { return flags[(int)Flags.Penetration]; } set { flags [(int)Flags.Penetration] = value; } }
		public float rotateSpeed { get { return m_rotationSpeed; } set { m_rotationSpeed = value; } }
		public static int bulletCount { get { return g_bulletCount; } }
		public enum Flags
		{
			Penetration	= 0,
		};

		protected virtual void Awake()
		{
			attackBuf = 0;
			defenseBuf = 0;
			g_bulletCount++;

			flags = new BitArray (2);
			flags.SetAll (false);
		}

		protected virtual void Start () 
		{
			m_startPosition = this.transform.position;
		}

		void OnApplicationQuit()
		{
			m_appQuit = true;
		}

		void OnDestroy () 
		{
			if(!m_appQuit)
				g_bulletCount--;
		}

		/// <summary>
		/// Bounds are tested on the next position but the distance limit on the current one.
		/// Destroy takes effect at the end of the frame, so the rest of this method still moves and
		/// rotates the object.
		/// </summary>
		protected virtual void Update () 
		{
			Vector2 currentPos = this.transform.position;
			float tmp = speed * Time.deltaTime;
			currentPos.x += m_dir.x * tmp;
			currentPos.y += m_dir.y * tmp;

			if (m_autoDestroy) {
				if (currentPos.x > m_range.x) {
					Destroy (this.gameObject);
				} else if (currentPos.x < -m_range.x) {
					Destroy (this.gameObject);
				}

				if (currentPos.y > m_range.y) {
					Destroy (this.gameObject);
				} else if (currentPos.y < -m_range.y) {
					Destroy (this.gameObject);
				}
			}

			float distance = Mathf.Abs( Vector2.Distance ( m_startPosition, this.transform.position ) );
			if (distance >= this.limitDistance)
				Destroy (this.gameObject);

			this.transform.position = currentPos;
			this.transform.rotation = Quaternion.Euler (0, 0, shotAngle + m_rotate);
			m_rotate += Time.deltaTime * m_rotationSpeed;
			// Wraps once the spin reaches 360, so 362 becomes 2; the spin only adds to the drawn
			// rotation and never changes m_dir.
			if (360 - m_rotate <= 0) {
				m_rotate = m_rotate - 360;
			}
		}

		protected virtual void OnTriggerEnter2D( Collider2D col )
		{

			//オンライン対戦時の当たり判定はサーバ側のみ行う
			if( SingletonMonoBehaviour<GameMaster>.Instance.isMultiPlay && !isServer )
				return;

			// Every matching tag entry is handled, so a tag listed twice damages the same object
			// twice.
			foreach (string tag in targetTags) {

				if (col.gameObject.tag == tag) {

					//弾が当たったオブジェが自分だったらダメージを与えないようにスルーする
					if (col.gameObject == shotOwnerObject) {
						continue;
					}

					//弾の当たり判定SE
					SingletonMonoBehaviour<GameAudioManager>.Instance.bulletHitSE.Play ();

					//Damage
					DamagePoint dp = col.gameObject.GetComponent<DamagePoint> ();
					dp.Damage (this.attack, this);

					//Attack Ailment

					foreach (GameObject go in dp.targets) {
						// Every object that DamagePoint lists as a target gets the bullet's
						// ailment, and so does the receiving character if one is set.
						go.GetComponent<IActorInterface> ().GrantStatusAilment (this.attackAilment);
					}

					//Attack Status Ailment
					if (dp.receiveCharacter) {
						dp.receiveCharacter.gameObject.GetComponent<IActorInterface> ().GrantStatusAilment (this.attackAilment);
					}

					// Destroy is deferred, so the hit effect below still spawns and the tag loop
					// goes on.
					if (!flags [(int)Flags.Penetration]) {
						Destroy (this.gameObject);
					}

					if (m_hitEffectPrefab != null) {
						Instantiate (m_hitEffectPrefab,transform.position,Quaternion.identity);
					}
				}
			}

			//Wallタグ以外では反射しない
			if (col.gameObject.tag == m_wallTag && m_reflectionCount < reflectionCount) {

				// Reflection happens only while the bounce count is under reflectionCount; after
				// that the bullet keeps its direction through walls.
				m_reflectionCount += 1; //反射回数を増やす

				Wall wall = col.gameObject.GetComponent<Wall>();
				m_dir = Vector3.Reflect(m_dir.normalized, wall.normal);

				// The angle is recomputed directly from the reflected m_dir and does not go
				// through the shotAngle setter.
				m_shotAngle = Mathf.Atan2 (m_dir.y, m_dir.x) * Mathf.Rad2Deg;
			}
		}

		/// <summary>
		/// Returns the angle in degrees from the bullet to targetPos, in the form shotAngle takes;
		/// a target straight above gives 90.
		/// </summary>
		public float CalcAimAngle( Vector2 targetPos )
		{
			float x = targetPos.x - this.transform.position.x;
			float y = targetPos.y - this.transform.position.y;
			return Mathf.Atan2 (y, x) * Mathf.Rad2Deg;
		}

		public IEnumerator TurnUpdate()
		{
			yield break;
		}

		//敵キャラの検索
		//ターゲットタグ以外は含まない
		protected GameObject NearTarget()
		{
			// Collects every object with any target tag, drops the shooter and keeps the closest.
			// Objects 9999 or more away are never chosen, and null comes back if none qualify.
			List<GameObject> enemyList = new List<GameObject> ();
			GameObject nearTarget = null;
			float minDistance = 9999;	//距離の初期値
			float distance = 0;

			foreach (string tag in targetTags) {
				enemyList.AddRange ( GameObject.FindGameObjectsWithTag(tag) );
			}
			enemyList.Remove (shotOwnerObject);
			for(int i = 0; i < enemyList.Count; i++)
			{
				//nullチェック
				if (enemyList [i] != null) {

					//距離を計算する
					distance = Mathf.Abs( Vector2.Distance ( transform.position, enemyList[i].transform.position ) );
					if (distance < minDistance) {
						minDistance = distance;
						nearTarget = enemyList [i];
					}
				}
			}
			return nearTarget;
		}

		//一番遠い敵キャラの検索
		//ターゲットタグ以外は含まない
		protected GameObject FarTarget()
		{
			// Gathers objects the same way as NearTarget but keeps the largest distance; an object
			// at distance 0 is never chosen because the comparison is strict.
			GameObject farTarget = null;
			float maxDistance = 0;	//距離の初期値
			float distance = 0;
			List<GameObject> enemyList = new List<GameObject> ();

			foreach (string tag in targetTags) {
				enemyList.AddRange ( GameObject.FindGameObjectsWithTag(tag) );
			}
			enemyList.Remove (shotOwnerObject);
			for(int i = 0; i < enemyList.Count; i++)
			{
				//nullチェック
				if (enemyList [i] != null) {

					//距離を計算する
					distance = Mathf.Abs( Vector2.Distance ( transform.position, enemyList[i].transform.position ) );
					if (distance > maxDistance) {
						maxDistance = distance;
						farTarget = enemyList [i];
					}
				}
			}
			return farTarget;
		}

		//ランダムに敵キャラを返す
		//ターゲットタグ以外は含まない
		protected GameObject RandomTarget()
		{
			List<GameObject> enemyList = new List<GameObject> ();

			foreach (string tag in targetTags) {
				enemyList.AddRange ( GameObject.FindGameObjectsWithTag(tag) );
			}

			enemyList.Remove (shotOwnerObject);

			if (enemyList.Count == 0) return null;

			// The integer form of Random.Range excludes its upper bound, so any index from 0 to
			// Count-1 can be picked.
			return enemyList [Random.Range (0, enemyList.Count)];

		}

		/// <summary>
		/// Bullets ignore healing, status ailments, damage and escape requests.
		/// </summary>
		public void Healing(int heal){}
		public void GrantStatusAilment(THStrike.StatusAilmentData ailment){}
		public void Damage(int damage, IActorInterface attacker, ref bool killer){}
		public void Damage(int damage, IActorInterface receiver, IActorInterface attacker, ref bool killer){}
		public void Damage (int damage, THStrike.Attribute attacker){}
		public void Damage (int damage, THStrike.Attribute receiver, THStrike.Attribute attacker){}

		public void Escape(){}

	}
}
