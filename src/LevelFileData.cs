/*
 * Holds one editable level as a serializable tree. The tree has level metadata and settings, item
 * toggles, a list of stages with their objects, and a separate boss object. Each object carries
 * life entries and patterns, and each pattern lists weapons, move points, gimmicks, medical data
 * and weak points. Constructors give new instances fresh GUIDs and one default entry per list, and
 * Clone copies the whole tree so edits to a copy leave the source untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MelmeRa {
    [System.Serializable]
    public class LevelFileData {
        public int version = 1;
        public string areaTag = "幻想郷";
        public string title = "無題";
        public string userName = "作者名";
        public string comment = string.Empty;
        public string dateTime = string.Empty;

        public int stageBGM;

        public int sort = 0;

        public int bossBGM = 1;
        public int difficulty = 1;

        public int maxRank = 6;

        public int stageID = 0;

        public int bossStageIdx = 5;
        public int speedClearTurn = 20;

        public string GUID;

        public string bgmPath;
        public string bossBgmPath;

        public float attributePower = 1f;

        public bool editLock;

        public string userID = string.Empty;

        public List<string> conditions = new List<string>();
        public StageItemData stageItem = new StageItemData();
        public List<Stage> stages = new List<Stage>();
        /// <summary>
        /// The boss sits outside stages, so Clone must copy it separately from the stage list.
        /// </summary>
        public ObjectData boss = new ObjectData { name = "Boss", tag = "Boss" };

        /// <summary>
        /// dateTime comes from ToShortDateString, so its format follows the current culture at
        /// creation time. Each new level gets a fresh GUID and exactly one empty Stage.
        /// </summary>
        public LevelFileData() {
            dateTime = System.DateTime.Now.ToShortDateString();
            GUID = Guid.NewGuid().ToString();
            stages.Add(new Stage());
        }

        /// <summary>
        /// MemberwiseClone copies every value and string field, including GUID, so the clone keeps
        /// the source's identifier. Each list and nested object is then replaced with its own copy,
        /// so nothing mutable is shared.
        /// </summary>
        public LevelFileData Clone() {
            LevelFileData clone = (LevelFileData)this.MemberwiseClone();
            clone.stageItem = stageItem.Clone();
            clone.stages = new List<Stage>();
            for (int i = 0; i < stages.Count; i++) {
                clone.stages.Add(stages[i].Clone());
            }
            clone.boss = boss.Clone();
            // The list is copied but not its strings; strings are immutable, so sharing them is
            // enough.
            clone.conditions = new List<string>(conditions);
            return clone;
        }

        [System.Serializable]
        public class Stage {
            public List<ObjectData> objects = new List<ObjectData>();
            public Vector2 bossPosition = new Vector2();

            /// <summary>
            /// Each object is copied through ObjectData.Clone. bossPosition is a Vector2 struct, so
            /// MemberwiseClone already duplicates it.
            /// </summary>
            public Stage Clone() {
                Stage clone = (Stage)this.MemberwiseClone();
                clone.objects = new List<ObjectData>();
                for (int i = 0; i < objects.Count; i++) {
                    clone.objects.Add(objects[i].Clone());
                }
                return clone;
            }
        }

        [System.Serializable]
        public class ObjectData {
            public string tag = "Tag";
            public string name = "Object";
            public string uniqueID = string.Empty;
            public int objectType;
            public int id;
            public Vector2 position;
            public bool flip;

            public bool key = true;

            public int escapeTurn = 0;

            public int enemyType;

            public float scale = 1f;
            public float damageScale = 1f;

            public bool foldout = true;

            public int attack = 1000;

            public List<Life> lifes = new List<Life>();

            public List<Pattern> patterns = new List<Pattern>();

            public List<string> damageLink = new List<string>();

            public List<int> angleList = new List<int>();

            /// <summary>
            /// Every new object gets a fresh uniqueID and starts with one Life, one Pattern and a
            /// single angle of 0, so index 0 of each of these lists exists by default.
            /// </summary>
            public ObjectData() {
                uniqueID = Guid.NewGuid().ToString();
                lifes.Add(new Life());
                patterns.Add(new Pattern());
                angleList.Add(0);
            }

            /// <summary>
            /// Clone does not run the constructor, so a cloned object keeps the source's uniqueID
            /// and does not gain the default entries.
            /// </summary>
            public ObjectData Clone() {
                ObjectData clone = (ObjectData)this.MemberwiseClone();
                clone.lifes = new List<Life>();
                for (int i = 0; i < lifes.Count; i++) {
                    clone.lifes.Add(lifes[i].Clone());
                }
                clone.patterns = new List<Pattern>();
                for (int i = 0; i < patterns.Count; i++) {
                    clone.patterns.Add(patterns[i].Clone());
                }
                // damageLink and angleList hold only strings and ints, so new lists over the same
                // items make a full copy.
                clone.damageLink = new List<string>(damageLink);
                clone.angleList = new List<int>(angleList);
                return clone;
            }
        }

        [System.Serializable]
        public class Pattern {
            public bool moveLoop = true;
            public int moveLoopStartIndex;

            public List<WeaponData> weapons = new List<WeaponData>();

            public List<MovePoint> movePoints = new List<MovePoint>();

            public List<GimmickData> gimmicks = new List<GimmickData>();

            public List<MedicalData> medicalDatas = new List<MedicalData>();
            public List<WeakPoint> weakPoints = new List<WeakPoint>();

            /// <summary>
            /// Each of the five lists is rebuilt element by element. A list field left out of this
            /// method would be shared between the source and the clone.
            /// </summary>
            public Pattern Clone() {
                Pattern clone = (Pattern)this.MemberwiseClone();
                clone.weapons = new List<WeaponData>();
                for (int i = 0; i < weapons.Count; i++) {
                    clone.weapons.Add(weapons[i].Clone());
                }
                clone.movePoints = new List<MovePoint>();
                for (int i = 0; i < movePoints.Count; i++) {
                    clone.movePoints.Add(movePoints[i].Clone());
                }
                clone.gimmicks = new List<GimmickData>();
                for (int i = 0; i < gimmicks.Count; i++) {
                    clone.gimmicks.Add(gimmicks[i].Clone());
                }
                clone.weakPoints = new List<WeakPoint>();
                for (int i = 0; i < weakPoints.Count; i++) {
                    clone.weakPoints.Add(weakPoints[i].Clone());
                }
                clone.medicalDatas = new List<MedicalData>();
                for (int i = 0; i < medicalDatas.Count; i++) {
                    clone.medicalDatas.Add(medicalDatas[i].Clone());
                }
                return clone;
            }
        }

        [System.Serializable]
        public class Life {
            public int pattern;
            public int life = 10000;

            /// <summary>
            /// All fields are ints, so MemberwiseClone alone yields an independent copy.
            /// </summary>
            public Life Clone() {
                Life clone = (Life)this.MemberwiseClone();
                return clone;
            }
        }

        [System.Serializable]
        public class WeaponData {
            public int id;
            public int attribute;

            public bool oneTime;

            public bool foldout = true;

            public int attack = 100;

            public int shotRotation;

            public int firstTurn = 1;
            public int turn = 1;

            public int bulletType;

            public int shotAngle = 270;

            public float bulletSpeed = 4;
            public int bulletCount = 1;

            public Vector2 position = new Vector2();

            public Vector2 counterPosition = new Vector2();

            public float range = 360;

            public float shotDelay = 0.1f;
            public int shotCount = 1;
            public float rad = 0.1f;

            public float distance = 999;

            public int aimType;
            public int shotType;

            public int target;

            public int buffValue;
            public int ailmentProbability = 10;
            public int ailmentTurn = 4;
            public int ailmentAttack = 5000;

            public int buffTurn = 1;

            public int reflectionCount;

            /// <summary>
            /// Every field is a number, a bool or a Vector2 struct, so MemberwiseClone alone yields
            /// an independent copy.
            /// </summary>
            public WeaponData Clone() {
                WeaponData clone = (WeaponData)this.MemberwiseClone();
                return clone;
            }
        }

        [System.Serializable]
        public class MovePoint {
            public bool foldout = true;
            public int turn = 1;
            public int steps = 1;
            public Vector2 position = new Vector2();

            /// <summary>
            /// All fields are values, including the Vector2 struct, so no deeper copying is needed.
            /// </summary>
            public MovePoint Clone() {
                MovePoint clone = (MovePoint)this.MemberwiseClone();
                return clone;
            }
        }
        [System.Serializable]
        public class MedicalData {
            public bool foldout = true;
            public int firstTurn = 1;
            public int turn = 1;
            public int lifeTurn = 1;

            public float healing;
            public float attackUp;
            public float defenseUp;

            public bool resuscitation;
            public bool oneTime;

            public bool random;
            public int randomCount = 1;

            public string targetTag = "Tag";

            public Vector2 position = new Vector2();
            public Vector2 counterPosition = new Vector2();

            /// <summary>
            /// targetTag is an immutable string and the rest are values, so a memberwise copy is
            /// independent of the source.
            /// </summary>
            public MedicalData Clone() {
                MedicalData clone = (MedicalData)this.MemberwiseClone();
                return clone;
            }
        }

        [System.Serializable]
        public class GimmickData {
            public int id;
            public int attribute;
            public int settingType;
            public bool foldout = true;
            public int attack = 1000;
            public int randomSettingCount = 1;
            public int firstTurn = 1;
            public int turn = 1;
            public int lifeTurn = 1;
            public List<GimmickProperty> gimmickProps = new List<GimmickProperty>();
            public Vector2 position = new Vector2();
            public Vector2 counterPosition = new Vector2();

            public bool oneTime;

            /// <summary>
            /// gimmickProps is the only reference-type field, so it is the only one rebuilt with
            /// copies of its items.
            /// </summary>
            public GimmickData Clone() {
                GimmickData clone = (GimmickData)this.MemberwiseClone();
                clone.gimmickProps = new List<GimmickProperty>();
                for (int i = 0; i < gimmickProps.Count; i++) {
                    clone.gimmickProps.Add(gimmickProps[i].Clone());
                }
                return clone;
            }
        }
        [System.Serializable]
        public class GimmickProperty {
            public float size = 1f;
            public Vector2 setupPosition = new Vector2();
            public float angle;
            public bool isChild;
            public bool syncToOwnerLife;

            /// <summary>
            /// All fields are values, so MemberwiseClone alone yields an independent copy.
            /// </summary>
            public GimmickProperty Clone() {
                GimmickProperty clone = (GimmickProperty)this.MemberwiseClone();
                return clone;
            }
        }

        [System.Serializable]
        public class WeakPoint {
            public bool foldout = true;
            public float damageScale = 3f;
            public Vector2 position = new Vector2();

            /// <summary>
            /// The float, bool and Vector2 fields are copied by value, so the result shares nothing
            /// with the source.
            /// </summary>
            public WeakPoint Clone() {
                WeakPoint clone = (WeakPoint)this.MemberwiseClone();
                return clone;
            }
        }

        [System.Serializable]
        public class StageItemData {
            public bool healingItem = true;
            public bool powerUpItem = true;
            public bool speedUpItem = true;
            public bool bombCountDownItem = true;
            public bool guideItem = true;

            /// <summary>
            /// All five fields are bools, so a memberwise copy is complete.
            /// </summary>
            public StageItemData Clone() {
                StageItemData clone = (StageItemData)this.MemberwiseClone();
                return clone;
            }
        }
    }
}
