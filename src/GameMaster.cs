/*
 * Holds game-wide session state as a persistent singleton: stage and quest identity, score, hit
 * and damage records, kill count, level data and multiplayer role, plus a state machine that
 * Update advances once per frame. Awake creates the state machine and the drop item list, so both
 * exist before Update runs; an instance that fails CheckInstance returns before creating them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using MelmeRa.Actor;
using MelmeRa.StateMachine;
using MelmeRa.THStrike;

namespace MelmeRa
{
	public partial class GameMaster : SingletonMonoBehaviour<GameMaster>
	{
        #region ATTACHED_FROM_EDITOR_INSPECTOR

        public AudioClip[] bgmList;

        #endregion

        private StateMachine<State> m_stateMacine;


		// システム.
        public const int GAME_VERSION = 1;

        public int playerLuck { get; set; }

        public int stageScore { get; set; }

		public int speedClearTurnCount { get; set; }

        public bool isGameClear { get; set; }

        public float gameStartTime { get; set; }

        public float gameClearTime { get; set; }

        public List<DropItem> dropItems { get; set; }

        public int enemyKillCount { get; set; }

        public int maxHitCount { get; set; }

        public int maxHitCharacterID { get; set; }

        public int hitCount { get; set; }

        public int maxDamageCharacterID { get; set; }

        public int maxDamageCount { get; set; }

        public int damageCount { get; set; }

		public int stageIndex { get; set; }

		public QuestType questType { get; set; }
		public string areaName      { get; set; }
		public string questName     { get; set; }

		public LevelFileData levelData { get; set; }

        public bool isMultiPlay { get; set; }

        public bool isClient { get; set; }

        /// <summary>
        /// isServer has no storage of its own: it is the negation of isClient, so setting isServer
        /// to true sets isClient to false, and the two can never agree.
        /// </summary>
        public bool isServer
        {
            set
            {
                isClient = !value;
            }
            get
            {
                return !isClient;
            }
        }

		protected override void Awake()
        {

            if ( !CheckInstance() )
            {
                Destroy( this.gameObject );
                return;
            }

            DontDestroyOnLoad( this.gameObject );

            m_stateMacine = new StateMachine<State>();
            dropItems     = new List<DropItem>();
        }

        private void Start()
        {
        }

        private void Update()
        {
            // Relies on Awake having created the state machine.
            m_stateMacine.Update();
        }
	}
}
