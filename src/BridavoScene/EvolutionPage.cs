/*
 * Evolves one boxed character into its evolution target. OnTargetClick opens the shared
 * CharacterBox and sets its callbacks. Picking a character that can evolve places a copied icon,
 * loads its materials and status, and sets the price. OnStartButton then checks coin, level and
 * materials before asking for confirmation. On OK it consumes the materials, charges coin and
 * calls Evolution, which rewrites the stored character, shows the result page and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
	public class EvolutionPage : PageBase
	{
		// Variable ---------------------------------------------------------
		private CharacterBox			m_charaBox			= null;

		/// <summary>
		/// A copied icon of the chosen character, not the box's own cell; its data supplies the ID,
		/// GUID and level. It is null until a pick and again after an evolution.
		/// </summary>
		private CharacterCell			m_target			= null;

		/// <summary>
		/// The cost charged on evolution, set when a target is picked.
		/// </summary>
		private int						m_price				= 0;

		private MasterDB				m_masterDB			= null;

		[ SerializeField ]
		private GameObject				m_mainPanel			= null;

		[ SerializeField ]
		private ItemMaterialBox			m_itemMaterialBox	= null;

		[ SerializeField ]
		private CharacterStatus			m_characterStatus	= null;

		[ SerializeField ]
		private Text					m_priceText			= null;

		[ SerializeField ]
		private Transform				m_iconParent		= null;

		[ SerializeField ]
		private GameObject				m_dialogPrefab		= null;

		[ SerializeField ]
		private GameObject				m_iconPrefab		= null;

		[ SerializeField ]
		private GameObject				m_characterViewPrefab	= null;
		
		[ SerializeField ]
		private GameObject				m_evolutionResultPrefab	= null;

		// Function ---------------------------------------------------------
		protected override void Start()
		{
			base.Start();

			m_masterDB = SingletonMonoBehaviour< MasterDB >.Instance;
		}

		private void OnDestroy()
		{
		}

		/// <summary>
		/// The checks run in order: coin, then maximum level, then materials. The first one that
		/// fails shows a one-button error dialog and stops.
		/// </summary>
		public void OnStartButton()
		{
			TextManager textMgr = TextManager.Instance;

			// Nothing to evolve before a target is picked, or after an evolution cleared it.
			if( m_target == null )
			{
				return;
			}

			if( m_masterDB.GetCoin() < m_price )
			{
				GameObject dlg = Instantiate( m_dialogPrefab );

				DialogBox dlgBox = dlg.GetComponent< DialogBox >();
				dlgBox.leftButtonText = "OK";
				dlgBox.rightButtonEnable = false;
				dlgBox.caption = textMgr.GetText("Error");
				dlgBox.message = textMgr.GetText("DlgMessage6");

				return;
			}

			// A character can only evolve once it is at its maximum level.
			if( m_masterDB.IsLevelMax( m_target.data.ID, m_target.data.level ) == false )
			{
				GameObject dlg = Instantiate( m_dialogPrefab );

				DialogBox dlgBox = dlg.GetComponent< DialogBox >();
				dlgBox.leftButtonText = "OK";
				dlgBox.rightButtonEnable = false;
				dlgBox.caption = textMgr.GetText("Error");
				dlgBox.message = textMgr.GetText("DlgMessage7");

				return;
			}

			if( m_itemMaterialBox.flag == true )
			{
				GameObject dlgObj = Instantiate( m_dialogPrefab );

				DialogBox dlg = dlgObj.GetComponent< DialogBox >();
				dlg.leftButtonText = "OK";
				dlg.rightButtonText = "Cancel";
				dlg.caption = textMgr.GetText("Confirmation");
				dlg.message = textMgr.GetText("DlgMessage8");
				// This runs when either button is pressed, but only the left (OK) button proceeds.
				// Coin is deducted here, after the press, not when the dialog opens.
				dlg.onButtonClickCallback = delegate ()
				{
					if( dlg.isLeftButton == true )
					{
						m_itemMaterialBox.Done();

						m_priceText.text = "0" + "c";

						m_masterDB.AddCoin( - m_price );

						SingletonMonoBehaviour< MainScene >.Instance.UpdateCoinCount();

						// 合成実行
						Evolution();

						// The icon still shows the old character, so it is destroyed and m_target
						// cleared. Later presses then return early until a new pick is made.
						if( m_target != null )
						{
							Destroy( m_target.gameObject );
							m_target = null;
						}
					}
				};
			}
			else
			{
				GameObject dlg = Instantiate( m_dialogPrefab );

				DialogBox dlgBox = dlg.GetComponent< DialogBox >();
				dlgBox.leftButtonText = "OK";
				dlgBox.rightButtonEnable = false;
				dlgBox.caption = textMgr.GetText("Error");
				dlgBox.message = textMgr.GetText("DlgMessage9");
			}
		}

		/// <summary>
		/// Edits the stored box character, looked up by GUID, in place. Its ID becomes the
		/// evolution ID and each bonus stat is clamped to the new character's cap; for example,
		/// addAttack 40 with a cap of 25 becomes 25, while 10 stays 10.
		/// </summary>
		private void Evolution()
		{
			CharacterTable target = m_masterDB.GetCharacter(m_target.data.ID);
			CharacterTable	chara = m_masterDB.GetCharacter(target.EvolutionID);

			CharacterData boxCharacter = m_masterDB.GetBoxCharacter( m_target.data.GUID );
			boxCharacter.ID = chara.ID;

			if( boxCharacter.addLife > chara.AddLife )
			{
				boxCharacter.addLife = chara.AddLife;
			}

			if( boxCharacter.addAttack > chara.AddAttack )
			{
				boxCharacter.addAttack = chara.AddAttack;
			}

			if( boxCharacter.addSpeed > chara.AddSpeed )
			{
				boxCharacter.addSpeed = chara.AddSpeed;
			}

			// Rank here belongs to the pre-evolution character: rank 6 or higher sets level 99,
			// and lower ranks restart at level 1.
			if( target.Rank >= 6 )
			{
				boxCharacter.level = 99;
			}
			else
			{
				boxCharacter.level = 1;
			}

			// 演出
			GameObject obj = Instantiate( m_evolutionResultPrefab );
			obj.transform.SetParent( GetMainUITransform(), false );
			
			EvolutionResult result = obj.GetComponent< EvolutionResult >();
			
			// Passes the old ID; EvolutionResult looks up the evolution ID itself so it can show
			// both images.
			result.Init( m_target.data.ID );

			m_masterDB.RegistGallery( chara.ID );

			SingletonMonoBehaviour< MasterDB >.Instance.GetScore().EvolutionCount++;

			// Saving comes last, so the ID, stat, level, gallery and score changes are all in the
			// saved state.
			SingletonMonoBehaviour< MasterDB >.Instance.Save();
		}

		public void OnCancelButton()
		{
			OnReturnPage();
		}

		public void OnTargetClick()
		{
			TextManager textMgr = TextManager.Instance;

			m_mainPanel.SetActive( false );

			m_charaBox = CharacterBox.Instance;
			m_charaBox.VisibleCharacterBox( true );

			// The callbacks are reassigned on every call, replacing whatever was set on the shared
			// box before.
			m_charaBox.onClickIconCallback = delegate ( CharacterCell cell )
			{
				CharacterTable target = m_masterDB.GetCharacter(cell.data.ID);
				CharacterTable chara = m_masterDB.GetCharacter(target.EvolutionID);

				// A negative EvolutionID marks a character that cannot evolve. It is rejected
				// before the icon, materials or price change.
				if( target.EvolutionID < 0 )
				{
					GameObject dObj = Instantiate( m_dialogPrefab );

					DialogBox dlg = dObj.GetComponent< DialogBox >();
					dlg.leftButtonText = "OK";
					dlg.rightButtonEnable = false;
					dlg.caption = textMgr.GetText("Error");
					dlg.message = textMgr.GetText("DlgMessage10");

					return;
				}

				// Only one target icon exists at a time, so the previous copy is destroyed before
				// the new one is made.
				if( m_target != null )
				{
					Destroy( m_target.gameObject );
				}

				m_target = CreateIcon( cell, m_iconParent );

				m_itemMaterialBox.SetMaterial( cell.data.ID );

				int life = 0;
				int attack = 0;
				float speed = 0.0f;

				m_masterDB.CalcCharacterStatus( m_target.data.ID, m_target.data.level, ref life, ref attack, ref speed );

				// The status panel shows the evolved character's base stats at the current level,
				// together with the current bonuses.
				m_characterStatus.InitStatus( chara.ID, m_target.data.level, chara.Life, chara.Attack, chara.Speed, cell.data.addLife, cell.data.addAttack, cell.data.addSpeed );

				m_charaBox.VisibleCharacterBox( false );

				// The same price applies whichever character is picked.
				m_price = 100000;

				m_priceText.text = m_price.ToString() + "c";

				m_mainPanel.SetActive( true );
			};

            // A long press opens a character view instead of selecting the character.
            m_charaBox.onClickIconStayCallback = delegate ( CharacterCell cell )
            {
                GameObject obj = Instantiate(m_characterViewPrefab);
                CharacterView view = obj.GetComponent<CharacterView>();
                view.LoadCharacter(cell);
                view.characterBox = m_charaBox;
            };

			// Returning without a pick restores the panel and keeps any earlier target.
			m_charaBox.onReturnCallback = delegate ()
			{
				m_mainPanel.SetActive( true );
				m_charaBox.VisibleCharacterBox(false);
			};
		}

		/// <summary>
		/// Makes a display-only copy of a cell. The cell's data is copied into a new icon, which is
		/// parented in local space and has raycasts turned off so it ignores clicks.
		/// </summary>
		private CharacterCell CreateIcon( CharacterCell cell, Transform parent )
		{
			GameObject iconObj = Instantiate( m_iconPrefab );
			CharacterCell icon = iconObj.GetComponent< CharacterCell >();

			cell.Copy( icon );

			iconObj.transform.SetParent( parent, false );

			iconObj.GetComponent< Image >().raycastTarget = false;

			icon.UpdateIcon();

			return icon;
		}


		// End Class --------------------------------------------------------
	}


	// End Namespace -----------------------------------------------------------
}
