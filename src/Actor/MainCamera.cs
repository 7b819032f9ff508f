/*
 * Shakes the main camera by moving it to random points on a circle of radius power around its
 * start position, one per delay seconds, then restores it.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

namespace MelmeRa.Actor {
    public class MainCamera {

        private static MainCamera s_instance = null;
		public static MainCamera Instance{
			get{
				if(s_instance == null){
					s_instance = new MainCamera();
				}
				return s_instance;
			}
		}

        private bool m_runVibration;

        public IEnumerator Vibration(float power, float delay,int count) {
            m_runVibration = true;

            int cnt=0;
            // The start position is read only once, so the final reset discards any other camera
            // movement made during the shake.
            Vector3 cameraPosBackup = Camera.main.transform.position;
            while (true)
            {
				cnt++;
				// cnt is increased before this check, so count 3 gives two offsets, and count 1 or
				// less gives none.
				if(cnt>=count)break;
				
                float r = Random.Range(0f, 360f) * Mathf.Deg2Rad;

                float x = Mathf.Cos(r) * power;
                float y = Mathf.Sin(r) * power;

                Camera.main.transform.position = new Vector3(cameraPosBackup.x + x,cameraPosBackup.y + y,cameraPosBackup.z);

                yield return new WaitForSeconds(delay);

            }
            Camera.main.transform.position = cameraPosBackup;
            m_runVibration = false;
        }
    }
}
