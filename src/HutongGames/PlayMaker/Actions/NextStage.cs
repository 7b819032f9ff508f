/*
 * Runs the transition into the next stage as one coroutine, then lets the state machine move on by
 * calling Finish. Leftover gimmicks, enemies and items are cleared, the stage manager's own
 * transition is awaited, and the next stage's enemies, weapons, weak points, gimmicks and healing
 * objects are built from GameMaster's level data under EnemyManager's object. That object is
 * raised to y=10 and slid down to y=0 with collisions off. The first time a boss is created, a
 * warning sequence runs and the music switches to the boss track. Last, the player is healed by
 * half of the missing life and random items are spawned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.BridavoUI;
using MelmeRa.GameStage;
using MelmeRa.Manager;
using MelmeRa.Weapon;
using MelmeRa.THStrike;

namespace HutongGames.PlayMaker.Actions
{
	public class NextStage : FsmStateAction
	{
        /// <summary>
        /// Values read from weaponData.bulletType; CreateWeapon sets penetration only for Normal
        /// and Penetration, so any other value keeps the prefab's own penetration setting.
        /// </summary>
        private enum BulletType
        {
            Normal,
            Penetration,
            NormalReflection,
            PenetrationReflection
        }

		/// <summary>
		/// Player character healed at the end of each transition; maxLifes[0] is used as its full
		/// life.
		/// </summary>
		public MelmeRa.Actor.CharacterBase m_playerLife;
		public FsmGameObject m_warningObject;
        public AudioSource m_bgm;
        /// <summary>
        /// Set by CreateStageActor when it instantiates a new boss, and cleared by _NextStage once
        /// the warning has played, so the warning runs once per new boss, not on every later stage
        /// where the same boss is reused.
        /// </summary>
        private bool m_vibrationFlag;


        public override void OnEnter()
		{
            // Finish is called only at the end of the coroutine, so the state stays active until
            // the whole transition is done.
            base.StartCoroutine(_NextStage());
		}

        private IEnumerator _NextStage()
        {
            StageManager stageMgr = StageManager.Instance;

            // Clearing happens before the stage manager's transition so nothing from the previous
            // stage is still alive when the new actors are created.
            GimmickManager.Instance.DestroyAllGimmicks();
            EnemyManager.Instance.DestroyAllEnemy();
            ItemManager.Instance.DestroyAll();

            // Set before CreateStageActor so the attribute multiplier for this level is already in
            // place when the new actors are built.
            GameMath.AttributePower = GameMaster.Instance.levelData.attributePower;

            // Waits for the stage manager's transition to end before any new actor is created.
            yield return StartCoroutine(stageMgr.NextStage());

            // Creates the actors under EnemyManager's object and leaves that object at y=10, which
            // is why the slide-down further on is needed to bring them into view.
            CreateStageActor();

            // The flag is true only when CreateStageActor has just created a new boss.
            if (m_vibrationFlag)
            {
                m_warningObject.Value.SetActive(true);
                m_vibrationFlag = false;
                m_bgm.Stop();
                GameAudioManager.Instance.warningSE.Play();
                // The camera shake must end before the warning object is hidden and the boss music
                // starts.
                yield return StartCoroutine(MainCamera.Instance.Vibration(0.01f, 0.05f, 45));
                m_warningObject.Value.SetActive(false);
                // bossBGM is an index into GameMaster.bgmList.
                m_bgm.clip = GameMaster.Instance.bgmList[GameMaster.Instance.levelData.bossBGM];
                m_bgm.Play();
            }

            // Collisions stay off while the enemies slide down and are turned back on only after
            // EnemyDownMove has placed them at y=0.
            EnemyManager.Instance.EnableCollisions(false);

            GameAudioManager.Instance.enemySpawnSE.Play();
            yield return EnemyDownMove(EnemyManager.Instance.gameObject);

            EnemyManager.Instance.EnableCollisions(true);

            // Heals half of the missing life with integer division: maxLifes[0]=100 and life=40
            // gives (100-40)/2=30, so life becomes 70; a gap of 61 also heals 30.
            int healLife = (m_playerLife.maxLifes[0] - m_playerLife.life) / 2;
            m_playerLife.life += healLife;
            GameUI.Instance.playerLifeGage.GageUpdate();
            GameUI.Instance.playerLifeGage.DamageGageUpdate();
            // The enemy gauges are refreshed here as well because the new stage's enemies were
            // created during this transition.
            LifeGageUpdate();

            ItemManager.Instance.RandomSpawn(20);

            Finish();
            yield break;
        }

        /// <summary>
        /// Builds the actors for GameMaster.stageIndex and then moves EnemyManager's object to
        /// y=10. When the index is past the last stage, only the boss is shown. Otherwise the
        /// stage's objects are created, the boss is added or moved into place, damage links are
        /// wired between enemies, and the index is advanced.
        /// </summary>
        private void CreateStageActor()
        {
            LevelFileData levelData = GameMaster.Instance.levelData;

            // Past the last stage: every regular enemy is removed and only the boss fight is set
            // up, at the origin.
            if (GameMaster.Instance.stageIndex >= levelData.stages.Count)
            {
                EnemyManager.Instance.DestroyAllEnemy();

                // A boss still held in EnemyManager.boss is reset and reused here instead of a new
                // one being created.
                if (EnemyManager.Instance.boss != null)
                {
                    EnemyManager.Instance.boss.transform.position = Vector2.zero;
                    EnemyManager.Instance.boss.gameObject.SetActive(true);
                    EnemyManager.Instance.boss.isEscape = false;
                    EnemyManager.Instance.boss.RestartAnimation();
                    EnemyManager.Instance.boss.ShowWeakPoint(false);
                }
                else
                {
                    // A new boss is created only when none exists; setting m_vibrationFlag makes
                    // _NextStage play the warning.
                    Enemy boss = CreateEnemy(levelData.boss, EnemyManager.Instance.gameObject.transform);
                    boss.gameObject.transform.position = Vector2.zero;
                    boss.setupPosition = Vector2.zero;
                    EnemyManager.Instance.boss = boss;
                    boss.isBoss = true;
                    m_vibrationFlag = true;
                    GameUI.Instance.speedClearCount = levelData.speedClearTurn.ToString();
                }

                // The return skips the stageIndex increment, so each later call lands in this
                // branch again.
                EnemyManager.Instance.gameObject.transform.position = new Vector3(0, 10, 0);

                return;
            }

            LevelFileData.Stage stageData = levelData.stages[GameMaster.Instance.stageIndex];
            foreach (LevelFileData.ObjectData obj in stageData.objects)
            {
                CreateEnemy(obj, EnemyManager.Instance.gameObject.transform);
            }

            // On the level's boss stage, the boss is created alongside that stage's regular
            // objects.
            if (levelData.bossStageIdx == GameMaster.Instance.stageIndex)
            {
                Enemy boss = CreateEnemy(levelData.boss, EnemyManager.Instance.gameObject.transform);
                boss.gameObject.transform.position = stageData.bossPosition;
                boss.setupPosition = stageData.bossPosition;
                EnemyManager.Instance.boss = boss;
                boss.isBoss = true;
                m_vibrationFlag = true;
                GameUI.Instance.speedClearCount = levelData.speedClearTurn.ToString();
            }

            // Covers both a boss created just above and one kept from an earlier stage: it is
            // placed at this stage's boss position, reactivated, and has its escape flag,
            // animation and weak points reset.
            if (EnemyManager.Instance.boss != null)
            {
                EnemyManager.Instance.boss.gameObject.transform.position = stageData.bossPosition;
                EnemyManager.Instance.boss.setupPosition = stageData.bossPosition;
                EnemyManager.Instance.boss.gameObject.SetActive(true);
                EnemyManager.Instance.boss.isEscape = false;
                EnemyManager.Instance.boss.RestartAnimation();
                EnemyManager.Instance.boss.ShowWeakPoint(false);
            }

            // Damage links: each GUID in an object's damageLink adds that enemy's GameObject to
            // the DamagePoint targets of the enemy built from the object; the lookups run after
            // every object exists so a link can point to any of them.
            var list = EnemyManager.Instance.GetEnemys(true);
            foreach (LevelFileData.ObjectData obj in stageData.objects)
            {
                foreach (var guid in obj.damageLink)
                {
                    var owner = list.Find((Enemy enemy) => { return enemy.GUID == obj.uniqueID; });
                    var target = list.Find((Enemy enemy) => { return enemy.GUID == guid; });

                    // A GUID that matches no listed enemy is linked to the boss when there is one.
                    if(EnemyManager.Instance.boss && target == null)
                    {
                        target = EnemyManager.Instance.boss;
                    }

                    if (target == null || owner == null)
                        continue;

                    // An owner without a DamagePoint has nothing to pass its damage on with, so
                    // the link is skipped.
                    var dp = owner.GetComponent<DamagePoint>();
                    if (dp)
                    {
                        dp.targets.Add(target.gameObject);
                    }
                }
            }

            // Advanced only on the regular path, so the next call builds the following stage.
            GameMaster.Instance.stageIndex++;

            EnemyManager.Instance.gameObject.transform.position = new Vector3(0, 10, 0);
        }

        /// <summary>
        /// Instantiates the prefab for one level object under parent and copies the level data onto
        /// its Enemy component: transform, identity, life segments, and one Pattern per pattern
        /// entry. Each Pattern holds the weapon, weak point, gimmick and healing objects it
        /// creates.
        /// </summary>
        private Enemy CreateEnemy(LevelFileData.ObjectData enemyData, Transform parent)
        {
            // The Enemys folder is the default; it is replaced only for objectType 1, which loads
            // from the Objects folder.
            GameObject enemyPrefab = Resources.Load<GameObject>("Prefab/Enemys/" + enemyData.id);

            switch (enemyData.objectType)
            {
                case ObjectType.Enemy:
                    enemyPrefab = Resources.Load<GameObject>("Prefab/Enemys/" + enemyData.id);
                    break;

                case 1:
                    enemyPrefab = Resources.Load<GameObject>("Prefab/Objects/" + enemyData.id);
                    break;
            }

            GameObject obj = GameObject.Instantiate(enemyPrefab);
            obj.transform.SetParent(parent, false);

            Enemy enemy = obj.GetComponent<Enemy>();

            DamagePoint damagePoint = obj.GetComponent<DamagePoint>();
            if (damagePoint)
            {
                damagePoint.damageScale = enemyData.damageScale;
            }

            enemy.characterID = enemyData.id;
            enemy.transform.position = enemyData.position;
            // flip negates only the x scale: scale 1.5 with flip gives (-1.5, 1.5, 1).
            enemy.transform.localScale = new Vector3(enemyData.scale * (enemyData.flip ? -1 : 1), enemyData.scale, 1f);
            enemy.actorTag = enemyData.tag;
            enemy.objectType = enemyData.objectType;
            enemy.key = enemyData.key;
            enemy.GUID = enemyData.uniqueID;
            obj.name = enemyData.name;
            enemy.setupPosition = enemyData.position;
            enemy.escapeTurn = enemyData.escapeTurn;
            enemy.enemyMaterial = (Enemy.EnemyMaterial)enemyData.enemyType;
            enemy.attack = enemyData.attack;
            // Copied into new lists so changes on this enemy don't alter the level data.
            enemy.angleList = new List<int>(enemyData.angleList);

            enemy.maxLifes = new List<int>();
            enemy.patternIndexList = new List<int>();
            // Total life is the sum of every life segment, and each segment's pattern index is
            // clamped to the patterns there are (0 when there are none). A sum below zero is
            // raised to 0.
            if (enemyData.lifes.Count > 0)
            {
                enemy.life = 0;
                for (int i = 0; i < enemyData.lifes.Count; i++)
                {
                    enemy.life += enemyData.lifes[i].life;
                    enemy.maxLifes.Add(enemyData.lifes[i].life);
                    // Clamp example: with 3 patterns, a segment pattern of 5 becomes 2 and one of
                    // -1 becomes 0. Two segments of 300 and 500 give life 800 and maxLifes [300,
                    // 500].
                    enemy.patternIndexList.Add(Mathf.Clamp(enemyData.lifes[i].pattern, 0, Mathf.Max(enemyData.patterns.Count - 1, 0)));
                }
                if (enemy.life < 0)
                {
                    enemy.life = 0;
                }
            }
            else
            {
                // With no life segments, 10000 is added to the prefab's existing life and recorded
                // as a single segment that uses pattern 0.
                enemy.life += 10000;
                enemy.maxLifes.Add(10000);
                enemy.patternIndexList.Add(0);
            }

            enemy.patternList = new List<Enemy.Pattern>();
            for (int i = 0; i < enemyData.patterns.Count; i++)
            {
                Enemy.Pattern pattern = new Enemy.Pattern();

                for (int j = 0; j < enemyData.patterns[i].weapons.Count; j++)
                {
                    var weps = enemyData.patterns[i].weapons;
                    pattern.weapons.Add(CreateWeapon("Weapon" + j, weps[j], obj.transform));
                }

                for (int j = 0; j < enemyData.patterns[i].weakPoints.Count; j++)
                {       
                    pattern.weakPoints.Add(CreateWeak("WeakPoint" + j, enemyData.patterns[i].weakPoints[j], obj.transform, obj));
                }

                pattern.movePoints = new List<LevelFileData.MovePoint>();
                for (int j = 0; j < enemyData.patterns[i].movePoints.Count; j++)
                {
                    // Move points are cloned so that changes made at runtime don't reach the
                    // shared level data.
                    pattern.movePoints.Add(enemyData.patterns[i].movePoints[j].Clone());
                }

                for (int j = 0; j < enemyData.patterns[i].gimmicks.Count; j++)
                {
                    // Gimmick triggers are stored in the same weapons list as the regular weapons.
                    pattern.weapons.Add(CreateGimmick("Gimmick" + j, enemyData.patterns[i].gimmicks[j], obj.transform));
                }

                for (int j = 0; j < enemyData.patterns[i].medicalDatas.Count; j++)
                {
                    var meds = enemyData.patterns[i].medicalDatas;
                    pattern.medicalDatas.Add(CreateMedical("Medical" + j, meds[j], obj.transform));
                }

                pattern.moveLoop = enemyData.patterns[i].moveLoop;
                pattern.moveLoopStartIndex = enemyData.patterns[i].moveLoopStartIndex;

                enemy.patternList.Add(pattern);
            }

            return enemy;
        }

        /// <summary>
        /// Creates an inactive weak point under parent whose DamagePoint passes damage to target,
        /// which is the enemy object that owns it.
        /// </summary>
        private DamagePoint CreateWeak(string objName, LevelFileData.WeakPoint weakData, Transform parent, GameObject target)
        {
            GameObject weakPointPrefab = Resources.Load<GameObject>("Prefab/Game/WeakPoint");
            GameObject weakPoint = GameObject.Instantiate(weakPointPrefab, parent, false);

            DamagePoint dp = weakPoint.GetComponent<DamagePoint>();
            dp.damageScale = weakData.damageScale;
            dp.targets.Add(target);
            // Dividing by the parent's x scale keeps the world offset as authored: with parent
            // scale 2, an offset of (1,0) becomes local (0.5,0). Scale 0.8/2=0.4 gives a world
            // size of 0.8. With a flipped parent of scale -2, both divisions change sign, so the
            // result is the same.
            weakPoint.transform.localPosition = weakData.position * (1f / parent.localScale.x);

            float scale = 0.8f / parent.localScale.x;

            weakPoint.transform.localScale = new Vector3(scale, scale, 1f);
            weakPoint.SetActive(false);

            return dp;
        }

        /// <summary>
        /// Builds a healing or buff object under parent from the Medical prefab; when that prefab
        /// can't be loaded, returns null after logging a warning.
        /// </summary>
        private EnemyTrigger CreateMedical(string objName, LevelFileData.MedicalData medicalData, Transform parent)
        {
            GameObject medicalPrefab = Resources.Load<GameObject>("Prefab/EnemyWeapons/Medical");
            if (medicalPrefab == null)
            {
                Debug.LogWarning("治療orバフの作成に失敗");
                return null;
            }

            GameObject medicalObj = GameObject.Instantiate(medicalPrefab, parent, false);
            medicalObj.transform.localPosition = medicalData.position * (1f / parent.localScale.x);

            EnemyMedical shot = medicalObj.GetComponent<EnemyMedical>();
            EnemyTrigger trigger = medicalObj.GetComponent<EnemyTrigger>();

            shot.healing = medicalData.healing;
            shot.attackUp = medicalData.attackUp;
            shot.defenseUp = medicalData.defenseUp;
            shot.bufTurn = medicalData.lifeTurn;
            // Unlike weapons, these shot settings are fixed: one shot, at range and scale 1.
            shot.scale = 1f;
            shot.shotRange = 1f;
            shot.shotCount = 1;
            shot.rapidShotCount = 1;
            // The owner is the enemy the object hangs under; targets are limited to the single tag
            // given in the data.
            shot.shotOwner = parent.GetComponent<IActorInterface>();
            shot.shotOwnerObject = parent.gameObject;
            shot.targetTags = new List<string>();
            shot.targetTags.Add(medicalData.targetTag);
            shot.random = medicalData.random;
            shot.randomCount = medicalData.randomCount;
            shot.resuscitation = medicalData.resuscitation;
            trigger.firstTurn = medicalData.firstTurn;
            trigger.turn = medicalData.turn;
            trigger.shot = shot;
            trigger.oneTime = medicalData.oneTime;
            trigger.turnCounter.positionOffset = medicalData.counterPosition;

            return trigger;
        }

        /// <summary>
        /// Builds a trap gimmick under parent. The prefab path uses the gimmick id plus the
        /// attribute name, and falls back to the gimmick's None variant; when neither loads,
        /// returns null after logging a warning.
        /// </summary>
        private EnemyTrigger CreateGimmick(string objName, LevelFileData.GimmickData gimmickData, Transform parent)
        {
            GameObject gimmickPrefab = Resources.Load<GameObject>("Prefab/Gimmicks/" + gimmickData.id + "/" + ((MelmeRa.THStrike.Attribute)gimmickData.attribute).ToString());
            if (gimmickPrefab == null)
            {
                gimmickPrefab = Resources.Load<GameObject>("Prefab/Gimmicks/" + gimmickData.id + "/" + "None");
                if (gimmickPrefab == null)
                {
                    Debug.LogWarning("ギミックの作成に失敗しました");
                    return null;
                }
            }

            GameObject gimmickObj = GameObject.Instantiate(gimmickPrefab, parent, false);
            EnemyTrigger trigger = gimmickObj.GetComponent<EnemyTrigger>();
            TrapWeapon shot = gimmickObj.GetComponent<TrapWeapon>();

            shot.lifeTurn = gimmickData.lifeTurn;
            shot.transform.localPosition = gimmickData.position * (1f / parent.localScale.x);
            shot.attack = gimmickData.attack;
            shot.randomSettingCount = gimmickData.randomSettingCount;
            shot.settingType = (TrapWeapon.SettingType)gimmickData.settingType;

            foreach (var prop in gimmickData.gimmickProps)
            {
                // Each gimmick prop becomes one placement setting and is appended to the prefab's
                // existing settings list.
                shot.settings.Add(new TrapWeapon.SettingData() {
                    position = prop.setupPosition,
                    size = prop.size,
                    angle = prop.angle,
                    isChild = prop.isChild,
                    syncToOwnerLife = prop.syncToOwnerLife,
                });
            }

            // A gimmick with lifeTurn 0 always fires only once, whatever oneTime says in the data.
            if (gimmickData.lifeTurn == 0)
            {
                trigger.oneTime = true;
            }
            else
            {
                trigger.oneTime = gimmickData.oneTime;
            }
            trigger.shot = shot;
            trigger.firstTurn = gimmickData.firstTurn;
            trigger.turn = gimmickData.turn;
            trigger.shot.shotOwnerObject = parent.gameObject;
            trigger.turnCounter.positionOffset = gimmickData.counterPosition;

            return trigger;
        }

        /// <summary>
        /// Builds one enemy weapon under parent. Scale and the ailment or buff flags come from the
        /// MasterDB row for weaponData.id; everything else comes from the level data. The prefab is
        /// looked up by the row's Tag and the attribute name, with the None variant as fallback;
        /// when neither loads, returns null after logging a warning.
        /// </summary>
        private EnemyTrigger CreateWeapon(string objName, LevelFileData.WeaponData weaponData, Transform parent)
        {
            EnemyWeaponTable enemyWeaponData = MasterDB.Instance.GetEnemyWeapon(weaponData.id);

            GameObject weaponPrefab = Resources.Load<GameObject>("Prefab/EnemyWeapons/" + enemyWeaponData.Tag + "/" + ((MelmeRa.THStrike.Attribute)weaponData.attribute).ToString());
            if (weaponPrefab == null)
            {
                weaponPrefab = Resources.Load<GameObject>("Prefab/EnemyWeapons/" + enemyWeaponData.Tag + "/" + "None");
                if (weaponPrefab == null)
                {
                    Debug.LogWarning("敵武装の作成に失敗");
                    return null;
                }
            }

            GameObject weaponObj = GameObject.Instantiate(weaponPrefab, parent, false);
            weaponObj.transform.localPosition = weaponData.position * (1f / parent.localScale.x);
            ShotBase shot = weaponObj.GetComponent<ShotBase>();
            EnemyTrigger trigger = weaponObj.GetComponent<EnemyTrigger>();
            switch((BulletType)weaponData.bulletType)
            {
                case BulletType.Normal:
                    shot.penetration = false;
                    break;

                case BulletType.Penetration:
                    shot.penetration = true;
                    break;
            }

            shot.shotDistance = weaponData.distance;
            shot.shotAngleShift = weaponData.shotRotation;
            shot.shotDelay = weaponData.shotDelay;
            shot.aimType = (ShotBase.AimType)weaponData.aimType;
            shot.scale = enemyWeaponData.Scale;
            shot.shotRange = weaponData.range;
            shot.shotCount = weaponData.bulletCount;
            shot.rapidShotCount = weaponData.shotCount;
            shot.shotRad = weaponData.rad;
            shot.shotAngle = weaponData.shotAngle;
            shot.attack = weaponData.attack;
            shot.bulletSpeed = weaponData.bulletSpeed;
            // When a row has both Ailment and Buffer set, the buff values are written last and
            // win, with probability fixed at 100.
            if (enemyWeaponData.Ailment)
            {
                shot.ailment.probability = weaponData.ailmentProbability;
                shot.ailment.turn = weaponData.ailmentTurn;
                shot.ailment.value = weaponData.ailmentAttack;
            }
            if (enemyWeaponData.Buffer)
            {
                shot.ailment.probability = 100;
                shot.ailment.turn = weaponData.buffTurn;
                shot.ailment.value = weaponData.buffValue;
            }
            shot.shotOwner = parent.GetComponent<IActorInterface>();
            shot.shotOwnerObject = parent.gameObject;
            shot.targetTags = new List<string>();
            shot.reflectionCount = weaponData.reflectionCount;
            // target 0 hits players, 1 hits enemies and 2 hits both; any other value leaves
            // targetTags empty.
            switch (weaponData.target)
            {
                case 0:
                    shot.targetTags.Add("Player");
                    break;

                case 1:
                    shot.targetTags.Add("Enemy");
                    break;

                case 2:
                    shot.targetTags.Add("Player");
                    shot.targetTags.Add("Enemy");
                    break;
            }
            trigger.firstTurn = weaponData.firstTurn;
            trigger.turn = weaponData.turn;
            trigger.shot = shot;
            trigger.oneTime = weaponData.oneTime;
            trigger.triggerType = (EnemyTrigger.TriggerType)weaponData.shotType;
            trigger.turnCounter.positionOffset = weaponData.counterPosition;

            return trigger;
        }

        /// <summary>
        /// Slides obj from y=10 to y=0 over about 0.67 seconds, because t grows 1.5 per second: at
        /// t=0.5, y=5.
        /// </summary>
        private IEnumerator EnemyDownMove(GameObject obj)
        {
            float t = 0f;
            Transform trans = obj.transform;

            while (true)
            {
                Vector3 pos = trans.position;
                t += Time.deltaTime * 1.5f;
                if (t >= 1f)
                {
                    t = 1f;
                    pos.y = Mathf.Lerp(10, 0, 1);
                    trans.position = pos;
                    break;
                }
                pos.y = Mathf.Lerp(10, 0, t);
                trans.position = pos;

                yield return new WaitForEndOfFrame();
            }

            yield break;
        }

        /// <summary>
        /// Refreshes the damage gauge of every enemy listed by EnemyManager and of the boss,
        /// skipping null entries and enemies that have no gauge.
        /// </summary>
        private void LifeGageUpdate()
        {
            var list = EnemyManager.Instance.GetEnemys(true);
            foreach (Enemy enemy in list)
            {
                if (enemy == null)
                {
                    continue;
                }
                if (enemy.lifeGage)
                {
                    enemy.lifeGage.DamageGageUpdate();
                }
            }

            if (EnemyManager.Instance.boss != null && EnemyManager.Instance.boss.lifeGage)
            {
                EnemyManager.Instance.boss.lifeGage.DamageGageUpdate();
            }
        }
	}
}
