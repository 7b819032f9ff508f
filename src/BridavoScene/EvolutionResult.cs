/*
 * Shows the before and after sprites of an evolution and closes itself on click, but only after
 * the animation has signalled its end. Init loads sprite prefabs from Resources by character ID,
 * and AnimationEnd is the public hook that unlocks OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoScene
{
	public class EvolutionResult : PageBase
	{
		private bool					m_animationEnd		= false;
		
		[ SerializeField ]
		private Image					m_characterImage	= null;

		[ SerializeField ]
		private Image					m_newCharacterImage	= null;

		[ SerializeField ]
		private Image					m_effectImage		= null;
		
		// Function ---------------------------------------------------------
		protected override void Start()
		{
			base.Start();
		}

		public void Init( int id )
		{
			MasterDB		masterDB = SingletonMonoBehaviour< MasterDB >.Instance;
			CharacterTable character = masterDB.GetCharacter( id );

			// Prefabs are named by numeric ID under this path; the old character's sprite fills
			// both the character image and the effect image.
			GameObject obj = Resources.Load< GameObject >( "Prefab/Sprite/CharacterImage/" + character.ID.ToString() );

			m_characterImage.sprite = obj.GetComponent< SpriteRenderer >().sprite;
			m_effectImage.sprite = m_characterImage.sprite;

			obj = Resources.Load< GameObject >( "Prefab/Sprite/CharacterImage/" + character.EvolutionID.ToString() );

			m_newCharacterImage.sprite = obj.GetComponent< SpriteRenderer >().sprite;
		}

		public void AnimationEnd()
		{
			m_animationEnd = true;
		}

		public void OnClick()
		{
			// Clicks before AnimationEnd is called are ignored, so the result cannot be closed
			// mid-animation.
			if( m_animationEnd == false ) return;

			Destroy( this.gameObject );
		}


		// End Class --------------------------------------------------------
	}


	// End Namespace -----------------------------------------------------------
}
