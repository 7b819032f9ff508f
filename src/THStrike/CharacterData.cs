using System;

namespace MelmeRa.THStrike
{
	/// <summary>
	/// One character in the player's box. It is saved as JSON inside SaveData and sent over the
	/// network field by field, so the public fields keep the order GeneratedNetworkCode uses.
	/// </summary>
	[Serializable]
	public class CharacterData
	{
		public int    ID;
		public int    luck;
		public int    level;
		public int    exp;
		public int    addLife;
		public int    addAttack;
		public float  addSpeed;
		public bool   lockFlag;
		public bool   likeFlag;
		public string GUID;
		public string dateTime;

		/// <summary>
		/// A new character at level 1 with a GUID of its own, because the box and the teams find
		/// characters by GUID. dateTime is the moment it joined the box.
		/// </summary>
		public CharacterData()
		{
			level    = 1;
			GUID     = Guid.NewGuid().ToString();
			dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// A copy of src that keeps its GUID, so the copy still names the same box character.
		/// </summary>
		public CharacterData(CharacterData src)
		{
			ID        = src.ID;
			luck      = src.luck;
			level     = src.level;
			exp       = src.exp;
			addLife   = src.addLife;
			addAttack = src.addAttack;
			addSpeed  = src.addSpeed;
			lockFlag  = src.lockFlag;
			likeFlag  = src.likeFlag;
			GUID      = src.GUID;
			dateTime  = src.dateTime;
		}
	}
}
