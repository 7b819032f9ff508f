using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.Actor;
using MelmeRa.BridavoUI;
using MelmeRa.Weapon;
using MelmeRa.Weapon.Bomb;
using Attribute = MelmeRa.THStrike.Attribute;

namespace Bridavo.Host
{
	/// <summary>
	/// The battle's prefabs: the ball, enemies and objects by id, weapons and bombs by tag (the tag names the class),
	/// enemy weapons, gimmicks, items, drops, gauges, counters, effects and the art-only sprites and images.
	/// </summary>
	public static class GamePrefabs
	{
		/// <summary>Radius of balls and enemies in world units.</summary>
		private const float ACTOR_RADIUS = 0.4f;
		/// <summary>Number of attributes (arrays indexed by attribute).</summary>
		private const int ATTRIBUTE_COUNT = 6;

		/// <summary>The player's ball.</summary>
		public static GameObject ball;
		/// <summary>The five items of ItemManager: healing, power up, speed up, bomb, guide.</summary>
		public static GameObject[] items;
		/// <summary>The "next turn" banner, and the win and lose banners.</summary>
		public static GameObject nextTurn, win, lose;

		private static GameObject s_effect;
		private static GameObject s_turnCounter;

		public static void Register()
		{
			s_effect = Effect("Effect");
			s_turnCounter = UiKit.Root("TurnCounter", true);
			s_turnCounter.AddComponent<Text>();
			s_turnCounter.AddComponent<TurnCounter>();
			nextTurn = Effect("NextTurn");
			win = UiKit.Root("Win", true);
			lose = UiKit.Root("Lose", true);

			Prefabs.At("Prefab/Game/DamageCounter", Counter());
			Prefabs.At("Prefab/Game/LifeGage", Gage("LifeGage", true));
			Prefabs.At("Prefab/Game/BossLifeGage", Gage("BossLifeGage", false));
			GameObject weak = Blank("WeakPoint");
			weak.tag = "Enemy";
			weak.layer = LayerMask.NameToLayer("Enemy");
			weak.AddComponent<CircleCollider2D>().radius = 0.5f;
			weak.AddComponent<DamagePoint>();
			Prefabs.At("Prefab/Game/WeakPoint", weak);
			UiKit.PrefabForField("m_menuPrefab", Prefabs.Make<GameMenu>("GameMenu").gameObject);
			UiKit.PrefabForField("m_charaInfoPrefab", Prefabs.Make<CharacterInfo>("CharacterInfo").gameObject);

			items = new GameObject[]
			{
				Item<HealingItem>("HealingItem"), Item<PowerUpItem>("PowerUpItem"), Item<SpeedUpItem>("SpeedUpItem"),
				Item<BombItem>("BombItem"), Item<GuideItem>("GuideItem"),
			};
			ball = Ball();

			Resources.RegisterPrefabPrefix("Prefab/Enemys/", path => Enemy(Last(path), null));
			Resources.RegisterPrefabPrefix("Prefab/Objects/", path => Object(Last(path)));
			Resources.RegisterPrefabPrefix("Prefab/Weapon/", path => PlayerWeapon(Folder(path), AttributeOf(path)));
			Resources.RegisterPrefabPrefix("Prefab/Bomb/", path => Bomb(Folder(path), AttributeOf(path)));
			Resources.RegisterPrefabPrefix("Prefab/EnemyWeapons/Medical", path => EnemyWeapon(typeof(EnemyMedical), Attribute.None));
			Resources.RegisterPrefabPrefix("Prefab/EnemyWeapons/", path => EnemyWeapon(WeaponType(Folder(path), typeof(ShotBase)), AttributeOf(path)));
			Resources.RegisterPrefabPrefix("Prefab/Gimmicks/", path => Gimmick(Folder(path), AttributeOf(path)));
			Resources.RegisterPrefabPrefix("Prefab/Stage/Dropper/", path => Dropper());
			Resources.RegisterPrefabPrefix("Prefab/Effect/", path => Effect(Last(path)));
			Resources.RegisterPrefabPrefix("Prefab/Sprite/", Prefabs.Blank);
			Resources.RegisterPrefabPrefix("Prefab/Image/", Prefabs.Blank);
			Resources.RegisterPrefabPrefix("Prefab/Stage/Image/", Prefabs.Blank);
			Resources.RegisterPrefabPrefix("Prefab/Arrow/", Prefabs.Blank);
			Resources.RegisterPrefabPrefix("Prefab/Ailment/", path => Effect(Last(path)));
		}

