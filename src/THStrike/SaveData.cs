/*
 * Aggregates every save section into one serializable object, each created with its own defaults.
 */
namespace MelmeRa.THStrike{
	[System.Serializable]
	public class SaveData
    {
        public UserData           user           = new UserData();
        public GalleryData        gallery        = new GalleryData();
        public CharacterBoxData   characterBox   = new CharacterBoxData();
		public ItemBoxData        itemBox        = new ItemBoxData();
        public MissionStateData   mission        = new MissionStateData();
		public QuestClearStateData questClearState = new QuestClearStateData();
		public ScoreData          score          = new ScoreData();
		public SettingData        settings       = new SettingData();
        public TeamData           team           = new TeamData();

        // 新規のSaveData作成用コンストラクタ.
		public SaveData()
        {
			// アルシエルが5体ある前提で初期化.
			for( int i = 0; i < 5; i++ )
			{
				// Seeds five characters with IDs 5 through 9, each at luck 5 and level 10.
				CharacterData characterData = new CharacterData();
				characterData.luck = 5;
				characterData.ID   = 5 + i;
				characterData.level = 10;
				this.characterBox.characterDataList.Add(characterData);
			}

			for( int i = 0; i < TeamID.COUNT; i++ )
			{
				// Team 1 takes the GUID values of the first four of these characters, so the list
				// must hold at least TeamID.COUNT entries.
				this.team.team_1.guidArray[i] = this.characterBox.characterDataList[i].GUID;
			}
        }
    }
}
