/*
 * Brings each master data row into an in-process battle and checks that it acts. Rows reads a CSV
 * from the output folder's Resources; RowNumbers turns that into one theory case per row; Quests
 * and Patterns load the shipped levels, and their settings are reused for enemy weapons, gimmicks
 * and medical data. Each test calls Battle with four character IDs and the enemy data, places the
 * balls, then fires a weapon or flicks a ball. It then polls Until the battle state changes,
 * keeping peak values along the way, since helpers, bullets and buffs may be gone by the end. The
 * assertion chosen depends on the kind of thing named in the row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using UnityEngine;
using Xunit;
using Attribute = MelmeRa.THStrike.Attribute;

namespace Bridavo.Tests
{
	/// <summary>
	/// Every weapon, bomb, enemy weapon, gimmick, object and item, brought into a battle (scene GamePlay, built in this
	/// process through the host's builders) by its master data row and the shipped quests' settings, acting there.
	/// </summary>
	public class WeaponTests : InProcessBattle
	{
		/// <summary>The shipped quests (src/Resources/Levels).</summary>
		private static List<LevelFileData> Quests()
		{
			// Every .txt file in the level tree, subfolders included, is read as a LevelFileData
			// JSON.
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels");
			return Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories).Select(f => JsonUtility.FromJson<LevelFileData>(File.ReadAllText(f))).ToList();
		}

		private static IEnumerable<LevelFileData.Pattern> Patterns(LevelFileData level)
		{
			// This collects the patterns of every stage object and of the boss into one sequence.
			return level.stages.SelectMany(s => s.objects).Concat(new[] { level.boss }).SelectMany(o => o.patterns);
		}

		/// <summary>Rows of a master table (CSV/name), split.</summary>
		private static List<string[]> Rows(string name)
		{
			// The first two lines are the type and name headers. Blank lines are dropped, and
			// cells are split on plain commas, so no cell can hold a comma.
			return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "CSV", name + ".csv")).Skip(2)
				.Where(l => l.Length > 0).Select(l => l.Split(',')).ToList();
		}

		private static int Damage(Enemy e)
		{
			// Damage is taken against the current life bar; for example, maxLifes[maxLifeIndex] =
			// 500 and life = 320 give 180.
			return e.maxLifes[e.maxLifeIndex] - e.life;
		}

		/// <summary>The row numbers of a master data table, one test case each.</summary>
		public static IEnumerable<object[]> RowNumbers(string table)
		{
			// The table is read when the cases are discovered, so the number of cases always
			// follows the CSV's rows.
			return Enumerable.Range(0, Rows(table).Count).Select(i => new object[] { i });
		}

		/// <summary>Eight enemies in a ring around (0, 0.5), where the firing ball is stood.</summary>
		private static LevelFileData.ObjectData[] Ring()
		{
			// Angles step by 45 degrees at radius 0.85; k = 2 gives (0, 1.35), straight above the
			// centre.
			return Enumerable.Range(0, 8).Select(k => Enemy(0.85f * Mathf.Cos(k * Mathf.PI / 4f), 0.5f + 0.85f * Mathf.Sin(k * Mathf.PI / 4f))).ToArray();
		}

		[Theory]
		[MemberData(nameof(RowNumbers), "Weapon")]
		public void PlayerWeapon_FiredByItsCharactersBall_StrikesTheEnemiesAroundIt(int row)
		{
			// Column 15 of Characters is a main weapon row and column 16 a sub weapon row; the
			// first character whose either column matches is used.
			string[] chara = Rows("Characters").First(c => c[15] == row.ToString() || c[16] == row.ToString());
			// The chosen character is put first, so Ball.ballList[0] is its ball, and characters
			// 5, 6 and 7 fill the team.
			Battle(new[] { int.Parse(chara[0]), 5, 6, 7 }, Ring());
			Ball ball = Ball.ballList[0];
			Ball mover = Ball.ballList[1];
			ball.transform.position = new Vector3(0f, 0.5f, 0f);
			mover.body.velocity = new Vector2(0f, 1f);

			(chara[15] == row.ToString() ? ball.weapon : ball.subWeapon).Fire(mover, 1f);
			// The speed is read right after Fire and before any time passes, so a SpeedUp boost
			// shows before friction or collisions change it.
			float speed = mover.body.velocity.magnitude;
			EngineHost.Run(4f);

			// Column 5 is the weapon kind; SpeedUp rows deal no damage, so they are checked by the
			// mover's speed instead.
			if (Rows("Weapon")[row][5] == "SpeedUp")
			{
				Assert.True(speed > 5f, "speed " + speed);
			}
			else
			{
				Assert.True(Enemies().Sum(Damage) > 0, Rows("Weapon")[row][5] + " did no damage");
			}
			// After four seconds every bullet must have left play.
			Assert.Equal(0, Bullet.bulletCount);
		}

		[Fact]
		public void Shot_HoldsItsWeaponsAttribute_DamagesByTheAttributeRule()
		{
			// Shrine Apprentice's Fire shots among Wood fairies (Fire is strong against Wood) and Light ghosts (even).
			LevelFileData.ObjectData[] ring = Ring();
			for (int k = 0; k < ring.Length; k++)
			{
				// Even ring positions get enemy id 0 and odd ones id 4, giving four of each
				// attribute.
				ring[k].id = k % 2 == 0 ? 0 : 4;
			}
			Battle(new[] { 5, 6, 7, 8 }, ring);
			Ball ball = Ball.ballList[0];
			ball.transform.position = new Vector3(0f, 0.5f, 0f);
			Dictionary<Attribute, int> hits = new Dictionary<Attribute, int>();
			foreach (Enemy e in Enemies())
			{
				// Only the last damage per attribute is kept, since each enemy of one attribute
				// should take the same amount.
				e.onDamage.AddListener((c, d) => hits[c.attribute] = d);
			}

			ball.weapon.Fire(Ball.ballList[1], 1f);
			EngineHost.Run(4f);

			// Wood damage is 1.5 times Light damage, truncated; for example, Light 101 gives
			// (int)151.5 = 151.
			Assert.Equal((int)(hits[Attribute.Light] * 1.5f), hits[Attribute.Wood]);
		}

		[Fact]
		public void Burst_MeetingAnotherBall_SetsOffThatBallsWeapons()
		{
			Battle(new[] { 2, 5, 6, 7 }, Enemy(0f, 3f));
			Ball ball = Ball.ballList[0];
			Ball other = Ball.ballList[1];
			ball.transform.position = new Vector3(0f, 0f, 0f);
			// The other ball stands 0.85 away, close enough for the burst to meet it.
			other.transform.position = new Vector3(0.85f, 0f, 0f);
			// shotFlag is checked before firing, so that its being cleared afterwards shows the
			// other ball's weapons went off.
			Assert.True(other.weapon.shotFlag);

			ball.weapon.Fire(other, 1f);
			EngineHost.Run(0.5f);

			Assert.False(other.weapon.shotFlag);
		}

		[Theory]
		[MemberData(nameof(RowNumbers), "Bomb")]
		public void Bomb_FlickedByItsCharactersBall_DoesItsWork(int row)
		{
			string[] bombRow = Rows("Bomb")[row];
			// Column 12 holds the bomb's class name, which must match the ball's bomb type.
			string tag = bombRow[12];
			// Column 17 of Characters is the bomb row.
			string[] chara = Rows("Characters").First(c => c[17] == row.ToString());
			Battle(new[] { int.Parse(chara[0]), 5, 6, 7 }, Enemy(-2.4f, -2f), Enemy(-1.2f, -3.4f), Enemy(0.5f, 0.5f), Enemy(2f, 3f));
			Ball ball = Ball.ballList[0];
			Assert.Equal(tag, ball.bomb.GetType().Name);
			// Bombs of bullets, lasers, meteors or helpers: the ball's own blows do nothing, so any damage is the bomb's.
			bool own = tag == "Whip" || tag == "Suction" || tag == "RainbowFist" || tag == "PhysicalChange" || tag == "SpeedAndPowerUp";
			int attack = ball.attack;
			PhysicsType physics = ball.physicsType;
			if (!own)
			{
				// With attack at 0, any damage must come from the bomb itself.
				ball.attack = 0;
			}
			// Halving the team's life leaves room for a heal, such as Suction's, to show.
			Ball.playerLife.life /= 2;
			int life = Ball.playerLife.life;
			Dictionary<CharacterBase, int> hits = new Dictionary<CharacterBase, int>();
			foreach (Enemy e in Enemies())
			{
				// Each enemy's hits are counted, so multi-hit bombs can be checked through the
				// largest count.
				e.onDamage.AddListener((c, d) => hits[c] = (hits.ContainsKey(c) ? hits[c] : 0) + 1);
			}
			// Setting the turn count to its full value, together with bombFlag, makes the bomb go
			// off on this flick.
			ball.bomb.bombTurnCount = ball.bomb.bombTurn;
			ball.bombFlag = true;
			int maxBalls = 0, maxAttack = 0, maxBullets = 0;
			bool changed = false;

			Flick(ball);
			Until(() =>
			{
				maxBalls = Math.Max(maxBalls, Ball.ballList.Count);
				maxAttack = Math.Max(maxAttack, ball.attack);
				maxBullets = Math.Max(maxBullets, Bullet.bulletCount);
				changed |= ball.physicsType != physics;
				return State() != "PlayerTurn";
			});

			int damage = Enemies().Sum(Damage);
			// The most hits taken by any one enemy, or 0 if none was hit.
			int most = hits.Values.DefaultIfEmpty(0).Max();
			switch (tag)
			{
				case "Whip":
				case "Suction":
					// Column 6 is the least number of hits on one enemy. Suction heals by column 9
					// truncated (for example "12.5" gives 12), while Whip must leave life
					// unchanged.
					Assert.True(most >= int.Parse(bombRow[6]), "whip hits " + most);
					Assert.Equal(tag == "Suction" ? (int)float.Parse(bombRow[9]) : 0, Ball.playerLife.life - life);
					break;
				case "RainbowFist":
					// At least column 6 fists must have been in play at once, and some enemy must
					// have taken at least three hits.
					Assert.True(maxBullets >= int.Parse(bombRow[6]) && most >= 3, "fists " + maxBullets + ", hits " + most);
					break;
				case "PhysicalChange":
					Assert.True(changed);
					break;
				case "SpeedAndPowerUp":
					// The peak attack is the original attack times column 4, truncated; for
					// example, 100 × 1.5 = 150.
					Assert.Equal((int)(attack * float.Parse(bombRow[4])), maxAttack);
					break;
				default:
					Assert.True(damage > 0, tag + " did no damage");
					break;
			}
			// DivisionCommander brings the ball count up to seven during the turn, while every
			// other bomb keeps four. The next line checks that the count is back to four
			// afterwards.
			Assert.Equal(tag == "DivisionCommander" ? 7 : 4, maxBalls);
			Assert.Equal(4, Ball.ballList.Count);
			if (own)
			{
				// Bombs that use the ball's own blows must leave its attack where it started.
				Assert.Equal(attack, ball.attack);
			}
		}

		/// <summary>The first weapon setting of each enemy weapon row found in the shipped quests.</summary>
		private static LevelFileData.WeaponData ShippedWeapon(int id)
		{
			// First throws if no shipped quest uses the row, so each row needs a quest setting.
			return Quests().SelectMany(Patterns).SelectMany(p => p.weapons).First(w => w.id == id).Clone();
		}

		[Theory]
		[MemberData(nameof(RowNumbers), "EnemyWeapon")]
		public void EnemyWeapon_AsAShippedQuestSetsIt_StrikesTheBallsOnTheEnemyTurn(int row)
		{
			string[] data = Rows("EnemyWeapon")[row];
			LevelFileData.WeaponData weapon = ShippedWeapon(row);
			// With firstTurn set to 1, the weapon acts on the first enemy turn.
			weapon.firstTurn = 1;
			LevelFileData.ObjectData shooter = Enemy(0f, 1.5f);
			shooter.patterns[0].weapons.Add(weapon);
			// The second enemy at (1.5, 1.5) is the ally that buffing rows are checked against.
			Battle(new[] { 5, 6, 7, 8 }, shooter, Enemy(1.5f, 1.5f));
			Flick(Ball.ballList[0]);
			// The balls are placed only after the player's turn ends, so the flick cannot move
			// them before the enemy acts.
			Until(() => State() != "PlayerTurn");
			// The balls stand around the shooter: next to it, above, below left, right (diagonally for the X laser).
			// The breath's nearest ball stands in front of it, clear of the shooter.
			Vector3[] spots = data[2] == "XLaser"
				? new[] { new Vector3(-0.6f, 0.9f), new Vector3(2f, 3.5f), new Vector3(-2f, 3.5f), new Vector3(2f, -0.5f) }
				: new[] { new Vector3(0f, data[2] == "BreathShot" ? -0.3f : 0.65f), new Vector3(0f, 4.5f), new Vector3(-2.5f, 1.5f), new Vector3(2.5f, 1.5f) };
			for (int i = 0; i < 4; i++)
			{
				Ball.ballList[i].transform.position = spots[i];
			}
			int life = Ball.playerLife.life;

			Until(() => State() == "TurnEnd");

			// Column 15 marks a buffing weapon, which must put the Attack ailment and a positive
			// attackBuf on the ally; any other weapon must lower the team's life.
			if (bool.Parse(data[15]))
			{
				Enemy ally = Enemies().First(e => e.transform.position.x > 1f);
				Assert.Contains(ally.statusAilments, a => a.statusAilmentType == StatusAilment.Attack);
				Assert.True(ally.attackBuf > 0f);
			}
			else
			{
				Assert.True(Ball.playerLife.life < life, data[2] + " did no damage");
			}
			// Column 12 marks a poisoning weapon, which must leave Poison on at least one ball.
			if (bool.Parse(data[12]))
			{
				Assert.Contains(Ball.ballList.SelectMany(b => b.statusAilments), a => a.statusAilmentType == StatusAilment.Poison);
			}
		}

		[Theory]
		[MemberData(nameof(RowNumbers), "Gimmicks")]
		public void Gimmick_PlacedAsAShippedQuestSetsIt_ActsOnABallThatMeetsIt(int row)
		{
			LevelFileData.ObjectData owner = null;
			foreach (LevelFileData level in Quests())
			{
				foreach (LevelFileData.ObjectData o in level.stages.SelectMany(s => s.objects).Concat(new[] { level.boss }))
				{
					LevelFileData.GimmickData found = o.patterns.SelectMany(p => p.gimmicks).FirstOrDefault(g => g.id == row);
					// Only the first match over all quests is used; later matches are skipped.
					if (found != null && owner == null)
					{
						owner = Enemy(o.position.x, o.position.y);
						found = found.Clone();
						found.firstTurn = 1;
						// Every setting (a random pick may place two on one spot).
						found.settingType = 0;
						owner.patterns[0].gimmicks.Add(found);
					}
				}
			}
			LevelFileData.GimmickData gimmick = owner.patterns[0].gimmicks[0];
			// The shipped setting of enemy weapon row 16 is added with firstTurn 2 and turn 9; the
			// barrier branch below relies on the enemy firing.
			LevelFileData.WeaponData laser = ShippedWeapon(16);
			laser.firstTurn = 2;
			laser.turn = 9;
			owner.patterns[0].weapons.Add(laser);
			Battle(new[] { 5, 6, 7, 8 }, owner, Enemy(-1.5f, 3f));
			Flick(Ball.ballList[0]);
			Until(() => State() != "PlayerTurn");
			Ball near = Ball.ballList[2];
			// The third ball stands 0.5 right of and 0.6 below the gimmick's first setup position,
			// so a wind can act on it during the enemy turn.
			near.transform.position = (Vector3)(gimmick.gimmickProps[0].setupPosition + new Vector2(0.5f, -0.6f));
			Vector3 before = near.transform.position;
			Until(() => State() == "PlayerTurn");
			// Column 1 of Gimmicks names the kind and picks the check below.
			string kind = Rows("Gimmicks")[row][1];
			if (kind.EndsWith("Wind"))
			{
				// The wind pulls the ball standing in it.
				Assert.True(Vector3.Distance(before, near.transform.position) > 0.5f, "wind moved " + Vector3.Distance(before, near.transform.position));
				return;
			}
			// Enemies are excluded by type, since they are also GimmickBase objects.
			List<GimmickBase> pieces = UnityEngine.Object.FindObjectsOfType<GimmickBase>().Where(g => !(g is Enemy)).ToList();
			Assert.NotEmpty(pieces);
			Ball ball = Ball.ballList[1];
			if (pieces[0] is LaserBarrier)
			{
				// A ball's laser fired at the enemy behind a barrier is stopped; the enemy's own lasers pass its "Laser Barrier".
				Enemy behind = Enemies().OrderBy(e => Math.Abs(e.transform.position.x - pieces[0].transform.position.x)).First();
				int hurt = Damage(behind);
				ball.transform.position = new Vector3(behind.transform.position.x, -2f, 0f);
				ball.subWeapon.Fire(ball, 1f);
				EngineHost.Run(2f);
				// Unchanged damage means the ball's laser was stopped.
				Assert.Equal(hurt, Damage(behind));
				ball.transform.position = new Vector3(-2.5f, -4f, 0f);
				Ball.ballList[0].transform.position = new Vector3(0f, -3f, 0f);
				Flick(ball);
				Until(() => State() != "PlayerTurn");
				// Ball 0 is placed again after the flick's turn ends, so it stands where the enemy
				// turn begins.
				Ball.ballList[0].transform.position = new Vector3(0f, -3f, 0f);
				int lifeBefore = Ball.playerLife.life;
				Until(() => State() == "TurnEnd");
				Assert.True(Ball.playerLife.life < lifeBefore, "the enemy's laser did not pass");
				return;
			}
			// The ball starts 1.5 below and 0.1 to the right of the first piece.
			ball.transform.position = pieces[0].transform.position + new Vector3(0.1f, -1.5f, 0f);
			int life = Ball.playerLife.life;
			// slowest starts at 9, above any real ratio, and last holds the previous poll's speed.
			float jump = 0f, slowest = 9f, last = 0f;
			Vector3 at = ball.transform.position;

			Flick(ball);
			Until(() =>
			{
				// jump is the longest distance covered between two polls; a warp shows as more
				// than 1.
				jump = Math.Max(jump, Vector3.Distance(at, ball.transform.position));
				at = ball.transform.position;
				float speed = ball.body.velocity.magnitude;
				// A ratio counts only when the previous speed was above 1 and the current one
				// above 0.1, so a stop does not count; speeds 4 then 3 give 0.75, which passes the
				// gravity check.
				if (last > 1f && speed > 0.1f)
				{
					slowest = Math.Min(slowest, speed / last);
				}
				last = speed;
				return State() != "PlayerTurn";
			});

			switch (kind)
			{
				case "Damage Wall":
				case "Mine":
					Assert.True(Ball.playerLife.life < life, kind + " did no damage");
					break;
				case "Gravity Area":
					Assert.True(slowest <= 0.8f, "slowest step " + slowest);
					break;
				default:
					Assert.True(jump > 1f, "the warp moved the ball " + jump);
					break;
			}
		}

		[Fact]
		public void RandomWarp_BallFlickedIntoIt_LeavesAtTheSpeedItCameIn()
		{
			// Gimmick row 3's first shipped setting, taken as the random warp.
			LevelFileData.GimmickData warp = Quests().SelectMany(Patterns).SelectMany(p => p.gimmicks).First(g => g.id == 3).Clone();
			warp.firstTurn = 1;
			LevelFileData.ObjectData owner = Enemy(2.5f, 4f);
			owner.patterns[0].gimmicks.Add(warp);
			Battle(new[] { 5, 6, 7, 8 }, owner);
			Flick(Ball.ballList[0]);
			Until(() => State() != "PlayerTurn");
			// The first wait ends the player's turn, and the second comes back once the enemy turn
			// has placed the warp.
			Until(() => State() == "PlayerTurn");
			Ball ball = Ball.ballList[1];
			ball.transform.position = UnityEngine.Object.FindObjectOfType<Warp>().transform.position + new Vector3(0f, -1.5f, 0f);
			float entry = 0f, exit = 0f;
			bool warped = false;

			Flick(ball);
			Until(() =>
			{
				// Entry speed is the last speed seen before the ball is in the gimmick; exit speed
				// is the first nonzero speed seen after it leaves.
				warped |= ball.inGimmick;
				if (!warped)
				{
					entry = ball.body.velocity.magnitude;
				}
				else if (!ball.inGimmick)
				{
					exit = ball.body.velocity.magnitude;
				}
				return exit > 0f || State() != "PlayerTurn";
			});

			Assert.True(warped);
			// The exit speed must be within 10% of the entry speed.
			Assert.InRange(exit / entry, 0.9f, 1.1f);
		}

		[Theory]
		[MemberData(nameof(RowNumbers), "Objects")]
		public void Object_MetByAFlickedBall_ActsOnIt(int row)
		{
			LevelFileData.ObjectData panel = Enemy(0f, 0f, 99999);
			// objectType 1 turns this entry into the object of the row under test.
			panel.objectType = 1;
			panel.id = row;
			panel.key = false;
			panel.attack = 1000;
			Battle(new[] { 5, 6, 7, 8 }, panel, Enemy(2.5f, 4f));
			Ball ball = Ball.ballList[0];
			ball.transform.position = new Vector3(0f, -2f, 0f);
			Ball.playerLife.life /= 2;
			int life = Ball.playerLife.life;
			PhysicsType physics = ball.physicsType;
			bool changed = false, bounced = false, top = false;

			Flick(ball);
			Until(() =>
			{
				changed |= ball.physicsType != physics;
				top |= ball.transform.position.y > 1f;
				// bounced counts only downward speed seen before the ball ever rises above y = 1,
				// so it means the ball turned back below the object.
				bounced |= !top && ball.body.velocity.y < -1f;
				return State() != "PlayerTurn";
			});
			Until(() => State() == "TurnEnd");

			// Column 1 of Objects names the object and picks the check.
			switch (Rows("Objects")[row][1])
			{
				case "Block":
					Assert.True(bounced);
					break;
				case "Damage Panel":
				case "Magic Circle":
					Assert.True(Ball.playerLife.life < life, "no damage");
					break;
				case "Healing Panel":
					Assert.True(Ball.playerLife.life > life, "no healing");
					break;
				default:
					Assert.True(changed);
					break;
			}
		}

		[Theory]
		[InlineData("HealingItemSpawn")]
		[InlineData("PowerUpItemSpawn")]
		[InlineData("SpeedUpItemSpawn")]
		[InlineData("BombItemSpawn")]
		[InlineData("GuideItemSpawn")]
		public void Item_MetByAFlickedBall_IsEatenAndActs(string spawn)
		{
			Battle(new[] { 5, 6, 7, 8 }, Enemy(2.5f, 4f));
			Ball ball = Ball.ballList[0];
			ball.transform.position = new Vector3(0f, -2f, 0f);
			// The spawn method named in the case is found by reflection and called on the
			// ItemManager instance with 100 and Vector2.zero.
			typeof(ItemManager).GetMethod(spawn).Invoke(SingletonMonoBehaviour<ItemManager>.Instance, new object[] { 100, Vector2.zero });
			EngineHost.Run(1f);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ItemBase>());
			Ball.playerLife.life /= 2;
			int life = Ball.playerLife.life;
			float faster = 0f, last = 0f;

			Flick(ball);
			Until(() =>
			{
				float speed = ball.body.velocity.magnitude;
				// faster keeps the biggest speed ratio between polls, counted only when the
				// previous speed was above 1.
				faster = Math.Max(faster, last > 1f ? speed / last : 0f);
				last = speed;
				// Polling stops once the ball has passed y = 1, beyond the item at the origin.
				return ball.transform.position.y > 1f || State() != "PlayerTurn";
			});

			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ItemBase>());
			switch (spawn)
			{
				case "HealingItemSpawn":
					Assert.True(Ball.playerLife.life > life);
					break;
				case "PowerUpItemSpawn":
					Assert.Contains(ball.statusAilments, a => a.statusAilmentType == StatusAilment.Attack);
					break;
				case "SpeedUpItemSpawn":
					Assert.True(faster > 1.05f, "speed step " + faster);
					break;
				case "BombItemSpawn":
					// After the bomb item, the ball's bomb turn count is 2.
					Assert.Equal(2, ball.bomb.bombTurnCount);
					break;
				default:
					Assert.True(ball.guide);
					break;
			}
		}

		[Fact]
		public void Battle_EnemiesKilledAndHealed_DropItemsAndMedicalRestoresLife()
		{
			// Three enemies with a third argument of 1 stand in the ball's path to be killed, and
			// a fourth stays far away.
			Battle(new[] { 5, 6, 7, 8 }, Enemy(-2.4f, -2f, 1), Enemy(-2.4f, 0f, 1), Enemy(-2.4f, 2f, 1), Enemy(2.5f, 4f));
			int drops = 0;
			Flick(Ball.ballList[0]);
			Until(() =>
			{
				// The peak of DropItem.count is kept, because the drops are gone from play by the
				// end of the turn.
				drops = Math.Max(drops, DropItem.count);
				return State() != "PlayerTurn";
			});
			Assert.True(drops > 0);
			Assert.NotEmpty(SingletonMonoBehaviour<GameMaster>.Instance.dropItems);
			Assert.Equal(0, DropItem.count);

			// The first shipped medical setting with both healing and attack up is used, aimed at
			// the tag "Fairy".
			LevelFileData.MedicalData medical = Quests().SelectMany(Patterns).SelectMany(p => p.medicalDatas).First(m => m.healing > 0f && m.attackUp > 0f).Clone();
			medical.firstTurn = 1;
			medical.targetTag = "Fairy";
			LevelFileData.ObjectData healer = Enemy(1.5f, 2f);
			healer.patterns[0].medicalDatas.Add(medical);
			Battle(new[] { 5, 6, 7, 8 }, Enemy(-1.5f, 2f), healer);
			foreach (Enemy e in Enemies())
			{
				e.life /= 2;
			}
			int life = Enemies().Sum(e => e.life);
			Flick(Ball.ballList[0]);
			Until(() => State() != "PlayerTurn");
			// Healing must not happen during the player's turn; it comes on the enemy turn.
			Assert.Equal(life, Enemies().Sum(e => e.life));
			Until(() => State() == "TurnEnd");

			Assert.True(Enemies().Sum(e => e.life) > life);
			// attackBuf is attackUp / 100, checked to three decimals; for example, 20 gives 0.2.
			Assert.All(Enemies(), e => Assert.Equal(medical.attackUp / 100f, e.attackBuf, 3));
		}
	}
}