		private static string Last(string path)
		{
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		/// <summary>The folder name before the last part: the tag of "Prefab/Weapon/&lt;tag&gt;/&lt;attribute&gt;".</summary>
		private static string Folder(string path)
		{
			string[] parts = path.Split('/');
			return parts.Length >= 2 ? parts[parts.Length - 2] : "";
		}

		/// <summary>The last part of "Prefab/Weapon/&lt;tag&gt;/&lt;attribute&gt;": the attribute of the prefab's shots.</summary>
		private static Attribute AttributeOf(string path)
		{
			Attribute attribute;
			Enum.TryParse(Last(path), out attribute);
			return attribute;
		}

		/// <summary>The project class named by a tag (case ignored) that derives from baseType.</summary>
		private static Type WeaponType(string tag, Type baseType)
		{
			foreach (Type t in typeof(ShotBase).Assembly.GetTypes())
			{
				if (string.Equals(t.Name, tag, StringComparison.OrdinalIgnoreCase) && baseType.IsAssignableFrom(t) && !t.IsAbstract)
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>A blank prefab.</summary>
		private static GameObject Blank(string name)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			go.AddComponent<SpriteRenderer>();
			return go;
		}

		/// <summary>An effect: a blank sprite that removes itself after a moment, as its animation would.</summary>
		private static GameObject Effect(string name)
		{
			GameObject go = Blank(name);
			ClipEvent.Add(go, 1f, go.AddComponent<SelfDestroy>().Remove);
			return go;
		}

		private static GameObject Counter()
		{
			GameObject go = UiKit.Root("DamageCounter", true);
			go.AddComponent<Text>();
			UiKit.Wire(go.AddComponent<DamageCounter>());
			return go;
		}

		private static GameObject Gage(string name, bool follow)
		{
			GameObject go = UiKit.Root(name, true);
			UiKit.Wire(go.AddComponent<LifeGage>(), "m_followTarget", follow);
			return go;
		}

		/// <summary>
		/// Gives a component's serialized prefab fields the prefabs its class uses, then wires the rest; the component
		/// and its shots hold the attribute.
		/// </summary>
		public static void Arm(Component c, Attribute attribute = Attribute.None)
		{
			List<object> overrides = new List<object> { "m_attribute", attribute };
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					string n = f.Name.ToLowerInvariant();
					if (!n.Contains("prefab"))
					{
						continue;
					}
					GameObject prefab = PrefabFor(c.GetType(), n, attribute);
					if (f.FieldType == typeof(GameObject))
					{
						overrides.Add(f.Name);
						overrides.Add(prefab);
					}
					else if (f.FieldType == typeof(GameObject[]))
					{
						GameObject[] a = new GameObject[ATTRIBUTE_COUNT];
						for (int i = 0; i < a.Length; i++)
						{
							a[i] = prefab;
						}
						overrides.Add(f.Name);
						overrides.Add(a);
					}
					else if (f.FieldType == typeof(List<GameObject>))
					{
						List<GameObject> l = new List<GameObject>();
						for (int i = 0; i < ATTRIBUTE_COUNT; i++)
						{
							l.Add(prefab);
						}
						overrides.Add(f.Name);
						overrides.Add(l);
					}
				}
			}
			UiKit.Wire(c, overrides.ToArray());
		}

