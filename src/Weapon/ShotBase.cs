/*
 * Holds the tunable settings shared by every weapon, builds and configures bullets and lasers, and
 * turns an aim mode into a firing angle. A weapon subclass overrides Fire to clear shotEndFlag and
 * start a coroutine that calls AimAngle and CreateBullet, then sets the flag again when its
 * volleys end. _Destroy waits on that flag before removing the object. InitBullet copies these
 * settings onto each bullet before it is spawned on the server, plus the shooter's abilities and
 * buffs when shotOwner is set.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon {
	public class ShotBase : NetworkBehaviour {
		public enum AimType {
			None,
			NearTarget,
			FarTarget,
			RandomTarget,
			LastTarget,
		}
		/// <summary>
		/// Used as the angle when aimType is None; in CalcAimAngle's degrees, the default 270
		/// points along negative y.
		/// </summary>
		[SerializeField] private float m_angle = 270; // 射撃角度.
		/// <summary>
		/// Spread in degrees: Shotgun and Slashing offset each bullet randomly by up to half of it
		/// on each side, while XWayShot spreads bullets evenly over all of it.
		/// </summary>
		[SerializeField] private float m_range = 45; // 射撃角度幅
		[SerializeField] private int m_shotCount = 10; // 1射撃における最大弾数
		[SerializeField] private float m_shotDelay = 0.2f; // 所定の弾数になるまでのディレイ
		[SerializeField] private int m_attack = 100; // 攻撃力
		[SerializeField] private float m_bulletSpeed = 6; // 弾の移動速度
		[SerializeField] private string m_bulletTag = "Bullet"; // 弾のタグ
		/// <summary>
		/// Number of volleys per Fire, each followed by shotDelay; SpeedUp instead scales its
		/// acceleration by it.
		/// </summary>
		[SerializeField] private int m_rapidCount = 1; // 連射回数
		[SerializeField] private float m_rad = 0.1f; // 発射する中心位置
		[SerializeField] private float m_shotDistance = 999.0f; // レーザーが進む距離
		[SerializeField] private float m_scale = 1.0f; // レーザーのスケール
		/// <summary>
		/// Multiplies attack in InitBullet; Awake resets it to 1, so a value set in the Inspector
		/// is replaced before any shot.
		/// </summary>
		[SerializeField] private float m_damageScale = 1.0f; // ダメージ倍率
		[SerializeField] private List<string> m_targetTags = new List<string>();
		[SerializeField] private bool m_penetration = false;
		[SerializeField] private float m_shotAngleShift = 0.0f;
		[SerializeField] private int m_reflectionCount = 0;
		[SerializeField] private AimType m_aimType = AimType.None;
		[SerializeField] StatusAilmentData	m_ailment;	// 発射する弾に状態異常を付与させる場合
		/// <summary>
		/// True while idle; a weapon's Fire clears it, and its coroutine sets it again after the
		/// last volley.
		/// </summary>
		private bool m_shotEndFlag = true; // 射撃が終了したか、弾を生成し終えたら終了する
		
		public Ball targetBall { get; set; }
		/// <summary>
		/// Shooter object, excluded from every target search so that a weapon does not aim at its
		/// own shooter.
		/// </summary>
		public GameObject shotOwnerObject { get; set; }
		/// <summary>
		/// When this is null, bullets keep their own ability, buff and character type values.
		/// </summary>
		public IActorInterface shotOwner { get; set; }

		public bool shotEndFlag {
			get { return m_shotEndFlag; } 
			set { m_shotEndFlag = value; } 
		}
		public AimType aimType {
			get { return m_aimType; }
			set { m_aimType = value; }
		}
		public StatusAilmentData ailment {
			get { return m_ailment; }
			set { m_ailment = value; }
		}
		public float shotAngleShift {
			get { return m_shotAngleShift; }
			set { m_shotAngleShift = value; }
		}
		public int reflectionCount {
			get { return m_reflectionCount; }
			set { m_reflectionCount = value; }
		}
		public float shotAngle {
			get { return m_angle; }
			set { m_angle = value; }
		}
		public float shotRange {
			get { return m_range; }
			set { m_range = value; }
		}
		public bool penetration {
			get { return m_penetration; }
			set { m_penetration = value; }
		}
		public int shotCount{
			get { return m_shotCount; }
			set { m_shotCount = value; } 
		}
		public float shotDelay{
			get { return m_shotDelay; }
			set { m_shotDelay = value; } 
		}
		public float damageScale {
			get { return m_damageScale; }
			set { m_damageScale = value; }
		}
		public int attack {
			get { return m_attack; }
			set { m_attack = value; }
		}
		public string bulletTag {
			get { return m_bulletTag; }
			set{ m_bulletTag = value; }
		}
		public float shotDistance {
			get { return m_shotDistance; }
			set { m_shotDistance = value; }
		}
		public List<string> targetTags {
			get { return m_targetTags; }
			set { m_targetTags = value; }
		}
		public float bulletSpeed {
			get { return m_bulletSpeed; }
			set { m_bulletSpeed = value; }
		}
		public float scale {
			get { return m_scale; }
			set { m_scale = value; }
		}
		public int rapidShotCount {
			get { return m_rapidCount; }
			set { m_rapidCount = value; }
		}
		public float shotRad {
			get { return m_rad; }
			set { m_rad = value; }
		}

		// Awakeメソッド
		protected virtual void Awake() {
			damageScale = 1.0f;
		}

		// 更新直前使用
		public virtual void Fire() {
			// 弾を発射する際の処理を記述する.
		}

		// 弾を生成し、射撃角度を引数angleに設定する
		protected Bullet CreateBullet(GameObject prefab) {
			return CreateBullet( prefab, Vector2.zero, 0.0f );
		}
		protected Bullet CreateBullet(GameObject prefab, Vector2 pos ) {
			return CreateBullet(prefab, pos, 0.0f);
		}
		/// <summary>
		/// The bullet is configured through InitBullet before the network spawn, so any values a
		/// caller sets on the returned bullet are applied after spawning.
		/// </summary>
		protected Bullet CreateBullet(GameObject prefab, Vector2 pos, float angle) {
			GameObject bulletObject = Instantiate(prefab, pos, Quaternion.Euler(0, 0, angle));
			Bullet bullet = bulletObject.GetComponent<Bullet>();
			InitBullet(bullet);
			if (NetworkServer.active)
			{
				NetworkServer.Spawn(bulletObject);
			}
			return bullet;
		}
		/// <summary>
		/// After InitBullet, this forces speed to 0 and limitDistance to 999, so bulletSpeed and
		/// shotDistance have no effect on lasers.
		/// </summary>
		protected GameObject CreateLaser(GameObject laserPrefab, int angle) {
			GameObject laserObject = Instantiate(laserPrefab);
			laserObject.transform.position = transform.position;
			laserObject.transform.rotation = Quaternion.Euler(0, 0, angle);
			LaserBullet laser = laserObject.GetComponent<LaserBullet>();
			InitBullet(laser);
			laser.flags[0] = true;
			laser.shotAngle = angle;
			laser.targetTags = new List<string>(targetTags);
			laser.tag = bulletTag;
			laser.speed = 0;
			laser.limitDistance = 999.0f;
			laser.laserScale = scale;
			laser.laserPrefab = laserPrefab;
			if (NetworkServer.active)
			{
				NetworkServer.Spawn(laserObject);
			}
			return laserObject;
		}
		/// <summary>
		/// Pass speedZeroCheck as false to keep a zero bulletSpeed instead of the 4.0 fallback.
		/// </summary>
		protected void InitBullet(Bullet bullet, bool speedZeroCheck = true) {
			bullet.speed = bulletSpeed;
			if (speedZeroCheck && bullet.speed == 0.0f) {
				bullet.speed = 4.0f;
			}
			// Truncated toward zero: attack 100 with damageScale 0.333 gives 33.
			bullet.attack = (int)(attack * damageScale);
			// The bullet gets its own copy, so later edits to targetTags do not reach bullets
			// already fired.
			bullet.targetTags = new List<string>(targetTags);
			bullet.tag = bulletTag;
			bullet.limitDistance = shotDistance;
			bullet.reflectionCount = reflectionCount;
			bullet.penetration = penetration;
			bullet.shotOwnerObject = shotOwnerObject;
			bullet.attackAilment.probability = ailment.probability;
			bullet.attackAilment.value       = ailment.value;
			bullet.attackAilment.turn        = ailment.turn;

			if (shotOwner != null) {
				bullet.ability1 = shotOwner.ability1;
				bullet.ability2 = shotOwner.ability2;
				bullet.gageAbility1 = shotOwner.gageAbility1;
				bullet.gageAbility2 = shotOwner.gageAbility2;
				bullet.gageSuccessFlag = shotOwner.gageSuccessFlag;
				bullet.attackBuf = shotOwner.attackBuf;
				bullet.characterType = shotOwner.characterType;
			}
		}

		// 近くのターゲットを照準とする
		protected float NearTargetAimAngle(List<string> targetTags, Vector2 shotPos) {
			float aimAngle = 90;
			foreach (string targetTag in targetTags) {
				List<GameObject> targets = new List<GameObject>(GameObject.FindGameObjectsWithTag(targetTag));
				targets.Remove(shotOwnerObject);
				if (targets.Count > 0) {
					GameObject target = null;
					float minDist = 9999;
					float dist = 0;
					for (int i = 0; i < targets.Count; i++) {
						dist = Mathf.Abs(Vector2.Distance(shotPos, targets[i].transform.position));
						if (dist < minDist) {
							minDist = dist;
							target = targets[i];
						}
					}
					aimAngle = CalcAimAngle(shotPos, target.transform.position);
				}
			}
			return aimAngle;
		}
		// 一番遠いターゲットを照準とする
		protected float FarTargetAimAngle(List<string> targetTags, Vector2 shotPos) {
			float aimAngle = 90;
			foreach (string targetTag in targetTags) {
				List<GameObject> targets = new List<GameObject>(GameObject.FindGameObjectsWithTag(targetTag));
				targets.Remove(shotOwnerObject);
				if (targets.Count > 0) {
					GameObject target = null;
					float maxDist = 0;
					float dist = 0;
					for (int i = 0; i < targets.Count; i++) {
						dist = Mathf.Abs(Vector2.Distance(shotPos, targets[i].transform.position));
						if (dist > maxDist) {
							maxDist = dist;
							target = targets[i];
						}
					}
					aimAngle = CalcAimAngle(shotPos, target.transform.position);
				}
			}
			return aimAngle;
		}
		// ターゲットの中からランダムで選択する
		protected float RandomTargetAimAngle(List<string> targetTags, Vector2 shotPos) {
			float aimAngle = 90.0f;
			List<GameObject> targets = new List<GameObject>();
			foreach (string targetTag in targetTags) {
				targets.AddRange(GameObject.FindGameObjectsWithTag(targetTag));
				targets.Remove(shotOwnerObject);
			}
			if (targets.Count > 0) {
				GameObject target = targets[Random.Range(0, targets.Count)];
				aimAngle = CalcAimAngle(shotPos, target.transform.position);
			}
			return aimAngle;
		}
		/// <summary>
		/// Returns degrees in the range -180..180, counterclockwise from +x: from (0,0) to (1,1)
		/// gives 45, and to (0,-2) gives -90.
		/// </summary>
		protected float CalcAimAngle(Vector2 pos, Vector2 targetPos) {
			float x = targetPos.x - pos.x;
			float y = targetPos.y - pos.y;
			return Mathf.Atan2(y,x) * Mathf.Rad2Deg;
		}
		// タイプに応じて狙う方向を決める
		protected float AimAngle(List<string> targetTags, Vector2 shotPos) {
			float aimAngle = 0;
			switch (aimType) {
			case AimType.None:
				aimAngle = shotAngle;
				break;
			case AimType.NearTarget:
				aimAngle = NearTargetAimAngle(targetTags, transform.position);
				break;
			case AimType.FarTarget:
				aimAngle = FarTargetAimAngle(targetTags, transform.position);
				break;
			case AimType.RandomTarget:
				aimAngle = RandomTargetAimAngle(targetTags, transform.position);
				break;
			case AimType.LastTarget:
				break;
			default :
				aimAngle = NearTargetAimAngle(targetTags, transform.position);
				break;
			}
			return aimAngle;
		}

		// 射撃が終了したら本ゲームオブジェクトを破棄する
		public IEnumerator _Destroy() {
			while (!m_shotEndFlag) { 
				yield return new WaitForEndOfFrame(); 
			}
			Destroy(gameObject);
			yield break;
		}
		#region UNet { void UNetVersion() } OnSerialize OnDeserialize

		void UNetVersion()
		{
		}

		/// <summary>
		/// Writes nothing and reports no change, so no ShotBase field is synchronized; subclasses
		/// chain to it, and OnDeserialize must read exactly what it writes.
		/// </summary>
		public override bool OnSerialize (NetworkWriter writer, bool forceAll)
		{
			bool __dirty = false;
			
			return __dirty;
		}
		
		public override void OnDeserialize (NetworkReader reader, bool initialState)
		{
		}

		#endregion
	}
}
