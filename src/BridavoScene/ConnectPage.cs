/*
 * Checks a typed IP address and then tries to join it as a network client, polling once per frame
 * for up to five seconds. OnConnectButtonClick rejects empty or unparsable text and starts the
 * Connect coroutine. The m_connect flag stops a second attempt from starting until the first one
 * ends. An attempt ends either by switching to MultiRoomPage or by showing a timeout error dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.NetworkLobby;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;

namespace MelmeRa.BridavoScene
{
	public class ConnectPage : PageBase
	{
	// Variable -----------------------------------------------------------
		private MasterDB				m_masterDB			= null;

		/// <summary>
		/// Set while a Connect coroutine runs and cleared when it ends, so button presses during a
		/// pending attempt are ignored.
		/// </summary>
		private bool					m_connect			= false;

		[ SerializeField ]
		private Transform				m_itemParent		= null;

		[ SerializeField ]
		private GameObject				m_itemPrefab		= null;

		[ SerializeField ]
		private GameObject				m_dialogPrefab		= null;

		[ SerializeField ]
		private GameObject				m_waitDialogPrefab	= null;

		[ SerializeField ]
		private InputField				m_ipAddress			= null;

		// Function ---------------------------------------------------------
		protected override void Start()
		{
			base.Start();

			m_masterDB = SingletonMonoBehaviour< MasterDB >.Instance;

			// The field starts filled with the loopback address.
			m_ipAddress.text = "127.0.0.1";
		}

		public void OnConnectButtonClick()
		{
			TextManager textMgr = TextManager.Instance;

			string ipAddress = m_ipAddress.text;

			if( ipAddress.Length == 0 )
			{
				CreateErrorDialog( textMgr.GetText("DlgMessage29") );

				return;
			}

			IPAddress address;

			// Text that IPAddress.TryParse cannot read, such as a host name, gets its own error
			// dialog, separate from the one for empty text.
			if( !IPAddress.TryParse( ipAddress, out address ) )
			{
				CreateErrorDialog( textMgr.GetText("DlgMessage28") );

				return;
			}

			if( m_connect == false )
			{
				m_connect = true;

				StartCoroutine( Connect( ipAddress ) );
			}
		}

		private IEnumerator Connect( string ipAddress )
		{
			TextManager textMgr = TextManager.Instance;

			// Seconds since the client was started, summed from Time.deltaTime once per frame.
			float timeCount = 0.0f;

			GameObject dlg = Instantiate( m_waitDialogPrefab );

			WaitDialogBox waitDlg = dlg.GetComponent< WaitDialogBox >();
			waitDlg.caption = string.Empty;
			waitDlg.message = textMgr.GetText("DlgMessage30");

			LobbyManager.Instance.networkAddress = ipAddress;
			NetworkClient client = LobbyManager.Instance.StartClient();

			while( true )
			{
				// The timeout is tested before the connection state. At 60 fps this allows about
				// 300 polls, after which the wait dialog is replaced by an error dialog and the
				// client is stopped.
				if( timeCount >= 5.0f )
				{
					Destroy( dlg );

					CreateErrorDialog( textMgr.GetText("DlgMessage27") );

					LobbyManager.Instance.StopClient();

					break;
				}

				timeCount += Time.deltaTime;

				if( client.isConnected == true )
				{
					Destroy( dlg );

					SingletonMonoBehaviour< PageManager >.Instance.PageChange("MultiRoomPage");

					break;
				}

				yield return new WaitForEndOfFrame();
			}

			// Both loop exits reach this line, which re-enables OnConnectButtonClick.
			m_connect = false;
		}

		/// <summary>
		/// Builds a one-button error dialog with a fixed caption; the message text comes from the
		/// caller.
		/// </summary>
		private void CreateErrorDialog( string message )
		{
			GameObject dlg = Instantiate( m_dialogPrefab );

			DialogBox dlgBox = dlg.GetComponent< DialogBox >();
			dlgBox.rightButtonEnable = false;
			dlgBox.leftButtonText = "OK";
			dlgBox.caption = "error";
			dlgBox.message = message;
		}


	// End Class ----------------------------------------------------------
	}


// End Namespace -----------------------------------------------------------
}