		/// <summary>The prefab a field named n (lower case) of the class holds.</summary>
		private static GameObject PrefabFor(Type owner, string n, Attribute attribute)
		{
			if (n.Contains("laser"))
			{
				return Bullet(typeof(LaserBullet), attribute);
			}
			if (n.Contains("meteor"))
			{
				return Bullet(typeof(MeteorBullet), attribute);
			}
			if (n.Contains("bullet") || n.Contains("fist"))
			{
				if (owner.Name.Contains("Homing"))
				{
					return Bullet(typeof(HomingBullet), attribute);
				}
				if (owner == typeof(RangeExplosion))
				{
					return Bullet(typeof(RangeExplosionBullet), attribute);
				}
				GameObject b = Bullet(typeof(Bullet), attribute);
				if (owner == typeof(EnergyCircle))
				{
					UiKit.Child<ParticleSystem>(b.transform, "Particle");
				}
				else if (owner == typeof(BreathShot))
				{
					// The breath stays at its shooter: its hit area reaches out along its angle.
					CircleCollider2D area = b.GetComponent<CircleCollider2D>();
					area.offset = new Vector2(1.5f, 0f);
					area.radius = 1f;
				}
				return b;
			}
			if (n.Contains("turncounter"))
			{
				return s_turnCounter;
			}
			if (n.Contains("divisionball"))
			{
				return ball;
			}
			if (n.Contains("gage"))
			{
				GameObject gage = UiKit.Root("AbilityGage", true);
				UiKit.Wire(gage.AddComponent<AbilityGage>());
				return gage;
			}
			if (n.Contains("buffericon"))
			{
				GameObject icons = Blank("BufferIcons");
				UiKit.Wire(icons.AddComponent<BufferIcons>());
				return icons;
			}
			if (n.Contains("dropitem"))
			{
				GameObject drop = Blank("DropItem");
				drop.AddComponent<DropItem>();
				return drop;
			}
			return s_effect;
		}

		/// <summary>A bullet of that class and attribute: sprite, trigger collider, body.</summary>
		private static GameObject Bullet(Type type, Attribute attribute)
		{
			GameObject go = Blank(type.Name);
			go.layer = LayerMask.NameToLayer("Bullet");
			go.AddComponent<Rigidbody2D>();
			CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
			collider.isTrigger = true;
			if (type == typeof(LaserBullet))
			{
				// The beam starts at the shooter and is stretched along x: the circle spans it (boxes here do not turn).
				collider.offset = new Vector2(0.5f, 0f);
			}
			UiKit.Wire(go.AddComponent(type), "m_hitEffectPrefab", s_effect, "m_attribute", attribute);
			return go;
		}

		/// <summary>The player's ball (see the wiring in survey actor-core section 5).</summary>
		private static GameObject Ball()
		{
			GameObject go = Blank("Ball");
			go.tag = "Player";
			go.layer = LayerMask.NameToLayer("Player");
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			go.AddComponent<CircleCollider2D>().radius = ACTOR_RADIUS;
			go.AddComponent<Animator>();
			DamagePoint dp = go.AddComponent<DamagePoint>();
			Ball b = go.AddComponent<Ball>();
			GameObject ring = UiKit.Child(go.transform, "Ring");
			ring.AddComponent<CircleCollider2D>().isTrigger = true;
			BallForce force = ring.AddComponent<BallForce>();
			UiKit.Set(force, "m_body", body);
			GameObject guide0 = UiKit.Child(go.transform, "Guide0");
			GameObject guide1 = UiKit.Child(go.transform, "Guide1");
			guide0.SetActive(false);
			guide1.SetActive(false);
			UiKit.Set(dp, "m_targets", new List<GameObject> { go });
			Arm(b);
			UiKit.Wire(b, "m_ballForce", force, "m_guideObjects", new GameObject[] { guide0, guide1 },
				"m_left", -GamePlaySceneBuilder.HALF_WIDTH, "m_right", GamePlaySceneBuilder.HALF_WIDTH,
				"m_top", GamePlaySceneBuilder.HALF_HEIGHT, "m_bottom", -GamePlaySceneBuilder.HALF_HEIGHT);
			return go;
		}

