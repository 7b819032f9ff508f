/*
 * Holds the game's static master tables and the player's save data in one persistent singleton.
 * OpenMasterData parses each CSV under Resources CSV/ into a CSVTable, then loads the save through
 * MySave and registers any newly unlocked missions. The lookup methods assume this has already
 * run. Getters and setters work on m_saveData.Data in memory, and only Save writes it to
 * Save.data, which OnApplicationQuit also does once the tables exist. The rank, level and stat
 * helpers combine the table rows with the rank constants declared at the top.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.CSVData;
using MelmeRa.THStrike;

namespace MelmeRa
{
	public class MasterDB : SingletonMonoBehaviour<MasterDB>
	{
		public const int	Rank_1_MAX_LEVEL = 15;				// ランク１の最大レベル.
		public const int	Rank_2_MAX_LEVEL = 25;				// ランク２の最大レベル.
		public const int	Rank_3_MAX_LEVEL = 30;				// ランク３の最大レベル.
		public const int	Rank_4_MAX_LEVEL = 50;				// ランク４の最大レベル.
		public const int	Rank_5_MAX_LEVEL = 70;				// ランク５の最大レベル.
		public const int	Rank_6_MAX_LEVEL = 99;				// ランク６の最大レベル.
		public const int	Rank_1_MAX_LUCK = 50;				// ランク１の最大幸福値.
		public const int	Rank_2_MAX_LUCK = 60;				// ランク２の最大幸福値.
		public const int	Rank_3_MAX_LUCK = 70;				// ランク３の最大幸福値.
		public const int	Rank_4_MAX_LUCK = 80;				// ランク４の最大幸福値.
		public const int	Rank_5_MAX_LUCK = 90;				// ランク５の最大幸福値.
		public const int	Rank_6_MAX_LUCK = 100;				// ランク６の最大幸福値.
		/// <summary>
		/// CalcCharacterStatus applies these multipliers after interpolating the stats; a value of
		/// 1.0 leaves a stat unchanged.
		/// </summary>
		public const float	LIFE_BATTLETYPE_BALANCE_SCALE = 1.0f;		// ライフタイプ(バランス)の倍率
		public const float	LIFE_BATTLETYPE_POWER_SCALE = 1.0f;			// ライフタイプ(攻撃)の倍率
		public const float	LIFE_BATTLETYPE_SHELLING_SCALE = 0.95f;		// ライフタイプ(防御)の倍率
		public const float	LIFE_BATTLETYPE_SPEED_SCALE = 0.9f;			// ライフタイプ(速度)の倍率
		public const float	ATTACK_BATTLETYPE_BALANCE_SCALE = 1.0f;		// 攻撃タイプ(バランス)の倍率
		public const float	ATTACK_BATTLETYPE_POWER_SCALE = 1.2f;		// 攻撃タイプ(攻撃)の倍率
		public const float	ATTACK_BATTLETYPE_SHELLING_SCALE = 0.9f;	// 攻撃タイプ(防御)の倍率
		public const float	ATTACK_BATTLETYPE_SPEED_SCALE = 1.0f;		// 攻撃タイプ(速度)の倍率
		public const float	SPEED_BATTLETYPE_BALANCE_SCALE = 1.0f;		// スピードタイプ(バランス)の倍率
		public const float	SPEED_BATTLETYPE_POWER_SCALE = 0.8f;		// スピードタイプ(攻撃)の倍率
		public const float	SPEED_BATTLETYPE_SHELLING_SCALE = 0.9f;		// スピードタイプ(防御)の倍率
		public const float	SPEED_BATTLETYPE_SPEED_SCALE = 1.2f;		// スピードタイプ(速度)の倍率
		/// <summary>
		/// GetCharacterExp returns these values for ranks 1–6.
		/// </summary>
		public const int	CHARACTER_RANK1_EXP = 500;			// 獲得経験値ランク1
		public const int	CHARACTER_RANK2_EXP = 1000;			// 獲得経験値ランク2
		public const int	CHARACTER_RANK3_EXP = 1500;			// 獲得経験値ランク3
		public const int	CHARACTER_RANK4_EXP = 2500;			// 獲得経験値ランク4
		public const int	CHARACTER_RANK5_EXP = 3000;			// 獲得経験値ランク5
		public const int	CHARACTER_RANK6_EXP = 4000;			// 獲得経験値ランク6

		/// <summary>
		/// GetExpCharacterExp returns these values for ranks 1–6.
		/// </summary>
		public const int	EXP_CHARACTER_RANK1_EXP = 1000;		// 獲得経験値ランク1
		public const int	EXP_CHARACTER_RANK2_EXP = 3000;		// 獲得経験値ランク2
		public const int	EXP_CHARACTER_RANK3_EXP = 5000;		// 獲得経験値ランク3
		public const int	EXP_CHARACTER_RANK4_EXP = 10000;	// 獲得経験値ランク4
		public const int	EXP_CHARACTER_RANK5_EXP = 100000;	// 獲得経験値ランク5
		public const int	EXP_CHARACTER_RANK6_EXP = 1000000;	// 獲得経験値ランク6

		/// <summary>
		/// AddCoin and AddGCoin clamp to MAX_COIN_COUNT, and AddBoxSize clamps to MAX_BOX_SIZE.
		/// </summary>
		public const int	MAX_COIN_COUNT = 999999999;	// コインの最大値.
		public const int	MAX_BOX_SIZE = 3000;		// ボックスの最大値.
		public const int	DEFAULT_BOX_SIZE = 40;		// ボックスの初期値.

		public const string SAVE_DATA_KEY = "YOUR_SAVE_KEY_16";

		/// <summary>
		/// Each table stays null until OpenMasterData creates and fills it. OnApplicationQuit
		/// checks this field to tell whether loading has happened.
		/// </summary>
		private CSVTable<CharacterTable>			m_characterTable;
		private CSVTable<TypeTable> 				m_typeTable;
		private CSVTable<AttributeTable> 			m_attributeTable;
		private CSVTable<AbilityTable> 				m_abilityTable;
		private CSVTable<BattleTypeTable> 			m_battleTypeTable;
		private CSVTable<WeaponTable> 				m_weaponTable;
		private CSVTable<StageTable> 				m_stageTable;
		private CSVTable<EnemyWeaponTable> 			m_enemyWeaponTable;
		private CSVTable<BombTable>					m_bombTable;
		private CSVTable<EvolutionMaterialTable> 	m_evolutionMaterialTable;
		private CSVTable<MaterialTable>				m_materialTable;
		private CSVTable<ExpTable> 					m_expTable;
		private CSVTable<MissionTable> 				m_missionTable;
		private CSVTable<ProbabilityTable> 			m_probabilityTable;
		private CSVTable<SkillTable>				m_skillTable;
		private CSVTable<TradeTable>				m_tradeTable;
		private CSVTable<UserRankExpTable>			m_userRankExpTable;
		private CSVTable<PhysicsTypeTable> 			m_physicsTypeTable;
		private CSVTable<GrowthTypeTable> 			m_growthTypeTable;
		private CSVTable<DropItemTable> 			m_dropItemTable;
		private CSVTable<GimmickTable> 				m_gimmickTable;
		private CSVTable<ObjectTable> 				m_objectTable;
		/// <summary>
		/// Created together with this object; Save.data is read into it only when Load runs.
		/// </summary>
		private MySave<SaveData>					m_saveData = new	MySave<SaveData>(SAVE_DATA_KEY);


		//--- 基本メソッド ---
		public MasterDB() {}
		/// <summary>
		/// Total play time adds the seconds since this app run started, so one run is counted once
		/// per quit, and is saved.
		/// </summary>
		private void OnApplicationQuit()
		{
			//--- 終了時間取得 ---
			SetLastPlayDateTime( System.DateTime.Now );
			//--- プレイ時間をセット
			int	time = GetTotalPlayTime();
			// realtimeSinceStartup counts seconds since the app started, and the cast drops any
			// fractional second.
			SetTotalPlayTime( time + (int)Time.realtimeSinceStartup);
			// Saved only once OpenMasterData has loaded the save, so a quit before that keeps the file.
			if (m_characterTable != null)
			{
				Save();
			}
		}
		/// <summary>
		/// A copy for which CheckInstance returns false destroys its own GameObject and returns
		/// early. Otherwise the object persists across scene loads.
		/// </summary>
		protected override void Awake()
		{
			if (!this.CheckInstance()){
				Destroy (this.gameObject);
				return;
			}
			DontDestroyOnLoad (this.gameObject);
		}
		/*
		 * 各MasterData読み込み
		 */
		public void OpenMasterData()
		{
			//CharacterTable の生成.
			m_characterTable = new CSVTable<CharacterTable>();
			//TypeTable の生成.
			m_typeTable = new CSVTable<TypeTable>();
			//AttributeTable の生成.
			m_attributeTable = new CSVTable<AttributeTable>();
			//AbilityTable の生成.
			m_abilityTable = new CSVTable<AbilityTable>();
			//BattleTypeTable の生成.
			m_battleTypeTable = new CSVTable<BattleTypeTable>();
			//WeaponTable の生成.
			m_weaponTable = new CSVTable<WeaponTable>();
			//EnemyWeaponTable の生成.
			m_enemyWeaponTable = new CSVTable<EnemyWeaponTable>();
			//BombTable の生成.
			m_bombTable = new CSVTable<BombTable>();
			//EvolutionMaterialTable の生成.
			m_evolutionMaterialTable = new CSVTable<EvolutionMaterialTable>();
			//MaterialTable の生成.
			m_materialTable = new CSVTable<MaterialTable>();
			//ExpTable の生成.
			m_expTable = new CSVTable<ExpTable>();
			//MissionTable の生成.
			m_missionTable = new CSVTable<MissionTable>();
			//ProbabilityTable の生成.
			m_probabilityTable = new CSVTable<ProbabilityTable>();
			//SkillTable の生成.
			m_skillTable = new CSVTable<SkillTable>();
			//TradeTable の生成.
			m_tradeTable = new CSVTable<TradeTable>();
			//UserRankExpTable の生成.
			m_userRankExpTable = new CSVTable<UserRankExpTable>();
			//PhysicsTypeTable の生成.
			m_physicsTypeTable = new CSVTable<PhysicsTypeTable>();
			//GrowthTypeTable の生成.
			m_growthTypeTable = new CSVTable<GrowthTypeTable>();
			//DropItemTable の生成.
			m_dropItemTable = new CSVTable<DropItemTable>();
			//StageTable の生成.
			m_stageTable = new CSVTable<StageTable>();
			//GimmickTable の生成.
			m_gimmickTable = new CSVTable<GimmickTable>();
			//ObjectTable の生成.
			m_objectTable = new CSVTable<ObjectTable>();

			//CSVからのキャラデータテーブルのデータ設定.
			string	path = "CSV/";
			// Each table reads its CSV by Resources path; for example, path plus Characters gives
			// CSV/Characters. All tables are parsed before Load and UpdateMissionStates, because
			// the mission update reads the mission table against the loaded save.
			m_characterTable.ParseCSVFromResource(path + "Characters");
			//Typeデータ
			m_typeTable.ParseCSVFromResource(path + "Type");
			//Attributeデータ
			m_attributeTable.ParseCSVFromResource(path + "Attribute");
			//Abilityデータ
			m_abilityTable.ParseCSVFromResource(path + "Ability");
			//BattleTypeデータ
			m_battleTypeTable.ParseCSVFromResource(path + "BattleType");
			//Weaponデータ
			m_weaponTable.ParseCSVFromResource(path + "Weapon");
			//EnemyWeaponデータ
			m_enemyWeaponTable.ParseCSVFromResource(path + "EnemyWeapon");
			//Bombデータ
			m_bombTable.ParseCSVFromResource(path + "Bomb");
			//EvolutionMaterialデータ
			m_evolutionMaterialTable.ParseCSVFromResource(path + "EvolutionMaterial");
			//Materialデータ
			m_materialTable.ParseCSVFromResource(path + "Material");
			//Expデータ
			m_expTable.ParseCSVFromResource(path + "Exp");
			//Missionデータ
			m_missionTable.ParseCSVFromResource(path + "Mission");
			//Skillデータ
			m_skillTable.ParseCSVFromResource(path + "Skill");
			//Tradeデータ
			m_tradeTable.ParseCSVFromResource(path + "TradeList");
			//UserRankExpデータ
			m_userRankExpTable.ParseCSVFromResource(path + "UserRankExp");				
			//Rarityデータ
			m_probabilityTable.ParseCSVFromResource(path + "Probability");
			//PhysicsTypeデータ
			m_physicsTypeTable.ParseCSVFromResource(path + "PhysicsType");
			//GrowthTypeデータ
			m_growthTypeTable.ParseCSVFromResource(path + "GrowthType");
			//DropItemデータ
			m_dropItemTable.ParseCSVFromResource(path + "DropItemTable");
			//Stageデータ
			m_stageTable.ParseCSVFromResource(path + "Stage");
			//Gimmickデータ
			m_gimmickTable.ParseCSVFromResource(path + "Gimmicks");
			//Objectデータ
			m_objectTable.ParseCSVFromResource(path + "Objects");

			//セーブデータのロード
			Load();

			//ミッション状態更新
			UpdateMissionStates();			
		}
			
		/*
		 * 指定ランクの最大レベルを返す。
		 * rank	ランク
		 */
		public int GetCharacterMaxLevel(int rank)
		{
			// Any rank outside 1–6, including 0, returns 1.
			switch (rank)
			{
			case 1:
				return Rank_1_MAX_LEVEL;
			case 2:
				return Rank_2_MAX_LEVEL;
			case 3:
				return Rank_3_MAX_LEVEL;
			case 4:
				return Rank_4_MAX_LEVEL;
			case 5:
				return Rank_5_MAX_LEVEL;
			case 6:
				return Rank_6_MAX_LEVEL;
			default:
				return 1;
			}
		}
		/*
		 * 指定ランクの最大幸福値を返す。
		 * rank	ランク
		 */
		public int GetCharacterMaxLuck(int rank)
		{
			// Any rank outside 1–6 returns 1, matching GetCharacterMaxLevel.
			switch (rank)
			{
			case 1:
				return Rank_1_MAX_LUCK;
			case 2:
				return Rank_2_MAX_LUCK;
			case 3:
				return Rank_3_MAX_LUCK;
			case 4:
				return Rank_4_MAX_LUCK;
			case 5:
				return Rank_5_MAX_LUCK;
			case 6:
				return Rank_6_MAX_LUCK;
			default:
				return 1;
			}
		}

		/*
		 * 指定ランクの獲得経験値を返す
		 * rank	ランク
		 */
		public int GetCharacterExp(int rank)
		{
			// Any rank outside 1–6 returns 1.
			switch (rank)
			{
			case 1:
				return CHARACTER_RANK1_EXP;
			case 2:
				return CHARACTER_RANK2_EXP;
			case 3:
				return CHARACTER_RANK3_EXP;
			case 4:
				return CHARACTER_RANK4_EXP;
			case 5:
				return CHARACTER_RANK5_EXP;
			case 6:
				return CHARACTER_RANK6_EXP;
			default:
				return 1;
			}
		}

		/*
		 * 指定ランクの獲得経験値を返す
		 * rank	ランク
		 */
		public int GetExpCharacterExp(int rank)
		{
			// Any rank outside 1–6 returns 1.
			switch (rank)
			{
			case 1:
				return EXP_CHARACTER_RANK1_EXP;
			case 2:
				return EXP_CHARACTER_RANK2_EXP;
			case 3:
				return EXP_CHARACTER_RANK3_EXP;
			case 4:
				return EXP_CHARACTER_RANK4_EXP;
			case 5:
				return EXP_CHARACTER_RANK5_EXP;
			case 6:
				return EXP_CHARACTER_RANK6_EXP;
			default:
				return 1;
			}
		}

		/*
		 * セーブデータを保存する
		 */
		public void Save()
		{
			// Save and Load use the same file name and flag, so a change to one must be made in
			// the other.
			m_saveData.Save("Save.data", true);
		}

		/*
		 * セーブデータを取得
		 */
		public void Load()
		{
			m_saveData.Load("Save.data", true);
		}

		/*
		 * ステージのクリア状態のテーブルに追加を行う.
		 */
		public void AddQuestClearState(string guid)
		{
			// A state is added only when none exists for this guid, so repeated calls keep a
			// single entry. The new entry starts with default clear and clearTime.
			QuestClearState state = m_saveData.Data.questClearState.questClearStateList.Find(s => s.guid == guid);
			if(state == null) {
				m_saveData.Data.questClearState.questClearStateList.Add(new QuestClearState() { guid = guid });
			}
		}
		/*
		 * ステージのクリア状態を変更する
		 */
		public void SetQuestClearFlag(string guid, int clearTime, bool flag)
		{
			// Only an entry already created by AddQuestClearState is updated; an unknown guid
			// changes nothing. clearTime keeps the lowest value, with 0 meaning not yet set. For
			// example, a stored 0 takes 90, a later 120 is ignored, and a later 60 replaces it.
			QuestClearState state = m_saveData.Data.questClearState.questClearStateList.Find(s => s.guid == guid);

			if(state != null) {
				state.clear = flag;
				if(state.clearTime == 0 || state.clearTime > clearTime) {
					state.clearTime = clearTime;
				}
			}
		}
		/*
		 * ステージのクリア状態を取得 
		 */
		public QuestClearState GetQuestState(string guid)
		{
			// Returns null for a guid that was never added, and LevelManager treats null as not
			// cleared.
			QuestClearState state = m_saveData.Data.questClearState.questClearStateList.Find(s => s.guid == guid);
			return state;
		}
		/*
		 * Stageデータの一覧を取得 
		 */
		public List<StageTable> GetStages()
		{
			return m_stageTable.list;
		}
		/*
		 * EnemyWeaponデータの一覧を取得 
		 */
		public List<EnemyWeaponTable> GetEnemyWeapons()
		{
			return m_enemyWeaponTable.list;
		}
		/*
		 * EnemyWeaponデータをID検索して取得 
		 */
		public EnemyWeaponTable GetEnemyWeapon(int id)
		{
			// A linear search that returns the first row with a matching ID, or null when none
			// matches. The other ID lookups below follow the same pattern.
			var weapon = from weaponTable in m_enemyWeaponTable.list where weaponTable.ID == id select weaponTable;
			if( weapon.Count() > 0 )
			{
				return weapon.First();
			}
			return null;
		}
		/*
		 * Objectデータの一覧を取得 
		 */
		public List<ObjectTable> GetObjects()
		{
			return m_objectTable.list;
		}
		/*
		 * Objectデータをインデックス検索して取得 
		 */
		public ObjectTable GetObjectData(int id)
		{
			var data = from objectTable in m_objectTable.list where objectTable.ID == id select objectTable;
			if( data.Count() > 0 )
			{
				return data.First();
			}
			return null;
		}
		/*
		 * Gimmickデータの一覧を取得 
		 */
		public List<GimmickTable> GetGimmicks()
		{
			return m_gimmickTable.list;
		}
		/*
		 * Gimmickデータをインデックス検索して取得 
		 */
		public GimmickTable GetGimmickData(int id)
		{
			var data = from gimmickTable in m_gimmickTable.list where gimmickTable.ID == id select gimmickTable;
			if( data.Count() > 0 )
			{
				return data.First();
			}
			return null;
		}
		/*
		 * DropItemデータをインデックス検索して取得 
		 */
		public DropItemTable GetDropItemTable(int attribute)
		{
			// Matches on the Attribute column rather than an ID.
			var data = from dropTable in m_dropItemTable.list where dropTable.Attribute == attribute select dropTable;
			if( data.Count() > 0 )
			{
				return data.First();
			}
			return null;
		}
		/*
		 * 経験値取得
		 */
		public int GetExp()
		{
			return m_saveData.Data.user.Exp;
		}
		/*
		 * プレイヤー名取得
		 */
		public string GetUserName()
		{
			return m_saveData.Data.user.Name;
		}
		/*
		 * ユーザーＩＤ取得
		 */
		public string GetUserID()
		{
			return m_saveData.Data.user.userID;
		}
		/*
		 * ランク取得
		 */
		public int GetRank()
		{
			// Treats the rank table rows as cumulative steps. With rows of Exp 100 and 200, a user
			// Exp of 250 passes 100 but not 300, giving rank 2. Exp 300 gives rank 3, and Exp
			// below 100 keeps rank 1.
			int	rank = 1;

			List<UserRankExpTable> list = m_userRankExpTable.list;

			int totalExp = 0;
			for(int i = 0; i < list.Count; i++)
			{
				totalExp += list[i].Exp;
				if(m_saveData.Data.user.Exp >= totalExp)
				{
					rank = list[i].Rank + 1;
				}
				else
				{
					break;
				}
			}

			return rank;
		}
		/*
		 * コイン取得
		 */
		public int GetCoin()
		{
			return m_saveData.Data.user.CoinCount;
		}
		/*
		 * ゴールドコイン取得
		 */
		public int GetGCoin()
		{
			return m_saveData.Data.user.GoldCoinCount;
		}
		/*
		 * チームＩＤ取得
		 */
		public int GetTeamID()
		{
			return m_saveData.Data.user.TeamID;
		}
		/*
		 * ボックスサイズ取得
		 */
		public int GetBoxSize()
		{
			return m_saveData.Data.user.BoxSize;
		}
		/*
		 * チームデータ取得
		 */
		public List<TeamID> GetTeams()
		{
			// ToList returns a new list, so adding or removing items in it does not change the
			// saved team list.
			return m_saveData.Data.team.teamIDList.ToList();
		}
		/*
		 * チームデータ取得
		 */
		public TeamID GetTeam( int id )
		{
			// id is a position in teamIDList, not a field value; SetTeamMember indexes the list
			// the same way.
			return m_saveData.Data.team.teamIDList[id];
		}
		/*
		 * ボックスデータ取得(GUID検索)
		 */
		public CharacterData GetBoxCharacter(string guid)
		{
			var character = from data in m_saveData.Data.characterBox.characterDataList where data.GUID == guid select data;
			if( character.Count() > 0 ){
				return character.First();
			}
			return null;
		}
		/*
		 * ボックスデータのリストを取得
		 */
		public List<CharacterData> GetBoxCharacters()
		{
			return m_saveData.Data.characterBox.characterDataList;
		}
		/*
		 * ボックスデータの数を取得
		 */
		public int GetBoxCharacterCount()
		{
			return m_saveData.Data.characterBox.characterDataList.Count;
		}
		/*
		 * ギャチャＦＬＯＧ取得
		 */
		public bool GetGatyaFlag()
		{
			return m_saveData.Data.user.GatyaFlag;
		}
		/*
		 * アイテムリスト取得
		 */
		public List<ItemData> GetItems()
		{
			return m_saveData.Data.itemBox.itemDataList;
		}
		/*
		 * アイテム取得
		 */
		public ItemData GetItem(int id)
		{
			var items = from data in m_saveData.Data.itemBox.itemDataList where data.ID == id select data;

			if( items.Count() > 0 ){
				return items.First();
			}
			
			return null;
		}
		/*
		 * お気に入りフラグ情報取得
		 */
		public bool GetCharacterLike( int id, string guid )
		{
			// Reads the flag straight from the lookup result, so guid must belong to a character
			// in the box.
			CharacterData chara = GetBoxCharacter(guid);
			return chara.likeFlag;
		}

		/*
		 * ロックフラグ情報取得
		 */
		public bool GetCharacterLock( int id, string guid )
		{
			// Like GetCharacterLike, this needs a box character with this guid.
			CharacterData chara = GetBoxCharacter(guid);
			return chara.lockFlag;
		}

		/*
		 * 前回起動時のアプリバージョンを取得
		 */
		public string GetAppVersion()
		{
			return m_saveData.Data.user.AppVersion;
		}

		/*
		 * プレイヤー名設定
		 */
		public void SetUserName(string name)
		{
			m_saveData.Data.user.Name = name;
		}
		/*
		 * チーム設定
		 */
		public void SetTeamID( int id )
		{
			m_saveData.Data.user.TeamID = id;
		}
		/*
		 * ボックスサイズ変更
		 */
		public void AddBoxSize( int size )
		{
			// The result is capped at MAX_BOX_SIZE. A negative size shrinks the box with no lower
			// limit.
			int boxsize = this.GetBoxSize();
			boxsize += size;
			if( boxsize > MAX_BOX_SIZE ){
				boxsize = MAX_BOX_SIZE;
			}
			m_saveData.Data.user.BoxSize = boxsize;
		}
		/*
		 * ギャチャＦＬＯＧ設定
		 */
		public void SetGatyaFlag(bool flag)
		{
			m_saveData.Data.user.GatyaFlag = flag;
		}
		/*
		 * ガチャ用乱数時期化用
		 */
		public void SetRandomVector(uint x, uint y, uint z, uint w)
		{
			// Stores four values that GetRandomVector returns in the same order.
			m_saveData.Data.user.RandomX = x;
			m_saveData.Data.user.RandomY = y;
			m_saveData.Data.user.RandomZ = z;
			m_saveData.Data.user.RandomW = w;
		}
		/*
		 * ガチャ用乱数時期化用
		 */
		public void GetRandomVector(ref uint x, ref uint y, ref uint z, ref uint w)
		{
			x = m_saveData.Data.user.RandomX;
			y = m_saveData.Data.user.RandomY;
			z = m_saveData.Data.user.RandomZ;
			w = m_saveData.Data.user.RandomW;
		}
		/*
		 * チームメンバー設定
		 */
		public void SetTeamMember( int pos, int teamID, string guid )
		{
			// teamID selects a position in teamIDList and pos selects a slot in that team's
			// guidArray.
			m_saveData.Data.team.teamIDList[teamID].guidArray[pos] = guid;
		}
		/*
		 * チームを外す
		 */
		public void RemoveTeam(CharacterData chara)
		{
			List<TeamID> teams = GetTeams();
			foreach( TeamID i in teams ){
				// Each team holds TeamID.COUNT members. An empty string marks a free slot.
				for( int j = 0; j < TeamID.COUNT; j++ ){
					if( i.guidArray[j] == chara.GUID ){
						i.guidArray[j] = string.Empty;
					}
				}
			}
		}
		/*
		 * お気に入り設定
		 */
		public void SetCharacterLike( int id, string guid, bool flag )
		{
			var chara = from data in m_saveData.Data.characterBox.characterDataList where guid == data.GUID select data;
			// First throws when no box character has this guid, so callers must pass a GUID from
			// the box.
			chara.First().likeFlag = flag;
		}
		/*
		 * ロック設定
		 */
		public void SetCharacterLock( int id, string guid, bool flag )
		{
			var chara = from data in m_saveData.Data.characterBox.characterDataList where guid == data.GUID select data;
			// Same precondition as SetCharacterLike: the guid must match a box character.
			chara.First().lockFlag = flag;
		}
		/*
		 * 前回起動時のアプリバージョンを設定
		 */
		public void SetAppVersion( string ver )
		{
			 m_saveData.Data.user.AppVersion = ver;
		}

		/*
		 * クリア回数取得 
		 */
		public int GetClearCount(Difficulty difficulty)
		{
			// Any difficulty other than the five listed returns 0.
			switch(difficulty)
			{
			case Difficulty.Easy:
				return m_saveData.Data.score.EasyClearCount;
			case Difficulty.Normal:
				return m_saveData.Data.score.NormalClearCount;
			case Difficulty.Hard:
				return m_saveData.Data.score.HardClearCount;
			case Difficulty.Lunatic:
				return m_saveData.Data.score.LunaticClearCount;
			case Difficulty.Extra:
				return m_saveData.Data.score.ExtraClearCount;
			}
			return 0;
		}
		/*
		 * プレイ回数取得
		 */
		public int GetPlayCount(Difficulty difficulty)
		{
			switch(difficulty)
			{
			case Difficulty.Easy:
				return m_saveData.Data.score.EasyPlayCount;
			case Difficulty.Normal:
				return m_saveData.Data.score.NormalPlayCount;
			case Difficulty.Hard:
				return m_saveData.Data.score.HardPlayCount;
			case Difficulty.Lunatic:
				return m_saveData.Data.score.LunaticPlayCount;
			case Difficulty.Extra:
				return m_saveData.Data.score.ExtraPlayCount;
			}
			return 0;
		}
		/*
		 * クリア回数設定 
		 */
		public void SetClearCount(Difficulty difficulty, int newCount)
		{
			// Any difficulty outside the five listed leaves the score data unchanged.
			switch(difficulty)
			{
			case Difficulty.Easy:
				m_saveData.Data.score.EasyClearCount = newCount;
				break;
			case Difficulty.Normal:
				m_saveData.Data.score.NormalClearCount = newCount;
				break;
			case Difficulty.Hard:
				m_saveData.Data.score.HardClearCount = newCount;
				break;
			case Difficulty.Lunatic:
				m_saveData.Data.score.LunaticClearCount = newCount;
				break;
			case Difficulty.Extra:
				m_saveData.Data.score.ExtraClearCount = newCount;
				break;
			}
		}
		/*
		 * プレイ回数設定
		 */
		public void SetPlayCount(Difficulty difficulty, int newCount)
		{
			switch(difficulty)
			{
			case Difficulty.Easy:
				m_saveData.Data.score.EasyPlayCount = newCount;
				break;
			case Difficulty.Normal:
				m_saveData.Data.score.NormalPlayCount = newCount;
				break;
			case Difficulty.Hard:
				m_saveData.Data.score.HardPlayCount = newCount;
				break;
			case Difficulty.Lunatic:
				m_saveData.Data.score.LunaticPlayCount = newCount;
				break;
			case Difficulty.Extra:
				m_saveData.Data.score.ExtraPlayCount = newCount;
				break;
			}
		}
		/*
		 * 最大ダメージ取得
		 */
		public int GetMaxDamageCount()
		{
			return m_saveData.Data.score.MaxDamageCount;
		}
		/*
		 * 最大ダメージキャラＩＤ取得
		 */
		public int GetMaxDamageCharacterID()
		{
			return m_saveData.Data.score.MaxDamageCharaID;
		}
		/*
		 * 最大ダメージ更新
		 */
		public void UpdateMaxDamageCount( int charaID, int newMaxDamage )
		{
			// The record is replaced only by a strictly larger value, so a tie keeps the earlier
			// character ID.
			if( m_saveData.Data.score.MaxDamageCount < newMaxDamage ){
				m_saveData.Data.score.MaxDamageCount = newMaxDamage;
				m_saveData.Data.score.MaxDamageCharaID = charaID;
			}
		}
		/*
		 * 最大ヒット数取得
		 */
		public int GetMaxHitCount()
		{
			return m_saveData.Data.score.MaxHitCount;
		}
		/*
		 * 最大ヒット数キャラＩＤ取得
		 */
		public int GetMaxHitCharacterID()
		{
			return m_saveData.Data.score.MaxHitCharaID;
		}
		/*
		 * 最大ヒット数更新
		 */
		public void UpdateMaxHitCount( int charaID, int newMaxHit )
		{
			// Same rule as the damage record: only a strictly larger hit count replaces the stored
			// one.
			if( m_saveData.Data.score.MaxHitCount < newMaxHit ){
				m_saveData.Data.score.MaxHitCount = newMaxHit;
				m_saveData.Data.score.MaxHitCharaID = charaID;
			}
		}

		/*
		 * レアリティ設定表取得
		 */
		public ProbabilityTable GetProbability( int id )
		{
			var data = from tb in m_probabilityTable.list where id == tb.ID select tb;

			if( data.Count() > 0 ){
				return data.First();
			}
			return null;
		}
		/*
		 * ゴールド・ガチャで登場する可能性がある character データリストを取得する.
		 */
		public List<CharacterTable> GetGoldGachaCharacters(int rank)
		{
			// Keeps only rows in the given rank that are tagged Character and have GrowthType 0.
			var data = from tb in m_characterTable.list where tb.Rank == rank && tb.Tag == "Character" && tb.GrowthType == 0 select tb;
			return data.ToList();
		}
		/*
		 * コイン・ガチャで登場する可能性がある character データリストを取得する.
		 */
		public List<CharacterTable> GetCoinGachaCharacters(int rank)
		{
			// From rank 5 up, rows tagged Character are excluded; below rank 5 every tag is
			// allowed. Both branches keep only GrowthType 0.
			if( rank >= 5 ){
				var data = from tb in m_characterTable.list where tb.Rank == rank && tb.Tag != "Character" && tb.GrowthType == 0 select tb;
				return data.ToList();
			} else {
				var data = from tb in m_characterTable.list where tb.Rank == rank && tb.GrowthType == 0 select tb;
				return data.ToList();
			}
		}

		/*
		 * ゴールドコイン設定
		 */
		public void SetGCoin( int coin )
		{
			m_saveData.Data.user.GoldCoinCount = coin;
		}
		/*
		 * コイン設定
		 */
		public void SetCoin( int coin )
		{
			m_saveData.Data.user.CoinCount = coin;
		}
		/*
		 * コイン追加
		 */
		public void AddCoin( int coin )
		{
			// The result is clamped to the range 0 to MAX_COIN_COUNT. For example, 999999990 plus
			// 20 stores 999999999, and 10 minus 50 stores 0.
			int newCoin = this.GetCoin();
			newCoin += coin;
			if( newCoin > MAX_COIN_COUNT ){
				newCoin = MAX_COIN_COUNT;
			}
			if(newCoin < 0){
				newCoin = 0;
			}
			m_saveData.Data.user.CoinCount = newCoin;
		}
		/*
		 * ゴールドコイン追加
		 */
		public void AddGCoin( int coin )
		{
			// Applies the same clamping to gold coins.
			int newCoin = this.GetGCoin();
			newCoin += coin;
			if( newCoin > MAX_COIN_COUNT ){
				newCoin = MAX_COIN_COUNT;
			}
			if(newCoin < 0){
				newCoin = 0;
			}
			m_saveData.Data.user.GoldCoinCount = newCoin;
		}
		/*
		 * キャラクター図鑑登録
		 */
		public void RegistGallery( int id )
		{
			// Keeps one gallery entry per character ID, so a repeat registration returns early.
			var chara = m_saveData.Data.gallery.list.Find( g => g.ID == id );
			if( chara != null ){
				return;
			}
			m_saveData.Data.gallery.list.Add( new Gallery( id, 0 ) );
		}

		/*
		 * プレイ開始時間を設定
		 */
		public void SetPlayStartDateTime( DateTime date)
		{
			// The value is written with DateTime.ToString and read back with DateTime.Parse, so
			// both steps depend on the current culture's format.
			m_saveData.Data.score.PlayStartDateTime = date.ToString();
		}
		/*
		 * プレイ開始時間を取得
		 */
		public DateTime GetPlayStartDateTime()
		{
			return DateTime.Parse(m_saveData.Data.score.PlayStartDateTime);
		}
		/*
		 * 前回プレイ時間を設定
		 */
		public void SetLastPlayDateTime( DateTime date)
		{
			m_saveData.Data.score.LastPlayDateTime = date.ToString();
		}
		/*
		 * 前回プレイ時間を取得
		 */
		public DateTime GetLastPlayDateTime()
		{
			return DateTime.Parse(m_saveData.Data.score.LastPlayDateTime);
		}
		/*
		 * プレイタイム（秒単位）を設定
		 */
		public void SetTotalPlayTime( int seconds )
		{
			m_saveData.Data.score.TotalPlayTime = seconds;
		}
		/*
		 * プレイタイム（秒単位）を取得
		 */
		public int GetTotalPlayTime()
		{
			return m_saveData.Data.score.TotalPlayTime;
		}

		/*
		 * ボックスにキャラクターを追加
		 */
		public void AddBoxCharacter(CharacterData data)
		{
			// Adds the character without checking box size or duplicate GUIDs.
			m_saveData.Data.characterBox.characterDataList.Add( data );
		}
		/*
		 * ボックスからキャラクターを削除
		 */
		public void DeleteBoxCharacter( string guid )
		{
			// RemoveAll removes every entry with this GUID, not just the first.
			m_saveData.Data.characterBox.characterDataList.RemoveAll( data => guid == data.GUID );
		}
		/*
		 * アイテム追加
		 */
		public void AddItem( int itemID, int count )
		{
			// Adds count onto an existing entry for itemID, or otherwise creates a new entry. The
			// count is not clamped.
			var items = from data in m_saveData.Data.itemBox.itemDataList where data.ID == itemID select data;

			if( items.Count() > 0 ){
				ItemData item = items.First();
				item.Count += count;
			} else {
				m_saveData.Data.itemBox.itemDataList.Add( new ItemData(itemID, count) );
			}
		}

		/*
         * DateTimeを文字列に変換
         */
        public string DateTimeToString(DateTime time)
        {
            // Writes year-month-day hour:minute:second, padding each part to at least two digits;
            // this is the layout StringToDateTime splits apart.
            string str = string.Format("{0}-{1}-{2} {3}:{4}:{5}", 
                time.Year.ToString("00"), time.Month.ToString("00"), time.Day.ToString("00"), 
                time.Hour.ToString("00"), time.Minute.ToString("00"), time.Second.ToString("00"));

            return str;
        }
        /*
         * 文字列をDateTimeに変換
         */
        public DateTime StringToDateTime(string date)
        {
            // An empty string yields the current time. Any other input must contain a date and a
            // time separated by a single space, with - and : separators; otherwise the split
            // indexing or int.Parse throws.
            if (date == "")
                return DateTime.Now;

            string[] splitString = date.Split(' ');
			string[] stringDate = splitString[0].Split('-');
            int year = int.Parse(stringDate[0]);
            int month = int.Parse(stringDate[1]);
            int day = int.Parse(stringDate[2]);

			splitString = splitString[1].Split(':');
            int hour = int.Parse(splitString[0]);
            int minute = int.Parse(splitString[1]);
            int second = int.Parse(splitString[2]);

            DateTime dt = new DateTime(year, month, day, hour, minute, second);

            return dt;
        }

		/*
		 * 素材検索
		 */
		public MaterialTable GetMaterialData( int id )
		{
			var data = from tb in m_materialTable.list where id == tb.ID select tb;

			if( data.Count() > 0 ){
				return data.First();
			}
			return null;
		}

		/*
		 * キャラクター検索
		 */
		public CharacterTable GetCharacter( int id )
		{
			var data = from tb in m_characterTable.list where tb.ID == id select tb;

			if( data.Count() > 0 ){
				return data.First();
			}
			return null;
		}
		/*
		 * キャラクターリスト取得
		 */
		public List<CharacterTable> GetCharacters()
		{
			return m_characterTable.list;
		}
		/*
		 * レベルがMAXかどうか判定
		 */
		public bool IsLevelMax(int charaID, int level)
		{
			// charaID must exist in the character table. A rank outside 1–6 never counts as max.
			var data = from tb in m_characterTable.list where tb.ID == charaID select tb;
			int rank = data.First().Rank;
			bool isMax = false;
			switch(rank)
			{
			case 1:
				if( level >= MasterDB.Rank_1_MAX_LEVEL ){
					isMax = true;
				}
				break;
			case 2:
				if( level >= MasterDB.Rank_2_MAX_LEVEL ){
					isMax = true;
				}
				break;
			case 3:
				if( level >= MasterDB.Rank_3_MAX_LEVEL ){
					isMax = true;
				}
				break;
			case 4:
				if( level >= MasterDB.Rank_4_MAX_LEVEL ){
					isMax = true;
				}
				break;
			case 5:
				if( level >= MasterDB.Rank_5_MAX_LEVEL ){
					isMax = true;
				}
				break;
			case 6:
				if( level >= MasterDB.Rank_6_MAX_LEVEL ){
					isMax = true;
				}
				break;
			}
			return isMax;
		}

		/*
		 * 進化素材検索
		 */
		public EvolutionMaterialTable GetEvolutionMaterial( int charaID )
		{
			var data = from tb in m_evolutionMaterialTable.list where tb.ID == charaID select tb;

			if( data.Count() > 0 ){
				return data.First();
			}
			return null;
		}

		/*
		 * 指定したレベルで到達する次のレベルに必要な経験値を返す
		 * nowLevel	現在のレベル
		 */
		public int GetNextLevelExp( int nowLevel )
		{
			var table = from tb in m_expTable.list where tb.Level == nowLevel select tb;

			if( table.Count() > 0 ){
				return table.First().Exp;
			}
			
			return 0;
		}

		/*
		 * キャラクターステータスを計算して取得する
		 */
		public void CalcCharacterStatus(int id, int level, ref int life, ref int attack, ref float speed)
		{
			// t is level divided by the rank's maximum level. For example, level 25 at rank 4
			// (maximum 50) gives t of about 0.5, so each stat lands roughly halfway between its
			// base and maximum before the type multiplier is applied.
			CharacterTable chara = GetCharacter(id);
			int maxLevel = GetCharacterMaxLevel(chara.Rank);

			//最大レベルに対する段階
			float t = 1.0f / (float)maxLevel;
			t *= level;
			
			//タイプごとの倍率
			float lifeTypeScale = 1.0f;
			float attackTypeScale = 1.0f;
			float speedTypeScale = 1.0f;
			
			// Any BattleType value not listed keeps all three multipliers at 1.0.
			switch( (BattleType)chara.BattleType )
			{
			case BattleType.Balance:
				lifeTypeScale = MasterDB.LIFE_BATTLETYPE_BALANCE_SCALE;
				attackTypeScale = MasterDB.ATTACK_BATTLETYPE_BALANCE_SCALE;
				speedTypeScale = MasterDB.SPEED_BATTLETYPE_BALANCE_SCALE;
				break;
			case BattleType.Power:
				lifeTypeScale = MasterDB.LIFE_BATTLETYPE_POWER_SCALE;
				attackTypeScale = MasterDB.ATTACK_BATTLETYPE_POWER_SCALE;
				speedTypeScale = MasterDB.SPEED_BATTLETYPE_POWER_SCALE;
				break;
			case BattleType.Shelling:
				lifeTypeScale = MasterDB.LIFE_BATTLETYPE_SHELLING_SCALE;
				attackTypeScale = MasterDB.ATTACK_BATTLETYPE_SHELLING_SCALE;
				speedTypeScale = MasterDB.SPEED_BATTLETYPE_SHELLING_SCALE;
				break;
			case BattleType.Speed:
				lifeTypeScale = MasterDB.LIFE_BATTLETYPE_SPEED_SCALE;
				attackTypeScale = MasterDB.ATTACK_BATTLETYPE_SPEED_SCALE;
				speedTypeScale = MasterDB.SPEED_BATTLETYPE_SPEED_SCALE;
				break;
			}
			
			//計算
			life = Mathf.CeilToInt(Mathf.Lerp((float)chara.Life, (float)chara.MaxLife, t) * lifeTypeScale);
			attack = Mathf.CeilToInt(Mathf.Lerp((float)chara.Attack, (float)chara.MaxAttack, t) * attackTypeScale);
			speed = Mathf.Lerp(chara.Speed, chara.MaxSpeed, t) * speedTypeScale;
		}
		/*
		 * 指定した経験値からレベルアップを行う
		 * level	    現在　Lv
		 * exp		    加算　経験値
		 * remainderExp	戻り　レベルアップしてあまった経験値
		 */
		public void LevelUp( string charaGUID, int exp, ref int level, ref int remainderExp )
		{
			// Starts from the character's saved level and exp plus the gained exp, and spends
			// exp-table rows until one costs more than what remains. The results come back only
			// through level and remainderExp; the box entry itself is not changed.
			CharacterData boxData = GetBoxCharacter(charaGUID);
			CharacterTable chara = GetCharacter(boxData.ID);
			List<ExpTable> table = m_expTable.list;
			remainderExp = boxData.exp;

			remainderExp = remainderExp + exp;
			level = boxData.level;
			// Index rank - 1 picks the cap, so the character's rank needs to be 1–6.
			int[] MAX_LEVELS = { MasterDB.Rank_1_MAX_LEVEL, MasterDB.Rank_2_MAX_LEVEL, MasterDB.Rank_3_MAX_LEVEL, MasterDB.Rank_4_MAX_LEVEL, MasterDB.Rank_5_MAX_LEVEL, MasterDB.Rank_6_MAX_LEVEL };
			int rank = chara.Rank;
			// Row level - 1 holds the cost of leaving the current level, so the table is read by
			// position from there.
			for( int i = level - 1; i < table.Count; i++ )
			{
				// A level is gained only when exp strictly exceeds the cost. For example, level 1
				// with 0 saved exp, 150 gained and a first row costing 100 leaves 50 at level 2.
				// If the next row costs 200, the loop stops there.
				if( remainderExp - table[i].Exp > 0 )
				{
					//最大レベルを超えない場合
					if(level >= MAX_LEVELS[rank - 1])
					{
						// At the rank cap, the level is pinned and the leftover exp is dropped to
						// 0.
						level = MAX_LEVELS[rank - 1];
						remainderExp = 0;
						break;
					}

					remainderExp = remainderExp - table[i].Exp;
					level = level + 1;
				}
				else
				{
					break;
				}
			}
		}

		/*
		 * ユーザーランクアップ
		 */
		public void UserRankUp( int exp )
		{
			// Adds exp and then caps the total at the sum of all rank rows. For example, rows of
			// 100 and 200 cap user Exp at 300, however much is added.
			UserData user = m_saveData.Data.user;
			List<UserRankExpTable> table = m_userRankExpTable.list;

			user.Exp += exp;

			//取得経験値が超えたかをチェック
			int totalExp = 0;
			for(int i = 0; i < table.Count; i++)
			{
				totalExp += table[i].Exp;
			}
			//経験値が超えていた場合
			if(user.Exp > totalExp)
			{
				user.Exp = totalExp;
			}
		}

		/*
		 * 次ランクまでの経験値を計算して取得する
		 *  t		戻り	ゲージ表示用の割合（0~1）
		 */
		public int CalcNextRankExp( ref float t )
		{
			// Walks the cumulative rank thresholds to the first one the user has not passed. It
			// returns the exp still needed and sets t to that amount as a share of the step's
			// size.
			UserData user = m_saveData.Data.user;
			List<UserRankExpTable> table = m_userRankExpTable.list;
			
			int remainderExp = 0;
			int totalExp = 0;

			int i;
			for(i = 0; i < table.Count; i++)
			{
				totalExp += table[i].Exp;
				if(totalExp >= user.Exp)
				{
					//取得した次ランクまでの経験値
					remainderExp = totalExp - user.Exp;
					// When the user sits exactly on a threshold, the whole of the next step is
					// reported as still needed.
					if(remainderExp == 0 &&
					   table.Count > i + 1)
					{
						remainderExp = table[i+1].Exp;
					}
					break;
				}
			}

			if(totalExp > user.Exp){
				// For example, with rows of 100 and 200 and user Exp 150, the threshold is 300:
				// the method returns 150 and t is 150 / 200 = 0.75. An exact threshold or Exp past
				// the last row sets t to 0.
				t = (float)remainderExp / (float)table[i].Exp;
			} else {
				t = 0;
			}

			return remainderExp;
		}


		/*
		 * 武器マスターを取得
		 */
		public WeaponTable GetWeapon(int weaponID)
		{
			var table = from tb in m_weaponTable.list where tb.ID == weaponID select tb;
            if (table.Count() > 0)
            {
                return table.First();
            }
			return null;	
		}
        /*
         * ボムマスターを取得
         */
        public BombTable GetBomb(int bombID)
        {
            var table = from tb in m_bombTable.list where tb.ID == bombID select tb;
            if (table.Count() > 0)
            {
                return table.First();
            }
            return null;
        }
		/*
		 * スキルマスターを取得
		 */
		public SkillTable GetSkill(int skillID)
		{  
			var table = from tb in m_skillTable.list where tb.ID == skillID select tb;  
			if(table.Count() > 0){  
				return table.First();  
			}
			return null;
		}
		/*
		 * ミッションテーブルを取得
		 */
		public List<MissionTable> GetMissions()
		{
			return m_missionTable.list;
		}
		/*
		 * ミッション情報を取得
		 */
		public MissionTable GetMission(int missionID)
		{
			var table = from tb in m_missionTable.list where tb.ID == missionID select tb;
			if(table.Count() > 0){
				return table.First();
			}
			return null;
		}
		/*
		 * ミッション状態を取得
		 */
		public List<MissionState> GetMissionStates()
		{
			return m_saveData.Data.mission.list;
		}
		/*
		 * ミッション状態を取得
		 */
		public MissionState GetMissionState(int missionID)
		{
			var table = from tb in m_saveData.Data.mission.list where tb.ID == missionID select tb;
			if(table.Count() > 0){
				return table.First();
			}
			return null;
		}
		/*
		 * ミッションの状態更新
		 */
		public void UpdateMissionStates()
		{
			// Adds a MissionState for each mission whose prerequisite is met and which has no
			// state yet. Existing states are never removed, so calling this again only unlocks
			// newer missions.
			List<MissionTable> missionTable = GetMissions();
			foreach(MissionTable mission in missionTable){
				if(MissionConditions(mission))
				{
					var table = from tb in m_saveData.Data.mission.list where tb.ID == mission.ID select tb;
					if(table.Count() == 0){
						MissionState state = new MissionState();
						state.ID = mission.ID;
						m_saveData.Data.mission.list.Add(state);
					}
				}
			}
		}
		/*
		 * ミッションテーブルの開始条件
		 */
		bool MissionConditions(MissionTable mission)
		{
			//条件なし
			if(mission.Conditions < 0) return true;

			// A non-negative Conditions value is the ID of a mission that must be cleared first. A
			// prerequisite with no saved state counts as not cleared.
			MissionTable conditions = GetMission(mission.Conditions);
			//条件のミッションをクリアしていたら成立
			if(IsMissionClear(conditions))
				return true;
			
			//それ以外は成立なし
			return false;
		}
		/*
		 * ミッションクリア確認
		 */
		public bool IsMissionClear(MissionTable missionTable)
		{
			// A mission with no saved state counts as not cleared.
			MissionState state = GetMissionState(missionTable.ID);
			if(state == null) return false;

			return state.clearFlag;
		}

		/*
		 * スコア情報を取得
		 */
		public ScoreData GetScore()
		{
			return m_saveData.Data.score;
		}

		/*
		 * 交換リストを取得
		 */
		public List<TradeTable> GetTradeList()
		{
			return m_tradeTable.list;
		}

		/*
		 * 属性情報を取得
		 */
		public AttributeTable GetAttribute(THStrike.Attribute attribute)
		{
			// Compares the row ID with the integer value of the THStrike.Attribute enum.
			var table = from data in m_attributeTable.list where data.ID == (int)attribute select data;
			if(table.Count() > 0)
			{
				return table.First();
			}
			return null;
		}
		/*
		 * タイプ情報を取得
		 */
		public TypeTable GetCharacterType(int id)
		{
			var table = from data in m_typeTable.list where data.ID == id select data;
			if(table.Count() > 0)
			{
				return table.First();
			}
			return null;
		}
		/*
		 * バトルタイプ情報を取得
		 */
		public BattleTypeTable GetBattleType(int id)
		{
			var table = from data in m_battleTypeTable.list where data.ID == id select data;
			if(table.Count() > 0)
			{
				return table.First();
			}
			return null;
		}
		/*
		 * アビリティ情報を取得
		 */
		public AbilityTable GetAbility(int id)
		{
			var table = from data in m_abilityTable.list where data.ID == id select data;
			if(table.Count() > 0)
			{
				return table.First();
			}
			return null;
		}

		/*
		 * BGM音量取得
		 */
		public float GetBGMVolume()
		{
			// Audio and language settings live in the save data, so changes made through the
			// setters persist only after Save runs.
			return m_saveData.Data.settings.BGMVolume;
		}
		/*
		 * SE音量取得
		 */
		public float GetSEVolume()
		{
			return m_saveData.Data.settings.SEVolume;
		}
		/*
		 * アプリの言語設定を取得
		 */
		public string GetLanguage()
		{
			return m_saveData.Data.settings.Language;
		}

		/*
		 * BGM音量設定
		 */
		public void SetBGMVolume(float vol)
		{
			m_saveData.Data.settings.BGMVolume = vol;
		}
		/*
		 * SE音量設定
		 */
		public void SetSEVolume(float vol)
		{
			m_saveData.Data.settings.SEVolume = vol;
		}
		/*
		 * アプリの言語を設定
		 */
		public void SetLanguage(string lang)
		{
			m_saveData.Data.settings.Language = lang;
		}
	}
}
