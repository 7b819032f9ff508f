/*
 * Row types for the master tables that MasterDB loads through CSVTable<T>, one class per CSV file,
 * each made only of auto-properties. MasterDB looks up most rows by ID with a linear search that
 * returns the first match. ExpTable and UserRankExpTable rows are also read by position, and
 * DropItemTable rows are found by Attribute.
 */
using System;

namespace MelmeRa
{
	/// <summary>
	/// Life, Attack and Speed are the values at t = 0, and MaxLife, MaxAttack and MaxSpeed the
	/// values at t = 1, between which CalcCharacterStatus interpolates. Rank picks the level cap.
	/// </summary>
	public class CharacterTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public int Life { get; set; }
		public int Attack { get; set; }
		public float Speed { get; set; }
		public int MaxLife { get; set; }
		public int MaxAttack { get; set; }
		public float MaxSpeed { get; set; }
		public int AddLife { get; set; }
		public int AddAttack { get; set; }
		public float AddSpeed { get; set; }
		public int PhysicsType { get; set; }
		public int Type { get; set; }
		/// <summary>
		/// CalcCharacterStatus casts this to the BattleType enum to choose the stat multipliers.
		/// </summary>
		public int BattleType { get; set; }
		/// <summary>
		/// Both gacha lists include only rows with GrowthType 0.
		/// </summary>
		public int GrowthType { get; set; }
		public int WeaponID { get; set; }
		public int SubWeaponID { get; set; }
		public int BombID { get; set; }
		public int Rank { get; set; }
		public int SkillID { get; set; }
		public int Ability1 { get; set; }
		public int Ability2 { get; set; }
		public int GageAbility1 { get; set; }
		public int GageAbility2 { get; set; }
		public int Attribute1 { get; set; }
		public int Attribute2 { get; set; }
		public int Attribute3 { get; set; }
		public int Attribute4 { get; set; }
		public int EvolutionID { get; set; }
		public int GodID { get; set; }
		public int FantasyID { get; set; }
		public int PrevID { get; set; }
		/// <summary>
		/// From rank 5 up, coin gacha excludes rows whose Tag is Character, while gold gacha
		/// requires that tag.
		/// </summary>
		public string Tag { get; set; }
		public float GageSpeed { get; set; }
		public int CharaID { get; set; }
		public int Material { get; set; }
	}

	public class AutoNameTable
	{
		public string Name { get; set; }
		public int Type { get; set; }
	}

	public class GimmickTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public bool Attack { get; set; }
		public bool Attribute { get; set; }
		public bool IsChild { get; set; }
		public bool Angle { get; set; }
		public bool Sync { get; set; }
	}

	public class ObjectTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public bool Attack { get; set; }
		public bool Angle { get; set; }
	}

	public class TypeTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Tag { get; set; }
	}

	/// <summary>
	/// GetAttribute matches ID against the integer value of THStrike.Attribute.
	/// </summary>
	public class AttributeTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
	}

	public class AbilityTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Tag { get; set; }
		public float Value1 { get; set; }
		public float Value2 { get; set; }
		public float Value3 { get; set; }
	}

	public class WeaponTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Comment { get; set; }
		public int Attack { get; set; }
		public int MaxAttack { get; set; }
		public string Tag { get; set; }
		public int Count { get; set; }
		public int RapidCount { get; set; }
		public float Scale { get; set; }
	}

	public class EnemyWeaponTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Tag { get; set; }
		public float Scale { get; set; }
		public bool BulletType { get; set; }
		public bool Attribute { get; set; }
		public bool AimType { get; set; }
		public bool Distance { get; set; }
		public bool Speed { get; set; }
		public bool Rad { get; set; }
		public bool AngleShift { get; set; }
		public bool BulletCount { get; set; }
		public bool Ailment { get; set; }
		public bool Reflection { get; set; }
		public bool Range { get; set; }
		public bool Buffer { get; set; }
	}

	/// <summary>
	/// GetStages returns the whole list of these rows.
	/// </summary>
	public class StageTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
	}

	public class BattleTypeTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
	}

	public class BombTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public int Turn { get; set; }
		public int Attack { get; set; }
		public float MagAttack { get; set; }
		public float MagSpeed { get; set; }
		public int Count { get; set; }
		public int Rapid { get; set; }
		public int Killer { get; set; }
		public float Value1 { get; set; }
		public float Value2 { get; set; }
		public float Value3 { get; set; }
		public string Tag { get; set; }
		public string Comment { get; set; }
		public float Scale { get; set; }
	}

	/// <summary>
	/// GetEvolutionMaterial matches ID against the character ID it is given.
	/// </summary>
	public class EvolutionMaterialTable
	{
		public int ID { get; set; }
		public int Item_1 { get; set; }
		public int Item_2 { get; set; }
		public int Item_3 { get; set; }
		public int Item_4 { get; set; }
		public int Item_5 { get; set; }
		public int Count_1 { get; set; }
		public int Count_2 { get; set; }
		public int Count_3 { get; set; }
		public int Count_4 { get; set; }
		public int Count_5 { get; set; }
	}

	public class MaterialTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public int Attribute { get; set; }
	}

	/// <summary>
	/// LevelUp reads these rows by position starting at level - 1, so their order must follow the
	/// levels. GetNextLevelExp instead matches on the Level column.
	/// </summary>
	public class ExpTable
	{
		public int Level { get; set; }
		/// <summary>
		/// Exp needed to advance one level from the level at this row's position.
		/// </summary>
		public int Exp { get; set; }
	}

	public class MissionTable
	{
		public int ID { get; set; }
		public int MissionType { get; set; }
		public string Name { get; set; }
		public int ItemType { get; set; }
		public int ItemID { get; set; }
		public int ItemCount { get; set; }
		public int Value1 { get; set; }
		public int Value2 { get; set; }
		/// <summary>
		/// The ID of a prerequisite mission, or a negative value when there is no prerequisite.
		/// </summary>
		public int Conditions { get; set; }
		public bool OneTime { get; set; }
		public string QuestID { get; set; }
	}

	public class PhysicsTypeTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// GetProbability finds a row by ID.
	/// </summary>
	public class ProbabilityTable
	{
		public int ID { get; set; }
		public int Rank6 { get; set; }
		public int Rank5 { get; set; }
		public int Rank4 { get; set; }
		public int Rank3 { get; set; }
		public int Rank2 { get; set; }
		public int Rank1 { get; set; }
	}

	public class SkillTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Comment { get; set; }
	}

	public class TradeTable
	{
		public int ID { get; set; }
		public int Type { get; set; }
		public int ItemID { get; set; }
		public int Count { get; set; }
		public int TargetRank { get; set; }
		public int TargetLuck { get; set; }
	}

	/// <summary>
	/// GetRank, UserRankUp and CalcNextRankExp sum these rows in order into cumulative thresholds,
	/// so each Exp is the step from the previous rank, not a running total.
	/// </summary>
	public class UserRankExpTable
	{
		/// <summary>
		/// GetRank adds 1 to the Rank of the last threshold reached.
		/// </summary>
		public int Rank { get; set; }
		public int Exp { get; set; }
	}

	public class GrowthTypeTable
	{
		public int ID { get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// One row per attribute, which GetDropItemTable finds by the Attribute column instead of an
	/// ID.
	/// </summary>
	public class DropItemTable
	{
		public int Attribute { get; set; }
		public int Drop1 { get; set; }
		public int Drop2 { get; set; }
		public int Drop3 { get; set; }
		public int Drop4 { get; set; }
		public int Drop5 { get; set; }
		public int Drop6 { get; set; }
		public int Drop7 { get; set; }
		public int Drop8 { get; set; }
		public int Drop9 { get; set; }
		public int Drop10 { get; set; }
		public int Drop1_Prob { get; set; }
		public int Drop2_Prob { get; set; }
		public int Drop3_Prob { get; set; }
		public int Drop4_Prob { get; set; }
		public int Drop5_Prob { get; set; }
		public int Drop6_Prob { get; set; }
		public int Drop7_Prob { get; set; }
		public int Drop8_Prob { get; set; }
		public int Drop9_Prob { get; set; }
		public int Drop10_Prob { get; set; }
	}
}