		/// <summary>An enemy (or, with an extra component type, an object such as a block or a panel).</summary>
		private static GameObject Enemy(string id, Type extra)
		{
			GameObject go = EngineHost.CreatePrefab("Enemy" + id);
			go.tag = "Enemy";
			go.layer = LayerMask.NameToLayer("Enemy");
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			if (extra == typeof(Block))
			{
				go.AddComponent<BoxCollider2D>().size = new Vector2(2f * ACTOR_RADIUS, 2f * ACTOR_RADIUS);
			}
			else
			{
				go.AddComponent<CircleCollider2D>().radius = ACTOR_RADIUS;
			}
			UiKit.Set(go.AddComponent<DamagePoint>(), "m_targets", new List<GameObject> { go });
			Enemy enemy = go.AddComponent<Enemy>();
			GameObject sprite = UiKit.Child(go.transform, "Sprite");
			sprite.AddComponent<SpriteRenderer>();
			enemy.spriteObj = sprite;
			if (extra != null)
			{
				Component c = go.AddComponent(extra);
				Arm(c);
				FieldInfo f = extra.GetField("m_enemy", BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null)
				{
					f.SetValue(c, enemy);
				}
			}
			Arm(enemy);
			return go;
		}

		/// <summary>Objects by id (Objects.csv): block, damage panel, healing panel, magic circle, physics panel.</summary>
		private static GameObject Object(string id)
		{
			Type[] kinds = { typeof(Block), typeof(DamagePanel), typeof(HealingPanel), typeof(MagicCircle), typeof(PhysicsChangePanel) };
			int n;
			Type kind = int.TryParse(id, out n) && n >= 0 && n < kinds.Length ? kinds[n] : typeof(Block);
			GameObject go = Enemy(id, kind);
			UiKit.Set(go.GetComponent<Enemy>(), "m_staticObject", true);
			if (kind == typeof(MagicCircle))
			{
				ShotBase shot = (ShotBase)go.AddComponent(typeof(CircleShot));
				Arm(shot);
				// The circle's ring of bullets strikes the balls.
				shot.targetTags = new List<string> { "Player" };
				UiKit.Set(go.GetComponent<MagicCircle>(), "m_shot", shot);
			}
			return go;
		}

		/// <summary>A ball's weapon "Prefab/Weapon/&lt;tag&gt;/&lt;attribute&gt;": PlayerShotTrigger firing the tag's shot.</summary>
		private static GameObject PlayerWeapon(string tag, Attribute attribute)
		{
			Type type = WeaponType(tag, typeof(ShotBase));
			if (type == null)
			{
				return null;
			}
			GameObject go = EngineHost.CreatePrefab(tag);
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<CircleCollider2D>().isTrigger = true;
			Component shot = go.AddComponent(type);
			Arm(shot, attribute);
			if (type == typeof(Explosion))
			{
				// The burst sets off the weapons of a ball it meets (at half damage).
				((GameObject)UiKit.Get(shot, "m_bulletPrefab")).AddComponent<ExplosionTrigger>();
			}
			else if (type == typeof(RangeExplosion))
			{
				// The blast's range (the prefab's, as the table gives the enemies' own).
				UiKit.Set(shot, "m_rad", 2f);
			}
			PlayerShotTrigger trigger = go.AddComponent<PlayerShotTrigger>();
			UiKit.Set(trigger, "m_shot", new ShotBase[] { (ShotBase)shot });
			return go;
		}

		/// <summary>A ball's bomb "Prefab/Bomb/&lt;tag&gt;/&lt;attribute&gt;": the tag's BombBase class (the ball hands it its enemy contacts).</summary>
		private static GameObject Bomb(string tag, Attribute attribute)
		{
			Type type = WeaponType(tag, typeof(BombBase));
			if (type == null)
			{
				return null;
			}
			GameObject go = EngineHost.CreatePrefab(tag);
			Component bomb = go.AddComponent(type);
			Arm(bomb, attribute);
			if (type == typeof(PhysicalChange))
			{
				// The physics the bomb switches the ball to.
				UiKit.Set(bomb, "m_physicsType", MelmeRa.THStrike.PhysicsType.Penetration);
			}
			return go;
		}

