/*
 * Keeps one persistent set of sound effect AudioSource references, assigned in the Inspector and
 * grouped there by Space attributes. The class holds the references and plays nothing itself.
 * Awake lets the object live across scene loads when CheckInstance succeeds and destroys it
 * otherwise.
 */
using UnityEngine;

namespace MelmeRa
{
    public class GameAudioManager : SingletonMonoBehaviour<GameAudioManager>
    {

        #region ATTACHED_FROM_EDITOR_INSPECTOR

        [Space]
        public AudioSource bulletHitSE;
        public AudioSource overHitSE;
        public AudioSource bombShotSE;
        public AudioSource shotSE;
        public AudioSource laserSE;
        public AudioSource slashSE;
        public AudioSource lightMeteorSE;
        public AudioSource rockMeteorSE;
        public AudioSource ThunderMeteorSE;
        public AudioSource warningSE;
        public AudioSource enemySpawnSE;
        public AudioSource resuscitationSE;
        public AudioSource explosionSE;

        [Space]
        public AudioSource poisonSE;
        public AudioSource paralysisSE;
        public AudioSource swoonSE;

        [Space]
        public AudioSource reflectionSE;
        public AudioSource penetrationSE;
        public AudioSource wallHitSE;
        public AudioSource accelSE;

        [Space]
        public AudioSource warpInSE;
        public AudioSource invalidSE;
        public AudioSource gravitySE;
        public AudioSource damageWallSE;

        [Space]
        public AudioSource deathSE;

        [Space]
        public AudioSource okSE;
        public AudioSource cancelSE;
        public AudioSource saleSE;
        public AudioSource scrollSE;
        public AudioSource pageNextSE;
        public AudioSource pageBackSE;
        public AudioSource showSE;

        [Space]
        public AudioSource getBombItemSE;

        #endregion

        protected override void Awake()
        {
            // When CheckInstance returns false, this GameObject is destroyed and set-up stops, so
            // only an instance that passes the check is marked to survive scene changes.
            if ( !CheckInstance() )
            {
                Destroy( this.gameObject );
                return;
            }

            DontDestroyOnLoad( this.gameObject );
        }

    }
}
