/*
 * Fires an enemy's ShotBase on a turn countdown shown by a TurnCounter under the game UI. Awake
 * creates the counter, and Start sets the count to firstTurn. Start shows the count for Default
 * and DamageShot and hides it for MoveShot and DeathShot, which fire only through MoveShotFire and
 * DeathShotFire. NextTurn lowers the count. When it reaches zero, Default fires straight away,
 * while DamageShot only arms a flag that the next DamageShotFire consumes. With oneTime the shot
 * is destroyed or the counter hidden; otherwise the count restarts from turn.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Weapon;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;
using MelmeRa.Manager;

namespace MelmeRa.Weapon
{
    public class EnemyTrigger : MonoBehaviour
    {
        public enum TriggerType
        {
            Default,
            MoveShot,
            DamageShot,
            DeathShot
        }

        /// <summary>
        /// Speed passed to the animated UpdateValue calls.
        /// </summary>
        const float COUNTER_SPEED = 8f;

        /// <summary>
        /// firstTurn is used only for the first countdown; every later reset uses turn.
        /// </summary>
        public int firstTurn = 5;
        public int turn = 5;

		public bool oneTime = false;
        public ShotBase shot = null;
        /// <summary>
        /// Shared by NextTurn, CountDown, Reset, AddTurnCount and UpdateTurnCounter.
        /// </summary>
        int m_turnCount = 0;

        [SerializeField]
        GameObject m_turnCounterPrefab = null;

        MelmeRa.BridavoUI.TurnCounter m_turnCounter = null; 
        public TurnCounter turnCounter { get { return m_turnCounter; } }

        public TriggerType triggerType = TriggerType.Default;
        /// <summary>
        /// Set when a DamageShot countdown ends; DamageShotFire fires only while it is set, then
        /// clears it.
        /// </summary>
        bool m_damageShotFlag = false;

        /// <summary>
        /// Holds the animation started by UpdateTurnCounter so a newer call can stop it first.
        /// </summary>
        Coroutine m_updateCounter = null;

        /// <summary>
        /// Set on quit so OnDestroy does not destroy the UI counter during shutdown.
        /// </summary>
        bool m_isAppQuit = false;

		void Awake()
		{
            // Created in Awake so Start and SetActive can rely on it; parented to the UI without
            // keeping world position.
            GameObject turnCounter = Instantiate(m_turnCounterPrefab);
            turnCounter.transform.SetParent(SingletonMonoBehaviour<GameUI>.Instance.ui.transform, false);
            m_turnCounter = turnCounter.GetComponent<TurnCounter>();
            m_turnCounter.target = transform;
		}
        IEnumerator Start()
        {
            m_turnCount = firstTurn;

            switch (triggerType)
            {
                case TriggerType.Default:
                    yield return StartCoroutine(TurnCounterInit());
                    break;
                case TriggerType.DamageShot:
                    yield return StartCoroutine(TurnCounterInit());
                    break;
                case TriggerType.MoveShot:
                    m_turnCounter.gameObject.SetActive(false);
                    break;
                case TriggerType.DeathShot:
                    m_turnCounter.gameObject.SetActive(false);
                    break;
            }

            yield break;
        }

        IEnumerator TurnCounterInit()
        {
			// firstTurn 0 acts on the first turn instead of counting down first.
			if (firstTurn == 0)
			{
				if (triggerType == TriggerType.Default)
				{
					shot.Fire();

					// Waits until the shot reports it has finished before resetting or destroying
					// it.
					while (shot.shotEndFlag == false)
					{
						yield return new WaitForEndOfFrame();
					}

					if (oneTime)
					{
						StartCoroutine(shot._Destroy());
					}
					else
					{
						m_turnCount = turn;
                        StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));
					}
				}
				else
				{
					// Reached only by DamageShot from Start; it arms the flag at once.
					m_damageShotFlag = true;

					if (oneTime)
					{
						m_turnCounter.gameObject.SetActive(false);
					}
					else
					{
                        m_turnCount = turn;
                        StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));
                    }
				}
			}
			else
			{
                StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));
            }

            yield break;
        }

        void OnApplicationQuit()
        {
            m_isAppQuit = true;
        }

        void OnDestroy()
        {
            // The counter lives under the UI rather than under this object, so it must be
            // destroyed explicitly.
            if(m_isAppQuit == false && m_turnCounter != null)
            {
                Destroy(m_turnCounter.gameObject);
            }
        }


        public void SetActive(bool flag)
        {
            if (m_turnCounter)
            {
                m_turnCounter.gameObject.SetActive(flag);
            }
        }

        public void MoveShotFire()
        {
            if (triggerType == TriggerType.MoveShot)
            {
                shot.Fire();
            }
        }

        public void DeathShotFire()
        {
            if (triggerType == TriggerType.DeathShot)
            {
                shot.Fire();
            }
        }

        public void DamageShotFire()
        {
            if (triggerType == TriggerType.DamageShot)
            {
                if (m_damageShotFlag)
                {
                    shot.Fire();
                    m_damageShotFlag = false;

                    if (oneTime)
                    {
                        StartCoroutine(shot._Destroy());
                    }
                }
            }
        }

        public IEnumerator NextTurn()
        {
            // Move and death triggers ignore turns entirely.
            if(triggerType == TriggerType.MoveShot || triggerType == TriggerType.DeathShot)
            {
                yield break;
            }


            // E.g. turn 3: successive calls show 2, 1, 0; at 0 a Default trigger fires and the
            // counter returns to 3.
            m_turnCount--;

            yield return StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));

            if (m_turnCount <= 0)
            {
                if (triggerType == TriggerType.Default)
                {
                    // Unlike TurnCounterInit, this does not wait for shotEndFlag before resetting
                    // the count.
                    shot.Fire();

                    if (oneTime)
                    {
                        StartCoroutine(shot._Destroy());
                    }
                    else
                    {
                        m_turnCount = turn;

                        yield return StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));
                    }
                }
                else
                {
                    m_damageShotFlag = true;

                    if (oneTime)
                    {
                        m_turnCounter.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_turnCount = turn;

                        yield return StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));
                    }
                }
            }
        }

        public void CountDown()
        {
            // Wraps to turn on reaching zero without firing; e.g. a count of 1 becomes turn.
            m_turnCount--;

            if (m_turnCount <= 0)
            {
                m_turnCount = turn;
            }

            m_turnCounter.UpdateValue(m_turnCount);
        }

        public void Reset()
        {
            m_turnCount = turn;

            m_turnCounter.UpdateValue(m_turnCount);
        }

        public IEnumerator UpdateTurnCounter()
        {
            if(m_turnCounter == null)
            {
                yield break;
            }


            // Stopping the previous animation keeps two updates from driving the counter at once.
            if(m_updateCounter != null)
            {
                StopCoroutine(m_updateCounter);
            }

            m_updateCounter = StartCoroutine(m_turnCounter.UpdateValue(m_turnCount, COUNTER_SPEED));

            yield return m_updateCounter;
        }

        public void AddTurnCount(int turn)
        {
            // No clamping or firing here; the count may exceed turn or drop to zero or below until
            // the next NextTurn.
            m_turnCount += turn;

            m_turnCounter.UpdateValue(m_turnCount);
        }

    }

}
