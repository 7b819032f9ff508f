using UnityEngine;

using MelmeRa.Manager;

namespace MelmeRa.BridavoScene
{
	/// <summary>
	/// Title screen: a touch opens the main scene, but only after the title animation has ended.
	/// </summary>
	public class TitleScene : MonoBehaviour
	{
		private bool m_animationEnd = false;
		private bool m_oneTime = true;

		void Start ()
		{}

		/// <summary>
		/// 애니메이션 끝났을때 발생하는 이벤트
		/// </summary>
		public void OnAnimationEnd()
		{
			m_animationEnd = true;
		}

		/// <summary>
		/// 화면터치시 발생하는 이벤트
		/// </summary>
		public void OnTouch()
		{
			//애니메이션이 끝났고 한번만 반응하도록..
			if( m_animationEnd == true && m_oneTime == true )
			{
				// Cleared before loading so repeated touches during the scene load start no second
				// load.
				m_oneTime = false;
				//메인씬으로 이동 
                SingletonMonoBehaviour<BridavoSceneManager>.Instance.LoadScene("Main");
			}
		}
	}
}
