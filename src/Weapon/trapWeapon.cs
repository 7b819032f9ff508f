/*
 * Sets out gimmicks from a prefab. Each one spawns at this weapon, is parented under
 * GimmickManager, then slides to its SettingData position over about half a second. Default mode
 * uses every setting once, in order. Random mode draws randomSettingCount settings and may repeat
 * one. Each TrapMove raises m_setupCount when it ends. _Fire waits until that reaches
 * m_maxSetupCount before setting shotEndFlag. _Fire and TrapMove are virtual so subclasses can
 * replace placement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


using MelmeRa.Manager;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon
{
    public class TrapWeapon : ShotBase
    {
        public enum SettingType
        {
            Default,
            Random
        }

        [Serializable]
        public class SettingData
        {
            /// <summary>
            /// Target position of the gimmick after its move.
            /// </summary>
            public Vector2 position = default(Vector2);
            /// <summary>
            /// Copied to each gimmick's isChild.
            /// </summary>
            public bool isChild = false;
            /// <summary>
            /// Copied to each gimmick's syncToOwnerLife.
            /// </summary>
            public bool syncToOwnerLife = false;
            /// <summary>
            /// Z rotation in degrees.
            /// </summary>
            public float angle = 0;
            /// <summary>
            /// Passed to the gimmick's SetSize.
            /// </summary>
            public float size = 1;

        }

        [Serializable]
        public class MedicalData
        {
            public List<string> targetTags = new List<string>();
            public int type;
            public int value;
        }
        int m_posIndex;
        /// <summary>
        /// Counted up by finished TrapMove calls; _Fire waits until it matches m_maxSetupCount.
        /// </summary>
        int m_setupCount;
        int m_maxSetupCount;

        [SerializeField]
        List<SettingData> m_settings = new List<SettingData>();

        [SerializeField]
        GameObject m_gimmickPrefab = null;

        /// <summary>
        /// Copied to each gimmick's lifeTimeTurn.
        /// </summary>
        [SerializeField]
        int m_lifeTurn = 1;



        public List<SettingData> settings
        {
            get
            {
                return m_settings;
            }
            set
            {
                m_settings = value;
            }
        }

        public GameObject gimmickPrefab
        {
            get
            {
                return m_gimmickPrefab;
            }
            set
            {
                m_gimmickPrefab = value;
            }
        }

        public int lifeTurn
        {
            get
            {
                return m_lifeTurn;
            }
            set
            {
                m_lifeTurn = value;
            }
        }

        /// <summary>
        /// Both are auto-properties; settingType starts as Default, and randomSettingCount 0 makes
        /// Random mode place nothing and finish at once.
        /// </summary>
        public SettingType settingType { get; set; }
        public int randomSettingCount { get; set; }

        public override void Fire()
        {
            shotEndFlag = false;

            StartCoroutine(_Fire());
        }

        protected virtual IEnumerator _Fire()
        {
            m_setupCount = 0;
            
            // An empty list ends immediately, which also keeps Random.Range from drawing over an
            // empty range.
            if (m_settings.Count == 0)
            {
                shotEndFlag = true;
                yield break;
            }

            switch(settingType)
            {
                case SettingType.Default:
                    m_maxSetupCount = m_settings.Count;
                    for (int i = 0; i < m_settings.Count; i++)
                    {
                        GimmickBase gimmick = SetupGimmick(m_settings[i]);
                        StartCoroutine(TrapMove(gimmick.gameObject, m_settings[i].position));

                        // Placements start 0.1 s apart while earlier moves continue in parallel.
                        yield return new WaitForSeconds(0.1f);
                    }
                    break;

                case SettingType.Random:


                    m_maxSetupCount = randomSettingCount;
                    for (int i = 0; i < randomSettingCount; i++)
                    {
                        // Draws with replacement, so one setting can be used more than once.
                        int idx = UnityEngine.Random.Range(0, m_settings.Count);

                        GimmickBase gimmick = SetupGimmick(m_settings[idx]);

                        StartCoroutine(TrapMove(gimmick.gameObject, m_settings[idx].position));

                        yield return new WaitForSeconds(0.1f);
                    }
                    break;
            }


            

            // Waits for every move, including ones whose gimmick was destroyed, since TrapMove
            // counts those too.
            while (m_maxSetupCount > m_setupCount)
            {
                yield return new WaitForEndOfFrame();
            }

            shotEndFlag = true;

            yield break;
        }




        GimmickBase SetupGimmick(SettingData settingData)
        {
            SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();

            GameObject newGimmick = Instantiate(gimmickPrefab, transform.position, Quaternion.identity);
            GimmickBase gimmick = newGimmick.GetComponent<GimmickBase>();

            gimmick.lifeTimeTurn = lifeTurn;
            gimmick.attack = attack;
            gimmick.SetSize(settingData.size);
            gimmick.transform.rotation = Quaternion.Euler(0, 0, settingData.angle);

            // Without keeping world position, the spawn coordinates become local to the
            // GimmickManager transform.
            newGimmick.transform.SetParent(SingletonMonoBehaviour<GimmickManager>.Instance.transform, false);

            gimmick.shotPosition = transform.position;
            // shotOwnerObject must be assigned before Fire, or this line fails.
            gimmick.target = shotOwnerObject.transform;
            gimmick.settingPosition = settingData.position;
            gimmick.isChild = settingData.isChild;
            gimmick.syncToOwnerLife = settingData.syncToOwnerLife;

            return gimmick;
        }

        protected virtual IEnumerator TrapMove(GameObject target, Vector3 position)
        {
            float t = 0;
            Vector3 start = target.transform.position;
            Vector3 end = position;

            // t grows by 2 × deltaTime, so the move lasts about 0.5 s; at 60 fps that is roughly
            // 30 frames.
            while (t < 1)
            {
                if(target == null)
                {
                    // A destroyed gimmick still falls through to the counter, so _Fire does not
                    // wait forever.
                    break;
                }

                // Vector2.Lerp drops z, so the gimmick is held at z 0.
                target.transform.position = Vector2.Lerp(start, end, t);
                t += Time.deltaTime * 2;

                yield return new WaitForEndOfFrame();
            }

            if (target != null)
            {
                // The loop ends with t just under 1, so the final snap puts the gimmick exactly on
                // its target.
                target.transform.position = Vector2.Lerp(start, end, 1);
            }

            m_setupCount++;

            yield break;
        }
    }
}
