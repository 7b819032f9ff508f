using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.THStrike
{
	/// <summary>
	/// The game's own battle and evaluation rules: attribute affinity, ability multipliers,
	/// battle type scales, chance rolls, curved moves and the difficulty score of a level.
	/// </summary>
	public static class GameMath
	{
		/// <summary>
		/// Extra damage of an attribute advantage at AttributePower 1: Fire on Wood deals 1.5
		/// times, Wood on Fire 1 / 1.5 times.
		/// </summary>
		private const float ATTRIBUTE_ADVANTAGE_BONUS = 0.5f;

		// Bomb attack per battle type. Shelling gives up attack, life and speed (MasterDB's
		// battle type scales) for the strongest bomb; Power hits as hard with its bomb as with
		// its weapons.
		private const float BOMB_ATTACK_BATTLETYPE_BALANCE_SCALE = 1.0f;
		private const float BOMB_ATTACK_BATTLETYPE_POWER_SCALE = 1.2f;
		private const float BOMB_ATTACK_BATTLETYPE_SHELLING_SCALE = 1.5f;
		private const float BOMB_ATTACK_BATTLETYPE_SPEED_SCALE = 1.0f;

		// Level score: one point per this much enemy life, one point per this much weapon damage
		// a turn, and a fixed amount for every stage, the boss stage included.
		private const float LIFE_PER_POINT = 1000.0f;
		private const float WEAPON_DAMAGE_PER_POINT = 100.0f;
		private const float STAGE_POINT = 5.0f;

		private static float s_attributePower = 1.0f;

		/// <summary>
		/// The level's attributePower, set by NextStage. It scales the attribute advantage: 0
		/// turns the affinity off, 2 doubles its bonus. Values below 0 count as 0.
		/// </summary>
		public static float AttributePower
		{
			get { return s_attributePower; }
			set { s_attributePower = value; }
		}

		/// <summary>
		/// Damage multiplier of the attribute affinity alone. Fire beats Wood, Wood beats Water,
		/// Water beats Fire, and Light and Dark each beat the other; the advantage gives
		/// 1 + 0.5 * AttributePower and the reverse its inverse. None, and any other pair, gives 1.
		/// </summary>
		public static float AttributeDamageScale(Attribute attacker, Attribute receiver)
		{
			float advantage = 1.0f + ATTRIBUTE_ADVANTAGE_BONUS * Mathf.Max(0.0f, s_attributePower);

			if (IsStrongAgainst(attacker, receiver))
			{
				return advantage;
			}
			if (IsStrongAgainst(receiver, attacker))
			{
				return 1.0f / advantage;
			}
			return 1.0f;
		}

		/// <summary>
		/// The whole multiplier of a hit: the attribute affinity times the abilities of both
		/// sides. Attacker's Killer (value1 = CharacterType, value2 = scale) applies when the
		/// receiver is of that type; CounterKiller (value1 = scale) applies against the type that
		/// last hurt the attacker. Either sets killer. Receiver's Resist (value1 = Attribute,
		/// value2 = scale) applies to hits of that attribute, AllResist (value1 = scale) to every
		/// hit with an attribute. Gauge abilities count only after a successful gauge, and an
		/// ability lock turns off all of them.
		/// </summary>
		public static float DamageMagnification(IActorInterface attacker, IActorInterface receiver, ref bool killer)
		{
			float scale = AttributeDamageScale(attacker.attribute, receiver.attribute);

			foreach (var ability in ActiveAbilities(attacker))
			{
				switch (ability.ability)
				{
					case Ability.Killer:
						if (receiver.characterType == (CharacterType)(int)ability.value1)
						{
							scale *= ability.value2;
							killer = true;
						}
						break;
					case Ability.CounterKiller:
						if (attacker.lastDamageEnemyType != CharacterType.Unknown && receiver.characterType == attacker.lastDamageEnemyType)
						{
							scale *= ability.value1;
							killer = true;
						}
						break;
				}
			}

			foreach (var ability in ActiveAbilities(receiver))
			{
				switch (ability.ability)
				{
					case Ability.Resist:
						if (attacker.attribute == (Attribute)(int)ability.value1)
						{
							scale *= ability.value2;
						}
						break;
					case Ability.AllResist:
						if (attacker.attribute != Attribute.None)
						{
							scale *= ability.value1;
						}
						break;
				}
			}

			return scale;
		}

		/// <summary>
		/// Weapon attack multiplier of a battle type, the same as MasterDB's attack scales.
		/// </summary>
		public static float GetBattleTypeAtkScale(BattleType battleType)
		{
			switch (battleType)
			{
				case BattleType.Balance:  return MasterDB.ATTACK_BATTLETYPE_BALANCE_SCALE;
				case BattleType.Power:    return MasterDB.ATTACK_BATTLETYPE_POWER_SCALE;
				case BattleType.Shelling: return MasterDB.ATTACK_BATTLETYPE_SHELLING_SCALE;
				case BattleType.Speed:    return MasterDB.ATTACK_BATTLETYPE_SPEED_SCALE;
			}
			return 1.0f;
		}

		/// <summary>
		/// Bomb attack multiplier of a battle type.
		/// </summary>
		public static float GetBattleTypeBombAtkScale(BattleType battleType)
		{
			switch (battleType)
			{
				case BattleType.Balance:  return BOMB_ATTACK_BATTLETYPE_BALANCE_SCALE;
				case BattleType.Power:    return BOMB_ATTACK_BATTLETYPE_POWER_SCALE;
				case BattleType.Shelling: return BOMB_ATTACK_BATTLETYPE_SHELLING_SCALE;
				case BattleType.Speed:    return BOMB_ATTACK_BATTLETYPE_SPEED_SCALE;
			}
			return 1.0f;
		}

		/// <summary>
		/// True with a chance of value out of max: 0 never, max or more always.
		/// </summary>
		public static bool CalcProbability(int value, int max)
		{
			return UnityEngine.Random.Range(0, max) < value;
		}

		/// <summary>
		/// The point at t (0 to 1) on the quadratic Bezier curve from start to end bent toward
		/// control.
		/// </summary>
		public static Vector2 BezierTo(Vector2 start, Vector2 end, Vector2 control, float t)
		{
			float u = 1.0f - t;
			return u * u * start + 2.0f * u * t * control + t * t * end;
		}

		/// <summary>
		/// Difficulty score of a level on one scale: a point per 1000 enemy life, a point per 100
		/// weapon damage a turn (attack x bullets x shots / turns between shots) and 5 per stage,
		/// the boss's own stage included. A new level scores 20, a short hand-made one 30 to 100,
		/// a long one with strong enemies thousands (Dropper's bands go up to 10000).
		/// </summary>
		public static int StageEvaluation(LevelFileData levelData)
		{
			float score = 0.0f;

			foreach (var stage in levelData.stages)
			{
				score += STAGE_POINT;
				foreach (var data in stage.objects)
				{
					score += ObjectEvaluation(data);
				}
			}

			score += STAGE_POINT + ObjectEvaluation(levelData.boss);

			return (int)score;
		}

		/// <summary>
		/// Score of one enemy or object: its life gauges and the weapons of all its patterns.
		/// </summary>
		private static float ObjectEvaluation(LevelFileData.ObjectData data)
		{
			float score = 0.0f;

			foreach (var life in data.lifes)
			{
				score += life.life / LIFE_PER_POINT;
			}
			foreach (var pattern in data.patterns)
			{
				foreach (var weapon in pattern.weapons)
				{
					float damage = (float)weapon.attack * weapon.bulletCount * weapon.shotCount / Mathf.Max(1, weapon.turn);
					score += damage / WEAPON_DAMAGE_PER_POINT;
				}
			}

			return score;
		}

		/// <summary>
		/// True when the first attribute beats the second.
		/// </summary>
		private static bool IsStrongAgainst(Attribute attacker, Attribute receiver)
		{
			switch (attacker)
			{
				case Attribute.Fire:  return receiver == Attribute.Wood;
				case Attribute.Wood:  return receiver == Attribute.Water;
				case Attribute.Water: return receiver == Attribute.Fire;
				case Attribute.Light: return receiver == Attribute.Dark;
				case Attribute.Dark:  return receiver == Attribute.Light;
			}
			return false;
		}

		/// <summary>
		/// The abilities an actor uses now: its two abilities, plus its two gauge abilities after
		/// a successful gauge; none under an ability lock. Unset abilities are skipped.
		/// </summary>
		private static IEnumerable<AbilityData> ActiveAbilities(IActorInterface actor)
		{
			var ailment = actor as IAilment;
			if (ailment != null && ailment.statusAilments != null &&
				ailment.statusAilments.Exists(data => data.statusAilmentType == StatusAilment.AbilityLock))
			{
				yield break;
			}

			if (actor.ability1 != null) yield return actor.ability1;
			if (actor.ability2 != null) yield return actor.ability2;
			if (actor.gageSuccessFlag)
			{
				if (actor.gageAbility1 != null) yield return actor.gageAbility1;
				if (actor.gageAbility2 != null) yield return actor.gageAbility2;
			}
		}
	}
}
