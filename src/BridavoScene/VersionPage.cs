/*
 * Shows "Ver." followed by the application version in the serialized text field when the page
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;

using MelmeRa.Manager;
using MelmeRa.BridavoUI;

//*************************************
//버젼 정보 페이지
//*************************************
namespace MelmeRa.BridavoScene
{
	public class VersionPage : PageBase
	{
		[SerializeField]
		Text m_versionText;

		protected override void Start()
		{
			m_versionText.text = "Ver." + Application.version;
		}
	}
}
