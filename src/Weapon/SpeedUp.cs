/*
 * Speeds up a ball instead of firing bullets: Fire applies one boost to targetBall and clears
 * shotEndFlag only briefly.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace MelmeRa.Weapon {
	public class SpeedUp : ShotBase {
		[SerializeField] private float m_accel = 10; // 加速度        

		// 更新前半部にて使われる
		public override void Fire() {
			shotEndFlag = false;
			StartCoroutine(_Fire());
		}

		private IEnumerator _Fire() {
			// With no ball set there is nothing to boost: the shot ends at once.
			if (targetBall == null) {
				shotEndFlag = true;
				yield break;
			}
			// Applies one boost scaled by the volley count, so m_accel 10 with rapidShotCount 2
			// passes 20. The coroutine ends without yielding, so shotEndFlag is true again before
			// Fire returns.
			targetBall.SpeedUp(m_accel * rapidShotCount);
			
			shotEndFlag = true;
			yield break;
		}
		#region UNet { void UNetVersion() } OnSerialize OnDeserialize

		void UNetVersion()
		{
		}

		public override bool OnSerialize (NetworkWriter writer, bool forceAll)
		{
			bool __dirty = false;
			
			__dirty |= base.OnSerialize(writer, forceAll);
			
			return __dirty;
		}
		
		public override void OnDeserialize (NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}

		#endregion
	}
}
