/*
 * Gives a component a public method that destroys its whole GameObject.
 */
using UnityEngine;

namespace MelmeRa.Effect
{
    public class AnimationDestroy : MonoBehaviour
    {
        public void CallDestroy()
        {
            UnityEngine.Object.Destroy( this.gameObject );
        }
    }
}