		/// <summary>An enemy's weapon: EnemyTrigger (with its turn counter) and the shot.</summary>
		private static GameObject EnemyWeapon(Type type, Attribute attribute)
		{
			if (type == null)
			{
				return null;
			}
			GameObject go = EngineHost.CreatePrefab(type.Name);
			Component shot = go.AddComponent(type);
			Arm(shot, attribute);
			GameObject bullet = UiKit.Get(shot, "m_bulletPrefab") as GameObject;
			if (bullet != null)
			{
				// What the bullets give when the table grants one (Ailment, Buffer): a ring buffs the attack, others poison.
				bullet.GetComponent<Bullet>().attackAilment.statusAilmentType = type == typeof(CircleShot) ? MelmeRa.THStrike.StatusAilment.Attack : MelmeRa.THStrike.StatusAilment.Poison;
			}
			Arm(go.AddComponent<EnemyTrigger>());
			return go;
		}

		/// <summary>A gimmick "Prefab/Gimmicks/&lt;id&gt;/&lt;attribute&gt;" (Gimmicks.csv): a trap weapon placing the gimmick.</summary>
		private static GameObject Gimmick(string id, Attribute attribute)
		{
			int n;
			int.TryParse(id, out n);
			GameObject go = EngineHost.CreatePrefab("Gimmick" + id);
			TrapWeapon trap = (TrapWeapon)go.AddComponent(n == 5 || n == 6 ? typeof(WindWeapon) : typeof(TrapWeapon));
			Arm(trap, attribute);
			UiKit.Set(trap, "m_gimmickPrefab", GimmickPiece(n, attribute));
			Arm(go.AddComponent<EnemyTrigger>());
			return go;
		}

		/// <summary>The piece a trap places: damage wall, gravity area, warp, random warp, mine, wind, laser barrier.</summary>
		private static GameObject GimmickPiece(int id, Attribute attribute)
		{
			Type[] kinds = { typeof(DamageWall), typeof(GravityArea), typeof(Warp), typeof(Warp), typeof(Mine), null, null, typeof(LaserBarrier), typeof(LaserBarrier) };
			Type kind = id >= 0 && id < kinds.Length ? kinds[id] : null;
			if (kind == null)
			{
				return s_effect;
			}
			GameObject go = Blank(kind.Name);
			go.AddComponent<Animator>();
			Component c = go.AddComponent(kind);
			if (kind == typeof(DamageWall))
			{
				BoxCollider2D box = go.AddComponent<BoxCollider2D>();
				box.isTrigger = true;
				UiKit.Wire(c, "m_boxCollider2D", box, "m_point1", UiKit.Child(go.transform, "Point1").transform,
					"m_point2", UiKit.Child(go.transform, "Point2").transform);
			}
			else
			{
				go.AddComponent<CircleCollider2D>().isTrigger = true;
			}
			if (kind == typeof(LaserBarrier))
			{
				// Found by the lasers' ray (layer) and told apart by tag; "Laser Barrier" (8) lets the enemies' own lasers through.
				go.tag = "Barrier";
				go.layer = LayerMask.NameToLayer("LaserBarrier");
				UiKit.Set(c, "m_safeTags", id == 8 ? new List<string> { "Enemy" } : new List<string>());
			}
			if (id == 3)
			{
				// The random warp sends the ball out in a random direction.
				UiKit.Set(c, "m_randomAngle", true);
			}
			Arm(c, attribute);
			return go;
		}

		/// <summary>An item of ItemManager: a trigger box eaten by the balls.</summary>
		private static GameObject Item<T>(string name) where T : ItemBase
		{
			GameObject go = Blank(name);
			go.AddComponent<BoxCollider2D>().isTrigger = true;
			T item = go.AddComponent<T>();
			UiKit.Set(item, "m_targetTags", new List<string> { "Player" });
			Arm(item);
			return go;
		}

		/// <summary>The enemy's dropper: Dropper with its DropItem prefab.</summary>
		private static GameObject Dropper()
		{
			GameObject go = Blank("Dropper");
			Arm(go.AddComponent<Dropper>());
			return go;
		}
	}
}
