/*
 * Drives the battle's action components and life gauge through simulated frames. Each test wires
 * components onto new GameObjects, advances time with EngineHost.Run, and checks position, scale,
 * colour or fill amount partway through and at the end. The timed checks depend on a Sequence
 * running its actions in the order they were added, each one starting after the previous one ends.
 * Destroyed objects are detected through Unity's overloaded == null. The gauge test sets its two
 * private Image fields by reflection before any update.
 */
using System.Collections;
using System.Reflection;
using MelmeRa.Action;
using MelmeRa.Actor;
using MelmeRa.BridavoUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bridavo.Tests
{
	/// <summary>
	/// The battle's action sequences and life gauge, driven frame by frame with EngineHost.
	/// </summary>
	[Collection("Engine")]
	public class ActionTests
	{
		/// <summary>
		/// Waits on a sequence the way DivisionCommander does and notes when it is over.
		/// </summary>
		private class Waiter : MonoBehaviour
		{
			/// <summary>
			/// Set only after the whole sequence has run, so it stays false while any action is
			/// still going.
			/// </summary>
			public bool done;

			public IEnumerator Wait(Sequence seq)
			{
				// Yielding on what Run returns suspends this coroutine until the sequence ends;
				// the scale test instead calls Run without waiting on it.
				yield return seq.Run();
				done = true;
			}
		}

		[Fact]
		public void MoveThenDestroy_EndsAtThePositionWithTheHelperDestroyed()
		{
			// DivisionCommander's shape: a helper under the ball moves the ball, then destroys
			// itself.
			GameObject ball = new GameObject("Ball");
			ball.transform.position = new Vector3(1.0f, 1.0f, 0.0f);
			GameObject helper = new GameObject("Start");
			helper.transform.SetParent(ball.transform);
			Sequence seq = helper.AddComponent<Sequence>();
			MoveBy moveBy = helper.AddComponent<MoveBy>();
			DestroyObject destroy = helper.AddComponent<DestroyObject>();
			moveBy.target = ball.transform;
			moveBy.position = new Vector2(2.0f, 3.0f);
			moveBy.time = 0.5f;
			destroy.targetObject = helper;
			seq.actions.Add(moveBy);
			seq.actions.Add(destroy);

			Waiter waiter = new GameObject("Waiter").AddComponent<Waiter>();
			waiter.StartCoroutine(waiter.Wait(seq));

			// 0.25 s is half of the 0.5 s move, so x should be near 1 + 2 × 0.5 = 2; the range
			// allows for frame steps.
			EngineHost.Run(0.25f);
			Assert.False(waiter.done);
			Assert.InRange(ball.transform.position.x, 1.5f, 2.5f);
			Assert.True(helper != null);

			// 0.75 s in total passes the move's end: (1, 1) plus (2, 3) gives (3, 4). The helper's
			// own destroy has run, while the ball it moved remains.
			EngineHost.Run(0.5f);
			Assert.True(waiter.done);
			Assert.Equal(3.0f, ball.transform.position.x, 3);
			Assert.Equal(4.0f, ball.transform.position.y, 3);
			Assert.True(helper == null);
			Assert.True(ball != null);
		}

		[Fact]
		public void ScaleTintDestroy_GrowsFadesThenDestroysTheFist()
		{
			// RainbowFist's shape: the fist grows, fades out and is destroyed.
			GameObject fist = new GameObject("Fist");
			fist.transform.localScale = Vector3.zero;
			SpriteRenderer sprite = fist.AddComponent<SpriteRenderer>();
			sprite.color = Color.white;
			Sequence seq = fist.AddComponent<Sequence>();
			ScaleTo scaleTo = fist.AddComponent<ScaleTo>();
			TintToForSprite tintTo = fist.AddComponent<TintToForSprite>();
			DestroyObject destroy = fist.AddComponent<DestroyObject>();
			scaleTo.target = fist.transform;
			scaleTo.scale = new Vector3(1.2f, 1.2f, 1.0f);
			scaleTo.time = 0.5f;
			tintTo.target = sprite;
			tintTo.color = new Color(1, 1, 1, 0);
			tintTo.time = 0.5f;
			destroy.targetObject = fist;
			seq.actions.Add(scaleTo);
			seq.actions.Add(tintTo);
			seq.actions.Add(destroy);
			seq.Run();

			// At 0.75 s the 0.5 s scale has finished and the tint is halfway through its 0.5 s, so
			// alpha sits strictly between 1 and 0.
			EngineHost.Run(0.75f);
			Assert.Equal(1.2f, fist.transform.localScale.x, 3);
			Assert.InRange(sprite.color.a, 0.05f, 0.95f);

			// 1.25 s in total passes both 0.5 s actions, so the destroy at the end of the list has
			// removed the fist.
			EngineHost.Run(0.5f);
			Assert.True(fist == null);
		}

		[Fact]
		public void LifeGage_ShowsTheShareOfLifeLeftAndBringsTheDamageBarDown()
		{
			GameObject gageObj = new GameObject("LifeGage");
			Image life = new GameObject("Life").AddComponent<Image>();
			Image damage = new GameObject("Damage").AddComponent<Image>();
			life.transform.SetParent(gageObj.transform);
			damage.transform.SetParent(gageObj.transform);
			LifeGage gage = gageObj.AddComponent<LifeGage>();
			SetField(gage, "m_lifeImage", life);
			SetField(gage, "m_damageImage", damage);

			CharacterBase target = new GameObject("PlayerLife").AddComponent<CharacterBase>();
			target.maxLifes.Add(1000);
			target.life = 1000;
			gage.target = target;
			// Both updates run once at full life, so the damage bar starts full before the hit.
			gage.GageUpdate();
			gage.DamageGageUpdate();
			EngineHost.Run(1.0f);
			Assert.Equal(1.0f, life.fillAmount, 3);

			// 250 of 1000 is a quarter. The damage bar stays at 1.0 until DamageGageUpdate is
			// called and time passes.
			target.life = 250;
			gage.GageUpdate();
			Assert.Equal(0.25f, life.fillAmount, 3);
			Assert.Equal(1.0f, damage.fillAmount, 3);

			gage.DamageGageUpdate();
			EngineHost.Run(1.0f);
			Assert.Equal(0.25f, damage.fillAmount, 3);

			// A boss with gauges of 100 and 200 that took 50: half of the first gauge is left.
			target.maxLifes.Clear();
			target.maxLifes.Add(100);
			target.maxLifes.Add(200);
			// 250 of the 300 total would give about 0.83. The expected 0.5 means the fill is
			// measured against a single gauge of 100, with 50 of it left.
			target.life = 250;
			gage.GageUpdate();
			Assert.Equal(0.5f, life.fillAmount, 3);
		}

		/// <summary>
		/// Writes a private instance field by name; a misspelled name makes GetField return null
		/// and this call throw.
		/// </summary>
		private static void SetField(object obj, string name, object value)
		{
			obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, value);
		}
	}
}
