/*
 * Stores eight teams of four character GUID slots each for the save file. TeamID keeps its slots
 * in a fixed array and also exposes them as GUID_A to GUID_D, which read and write indexes 0 to 3.
 */
namespace MelmeRa.THStrike{
	[System.Serializable]
	public class TeamData
    {
        public TeamID team_1;
        public TeamID team_2;
        public TeamID team_3;
        public TeamID team_4;
        public TeamID team_5;
        public TeamID team_6;
        public TeamID team_7;
        public TeamID team_8;

        public TeamData()
        {
            this.team_1 = new TeamID();
			this.team_2 = new TeamID();
			this.team_3 = new TeamID();
			this.team_4 = new TeamID();
			this.team_5 = new TeamID();
			this.team_6 = new TeamID();
			this.team_7 = new TeamID();
			this.team_8 = new TeamID();
        }

		public TeamID[] teamIDList
		{
			get
			{
				// Builds a new array on each call, but its elements are the same TeamID objects,
				// so editing a returned team changes the saved data while replacing an array entry
				// does not.
				TeamID[] teamIds = new TeamID[]{ team_1, team_2, team_3, team_4, team_5, team_6, team_7, team_8 };
				return teamIds;
			}
		}
    }

	[System.Serializable]
	public class TeamID
	{
		public const int COUNT = 4;
		public string[] guidArray = new string[COUNT];

		public TeamID()
		{
			// Fills every slot with an empty string so that no slot is null.
			for( int i = 0; i < TeamID.COUNT; i++ )
			{
				guidArray[i] = string.Empty;
			}
		}

		public TeamID(string GUID_A, string GUID_B, string GUID_C, string GUID_D)
        {
			this.GUID_A = GUID_A;
			this.GUID_B = GUID_B;
            this.GUID_C = GUID_C;
			this.GUID_D = GUID_D;
        }

		public string GUID_A 
		{ 
			get { 
				return this.guidArray[ 0 ];
			} 
			set {
				this.guidArray[ 0 ] = value; 
			}
		}
		public string GUID_B 
		{ 
			get { 
				return this.guidArray[ 1 ]; 
			} 
			set { 
				this.guidArray[ 1 ] = value; 
			} 
		}
		public string GUID_C 
		{ 
			get { 
				return this.guidArray[ 2 ]; 
			} 
			set { 
				this.guidArray[ 2 ] = value; 
			} 
		}
		public string GUID_D 
		{ 
			get { 
				return this.guidArray[ 3 ]; 
			} 
			set { 
				this.guidArray[ 3 ] = value; 
			} 
		}
	}
}
