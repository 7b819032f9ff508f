/*
 * Runs a line-based visual-novel script in Unity. A script string is loaded, then Next drives
 * RunScript, which reads the string line by line. It sends bracketed command lines through
 * CallFunc to coroutines registered by name, shows '@' lines as the speaker name, and types every
 * other line into a UI Text through Talk. Commands and Talk pause the script by yielding, while
 * calls to OnNextButton set the m_next, m_skip and wait flags that those loops poll each frame.
 * The stream reader is a field so that the select and if commands can consume the lines after
 * their own, and characters, flags and open rich-text tags persist across lines and across a
 * [load] of new data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace MelmeRa
{
	public class NovelEngine : MonoBehaviour
	{
		/// <summary>
		/// Pairs the text shown in the name box with the sprite object created for it; both are
		/// filled by Character_New and looked up by the key given as its name parameter.
		/// </summary>
		public class Character
		{
			/// <summary>
			/// Display name taken from chara_name; stays null when that parameter is absent.
			/// </summary>
			public string name;
			public GameObject gameObject;
		}

		/// <summary>
		/// Every script command is a coroutine over its parsed parameters, all string values keyed
		/// by parameter name; CallFunc waits for it to finish, so a command that yields pauses the
		/// script.
		/// </summary>
		public delegate IEnumerator NovelFunc( Hashtable hash );

		private string m_novelData;

		/// <summary>
		/// Rich-text tags opened by Talk and not yet closed, each mapped to the length of its
		/// closing tag; the sum of these lengths is how far from the end new characters are
		/// inserted.
		/// </summary>
		private Dictionary<string, int> m_tagMap = new Dictionary<string, int>();
		/// <summary>
		/// Characters keyed by the name parameter of chara_new; '@' lines and every character
		/// command look them up here.
		/// </summary>
		private Dictionary<string, Character> m_charaMap = new Dictionary<string, Character>();
		/// <summary>
		/// Choice flags: set to true by OnItemClick and read by the if command.
		/// </summary>
		private Dictionary<string, bool> m_flags = new Dictionary<string, bool>();
		/// <summary>
		/// Command coroutines keyed by lowercase name.
		/// </summary>
		private Dictionary<string, NovelFunc> m_functions = new Dictionary<string,NovelFunc>();
		/// <summary>
		/// Matches each bracketed command on a line; the match is lazy, so a line may hold several
		/// commands and the first ']' ends each one.
		/// </summary>
		private static Regex g_commandPattern = new Regex( @"\[(.+?)\]" );
		/// <summary>
		/// Splits a command into tokens: words (the command name, then parameter names) and ="..."
		/// values, so after the name the tokens come in name/value pairs. For [move_to name="a"
		/// time="2"] it yields move_to, name, ="a", time, ="2".
		/// </summary>
		private static Regex g_paramPattern = new Regex( @"([a-zA-Z0-9_]+|=[ ]*?"".+?"")" );
		/// <summary>
		/// Recognises an opening or closing rich-text tag and captures its lowercase name, which
		/// must be followed by '=' or '&gt;' (the '|' in the class is literal). Matches &lt;b&gt;,
		/// &lt;/b&gt; and &lt;color=red&gt;, but not &lt;B&gt;.
		/// </summary>
		private static Regex g_tagPattern = new Regex( @"<\/?([a-z]+)[=|>]" );

		[SerializeField]
		private Text m_talk;
		[SerializeField]
		private Text m_name;

		/// <summary>
		/// Set by OnNextButton and polled by Talk while it waits after a line; Talk clears it once
		/// typing ends.
		/// </summary>
		private bool m_next;
		/// <summary>
		/// Once set, Talk types the rest of the current line without a per-character delay.
		/// </summary>
		private bool m_skip;
		/// <summary>
		/// The typing delay per character is m_talkScrollWait / m_talkSpeed seconds: 0.1 and 1 give
		/// 0.1 s, and a speed of 2 gives 0.05 s.
		/// </summary>
		[SerializeField]
		private float m_talkSpeed = 1;
		[SerializeField]
		private float m_talkScrollWait = 0.1f;
		/// <summary>
		/// Makes RunScript call Talk even for a line with no text, and makes that Talk wait for a
		/// press; set by [click] or by an &lt;l&gt; tag.
		/// </summary>
		private bool m_clickWait;
		/// <summary>
		/// True while a choice menu is open; it blocks advancing until OnItemClick clears it.
		/// </summary>
		private bool m_selectWait;
		/// <summary>
		/// True while a [wait] timer runs; OnNextButton ignores presses meanwhile.
		/// </summary>
		private bool m_wait;

		[SerializeField, Space]
		private Transform m_charaImageParent;
		[SerializeField]
		private Transform m_selectMenuParent;

		[SerializeField, Space]
		private GameObject m_charaPrefab;
		[SerializeField]
		private GameObject m_selectMenuItemPrefab;

		/// <summary>
		/// Reader over the script being run; Select and IF read further lines from it, so the lines
		/// they consume are never seen by RunScript.
		/// </summary>
		private System.IO.StreamReader m_streamReader;

		/// <summary>
		/// Set by [load]; RunScript stops after the current line and Next runs the new data from
		/// its start.
		/// </summary>
		private bool m_loading;

		/// <summary>
		/// Returns the live dictionary, so outside code can read or set the flags that [if] tests.
		/// </summary>
		public Dictionary<string, bool> flags
		{
			get { return m_flags; }
		}

		/// <summary>
		/// Registers the built-in commands; RegistFunction rejects a second registration of any of
		/// these names.
		/// </summary>
		void Start()
		{
			RegistFunction( "chara_new", Character_New );
			RegistFunction( "show", Show );
			RegistFunction( "hide", Hide );
			RegistFunction( "load", Load );
			RegistFunction( "move_to", Move_To );
			RegistFunction( "move_by", Move_By );
			RegistFunction( "scale_to", Scale_To );
			RegistFunction( "scale_by", Scale_By );
			RegistFunction( "rotate_to", Rotate_To );
			RegistFunction( "rotate_by", Rotate_By );
			RegistFunction( "color_to", Color_To );
			RegistFunction( "clear", Clear );
			RegistFunction( "click", ClickWait );
			RegistFunction( "wait", Wait );
			RegistFunction( "shake_position", ShakePosition );
			RegistFunction( "shake_scale", ShakeScale );
			RegistFunction( "shake_rotate", ShakeRotate );
			RegistFunction( "select", Select );
			RegistFunction( "if", IF );
			RegistFunction( "end_select", EndSelect );
			RegistFunction( "end_if", EndIF );
		}

		public void RegistFunction( string funcName, NovelFunc func )
		{
			// Names are stored lowercase, while CallFunc looks them up as written, so scripts must
			// use lowercase command names.
			funcName = funcName.ToLower();
			// A duplicate name logs an error and keeps the first function.
			if ( m_functions.ContainsKey( funcName ) ) {
				Debug.LogError( "NovelEngine error : 既に登録されている名前です。" );
				return;
			}
			m_functions.Add( funcName, func );
		}

		/// <summary>
		/// Reads a TextAsset from a Resources folder, keeps its text and unloads the asset.
		/// </summary>
		public void LoadFromResource( string fileName )
		{
			TextAsset t = Resources.Load<TextAsset>( fileName );
			m_novelData = t.text;
			Resources.UnloadAsset( t );
		}

		/// <summary>
		/// Coroutine: yields until the download finishes, then keeps the response text.
		/// </summary>
		public IEnumerator LoadFromWWW( string url )
		{
			WWW www = new WWW( url );
			yield return www;
			m_novelData = www.text;
			www.Dispose();
		}

		public void LoadFromText( string text )
		{
            m_novelData = text;
		}

        /// <summary>
        /// Reads the whole file at the given path as text, using StreamReader's default UTF-8
        /// decoding.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
			using ( System.IO.FileStream fs = new System.IO.FileStream( fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
            {
                if (fs == null)
                {
                    Debug.LogError("指定されたファイルが存在しません。");
                    return;
                }

				using ( System.IO.StreamReader reader = new System.IO.StreamReader( fs ) ) {
					m_novelData = reader.ReadToEnd();
	            }
            }
        }

		/// <summary>
		/// Entry point for running loaded data: clears the text box, runs the script to its end,
		/// and runs it again each time a [load] has replaced the data.
		/// </summary>
		public IEnumerator Next()
		{
			m_talk.text = string.Empty;

			do
			{
				yield return StartCoroutine( RunScript() );
			} while ( m_loading == true );
		}

		/// <summary>
		/// Runs every bracketed command on the line in order, each to completion. Commands whose
		/// name is not registered are skipped silently.
		/// </summary>
		private IEnumerator CallFunc( string line )
		{
            string commandName = string.Empty;
            MatchCollection command_mc = g_commandPattern.Matches( line );
            foreach ( Match cmd_m in command_mc )
            {
                Hashtable hash = new Hashtable();
				MatchCollection param_mc = g_paramPattern.Matches( cmd_m.Value );
                // The first token is the command name; the rest alternate between parameter name
                // and quoted value.
                commandName = param_mc[ 0 ].Value;

                // i steps over name/value pairs: i is the name and i+1 its quoted value, which
                // ParseParam strips to the text between the quotes. A name given twice makes
                // Hashtable.Add throw.
                for ( int i = 1; i < param_mc.Count; i += 2 )
                {
                    hash.Add( param_mc[ i ].Value, ParseParam( param_mc[ i + 1 ].Value ) );
                }

                if ( m_functions.ContainsKey( commandName ) )
                {
                    yield return StartCoroutine( m_functions[ commandName ]( hash ) );
                }
            }
		}

		/// <summary>
		/// Reads the script one line at a time and dispatches on the first character: '[' runs
		/// commands, '@' sets the speaker, and anything else is dialogue.
		/// </summary>
		private IEnumerator RunScript()
		{
			m_loading = false;
			// The text is re-encoded as UTF-8 bytes so that a StreamReader can hand out lines;
			// each run starts from the first line.
			using ( System.IO.MemoryStream ms = new System.IO.MemoryStream( System.Text.Encoding.UTF8.GetBytes( m_novelData ) ) )
			{
				// Kept in a field so that commands run from here can keep reading lines.
				using ( m_streamReader = new System.IO.StreamReader( ms ) )
				{
					for ( string line = string.Empty; ( line = m_streamReader.ReadLine() ) != null; )
					{
						string talk = string.Empty;

						// Everything after the first ';' is dropped, so dialogue and quoted values
						// cannot contain ';'.
						line = line.Split( ';' )[ 0 ];		// コメントは読み飛ばし

						talk = string.Empty;

						if ( line.Length <= 0 ) {
							continue;
						}

						// 段落命令
						if ( line[0] == '[' ) {
							yield return StartCoroutine( CallFunc( line ) );
						}
						// キャラクター命令
						else if ( line[0] == '@' ) {
							// The name box is cleared even when the name is unknown; only a known
							// name also clears the dialogue text.
							m_name.text = string.Empty;
							string name = string.Empty;
							for ( int i = 1; i < line.Length; ++i ) {
								name += line[i];
							}
							// The key is the text after '@' (@a looks up the character made with
							// name="a"), and the box shows that character's chara_name.
							if ( m_charaMap.ContainsKey( name ) ) {
								m_talk.text = string.Empty;
								m_name.text = m_charaMap[ name ].name;
							}
						}
						// 会話テキスト
						else {
							// Dialogue is appended to whatever the text box already shows; '<r>'
							// becomes a line break.
							talk = line;
							talk = talk.Replace( "<r>", System.Environment.NewLine );
						}

						// A [click] on a command line waits for a press there too.
						if ( talk.Length > 0 || m_clickWait ) {
							yield return StartCoroutine( Talk( talk ) );
						}

						// Checked after the whole line, so commands placed later on a [load] line
						// still run before the switch.
						if ( m_loading == true ) {
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Types a line into the text box one character at a time, keeping rich-text tags balanced,
		/// then waits for a press. Example for a&lt;b&gt;cd&lt;/b&gt;e: after 'a', the &lt;b&gt;
		/// tag inserts &lt;b&gt;&lt;/b&gt; and records 4; 'c' and 'd' go in 4 characters before the
		/// end, giving a&lt;b&gt;cd&lt;/b&gt;; &lt;/b&gt; removes the record, so 'e' is appended at
		/// the very end.
		/// </summary>
		private IEnumerator Talk( string talk )
		{
			m_skip = false;

			int count = 0;
			int offset = 0;
			while ( count < talk.Length )
			{
				// A '<' that starts no tag up to the next '>' (no '>' after it, or no lowercase tag
				// name in between) is typed as plain text.
				int tagEnd = talk[ count ] == '<' ? talk.IndexOf( '>', count ) : -1;
				if ( tagEnd > count && g_tagPattern.IsMatch( talk.Substring( count, tagEnd + 1 - count ) ) )
				{
					// Collects the tag up to its first '>'; the tag text is handled here and never
					// typed character by character.
					int nextCount = count;
					string tagText = string.Empty;
					while ( talk.Length > nextCount )
					{
						tagText += talk[ nextCount ];
						if ( talk[ nextCount ] == '>' )
						{
							MatchCollection mc = g_tagPattern.Matches( tagText );
							string tag = mc[ 0 ].Groups[ 1 ].Value;

							// 終端タグ。
							if ( tagText[ 1 ] == '/' )
							{
								// A closing tag only drops the record of the open tag; its text is
								// already in place, because it was inserted together with the
								// opening tag.
								if ( m_tagMap.ContainsKey( tag ) )
								{
									m_tagMap.Remove( tag );
								}
							}
							else
							{
								// An opening tag is inserted together with its closing tag, so the
								// text box holds balanced rich text throughout the typing.
								string endTag = string.Format( @"</{0}>", tag );

								// <l> is not inserted; it only sets m_clickWait, which the wait at
								// the end of this line consumes.
								if ( tag == "l" )
								{
									m_clickWait = true;
								}
								else
								{
									// A tag that is already open is dropped, so repeating the same
									// opening tag leaves one pair.
									if ( !m_tagMap.ContainsKey( tag ) )
									{
										offset = 0;
										foreach ( KeyValuePair<string, int> kvp in m_tagMap )
										{
											offset += kvp.Value;
										}

										m_tagMap.Add( tag, endTag.Length );

										// Placed before the closing tags of the tags already open,
										// so the new pair nests inside them.
										m_talk.text = m_talk.text.Insert( m_talk.text.Length - offset, tagText + endTag );
									}
								}
							}

							// Resume typing right after the '>'.
							count = nextCount + 1;
							break;
						}
						nextCount++;
					}
				}
				else
				{
					// Characters go in before all open closing tags: with <b> and <i> open, the
					// offset is 4 + 4 = 8.
					offset = 0;
					foreach ( KeyValuePair<string, int> kvp in m_tagMap )
					{
						offset += kvp.Value;
					}
					m_talk.text = m_talk.text.Insert( m_talk.text.Length - offset, talk[ count ].ToString() );
					count++;

					if ( !m_skip )
					{
						yield return new WaitForSeconds( m_talkScrollWait * ( 1.0f / m_talkSpeed ) );
					}
				}
			}
			// Reset after typing, so a press that only skipped the typing does not also dismiss
			// the line; a second press is needed.
			m_next = false;

			// Every dialogue line waits for a press, and so does the empty talk of a [click].
			if ( talk.Length > 0 || m_clickWait )
			{
				m_clickWait = false;
				// Polled once per frame until OnNextButton sets m_next.
				while ( m_next == false )
				{
					yield return new WaitForEndOfFrame();
				}
				talk = string.Empty;
			}
		}

		/// <summary>
		/// Returns the text between the first and second double quote; a value without quotes gives
		/// an empty string. For = "1,2" it returns 1,2.
		/// </summary>
		private string ParseParam( string str )
		{
			string param = string.Empty;
			bool is_start = false;
			for ( int i = 0; i < str.Length; ++i )
			{
				if ( is_start == false )
				{
					if ( str[ i ] == '\"' )
					{
						is_start = true;
					}
				}
				else
				{
					if ( str[ i ] == '\"' )
					{
						break;
					}
					param += str[ i ];
				}
			}
			return param;
		}

		/// <summary>
		/// Empties the dialogue text; the speaker name stays.
		/// </summary>
		private IEnumerator Clear( Hashtable hash )
		{
            m_talk.text = string.Empty;
			yield break;
		}

		/// <summary>
		/// No wait happens here: the flag makes RunScript call Talk with no text after this line,
		/// and that Talk waits for the press.
		/// </summary>
		private IEnumerator ClickWait( Hashtable hash )
		{
			m_clickWait = true;
			yield break;
		}

		/// <summary>
		/// Drops one flag so that an [if] on it fails again.
		/// </summary>
		private IEnumerator RemoveFlag( Hashtable hash )
		{
			if ( hash.ContainsKey( "name" ) )
			{
				m_flags.Remove( ( string )hash[ "name" ] );
			}
			yield break;
		}

		private IEnumerator ClearFlags( Hashtable hash )
		{
			// Replaces the dictionary, so a reference taken earlier through flags keeps the old
			// contents.
			m_flags = new Dictionary<string, bool>();
			yield break;
		}

		/// <summary>
		/// Replaces the script data from a source chosen by type (resource, file or www,
		/// case-insensitive), using the name parameter as the resource name, path or URL.
		/// </summary>
		private IEnumerator Load( Hashtable hash )
		{
			// Set first so that RunScript stops after this line and Next restarts it on the new
			// data. An empty name, or no type or an unknown one, clears the flag, and the script
			// carries on.
			m_loading = true;

			string fileName = string.Empty;
			if ( hash.ContainsKey( "name" ) )
			{
				fileName = ( string )hash[ "name" ];
			}

			if ( fileName.Length == 0 )
			{
				m_loading = false;
				yield break;
			}

			if ( hash.ContainsKey( "type" ) )
			{
				switch ( ( ( string )hash[ "type" ] ).ToLower() )
				{
				case "resource":
					LoadFromResource( fileName );
					break;
				case "file":
					LoadFromFile( fileName );
					break;
				case "www":
					// Waits for the download, so the next run starts on the new text.
					yield return StartCoroutine( LoadFromWWW( fileName ) );
					break;
				default:
					m_loading = false;
					break;
				}
			}
			else
			{
				m_loading = false;
			}

			yield break;
		}

		/// <summary>
		/// Creates a hidden character: it instantiates m_charaPrefab under m_charaImageParent, sets
		/// the sprite from img, and registers the character under name.
		/// </summary>
		private IEnumerator Character_New( Hashtable hash )
		{
			// This key is used by '@' lines and by the name parameter of every character command;
			// it defaults to Unknown.
			string name = "Unknown";
			if ( hash.ContainsKey( "name" ) )
			{
				name = ( string )hash[ "name" ];
			}

			Character character = new Character();

			if ( hash.ContainsKey( "chara_name" ) )
			{
				character.name = ( string )hash[ "chara_name" ];
			}

			// Passing false keeps the prefab's local transform under the new parent; the object
			// stays inactive until [show].
			character.gameObject = Instantiate<GameObject>( m_charaPrefab, m_charaImageParent, false );
			character.gameObject.SetActive( false );

			string imageName = string.Empty;
			if ( hash.ContainsKey( "img" ) )
			{
				imageName = ( string )hash[ "img" ];
				Sprite image = Resources.Load<Sprite>( imageName );
				// A missing sprite is only logged, and the renderer then gets a null sprite.
				if ( image == null )
				{
					Debug.LogError( "キャラクター画像の読み込みに失敗" );
				}
				var spRen = character.gameObject.GetComponent<SpriteRenderer>();
				spRen.sprite = image;
			}

			// When the key is already taken, the first character stays registered and this one is
			// only logged.
			if ( !m_charaMap.ContainsKey( name ) )
			{
				m_charaMap.Add( name, character );
			}
			else
			{
				Debug.Log( "キャラクターの追加に失敗しました。" );
			}

			yield break;
		}

		/// <summary>
		/// Activates a character after applying an optional tint and scale; the name must have been
		/// registered by chara_new, or the dictionary indexer throws.
		/// </summary>
		private IEnumerator Show( Hashtable hash )
		{
			if ( hash.ContainsKey( "name" ) )
			{
				var character_go = m_charaMap[ ( string )hash[ "name" ] ].gameObject;

				// rgba takes precedence over rgb. Components are comma-separated floats read with
				// the invariant culture, so '.' is the decimal point; for example, rgb="1,0.5,0.5"
				// gives an alpha of 1.
				if ( hash.ContainsKey( "rgba" ) )
				{
					string str_color = ( ( string )hash[ "rgba" ] ).Trim();
					string[] colors = str_color.Split( ',' );
					var color = Color.white;

					color.r = float.Parse( colors[ 0 ], CultureInfo.InvariantCulture );
					color.g = float.Parse( colors[ 1 ], CultureInfo.InvariantCulture );
					color.b = float.Parse( colors[ 2 ], CultureInfo.InvariantCulture );
					color.a = float.Parse( colors[ 3 ], CultureInfo.InvariantCulture );

					character_go.GetComponent<SpriteRenderer>().color = color;
				}
				else if ( hash.ContainsKey( "rgb" ) )
				{
					string str_color = ( ( string )hash[ "rgb" ] ).Trim();
					string[] colors = str_color.Split( ',' );
					var color = Color.white;

					color.r = float.Parse( colors[ 0 ], CultureInfo.InvariantCulture );
					color.g = float.Parse( colors[ 1 ], CultureInfo.InvariantCulture );
					color.b = float.Parse( colors[ 2 ], CultureInfo.InvariantCulture );
					color.a = 1;

					character_go.GetComponent<SpriteRenderer>().color = color;
				}

				// width and height overwrite localScale.x and localScale.y; an omitted one keeps
				// its current value.
				Vector3 scale = character_go.transform.localScale;

				if ( hash.ContainsKey( "width" ) )
				{
					float width = float.Parse( ( string )hash[ "width" ], CultureInfo.InvariantCulture );
					scale.x = width;
				}

				if ( hash.ContainsKey( "height" ) )
				{
					float height = float.Parse( ( string )hash[ "height" ], CultureInfo.InvariantCulture );
					scale.y = height;
				}

				character_go.transform.localScale = scale;

				character_go.SetActive( true );
			}
			yield break;
		}

		/// <summary>
		/// With no parameters at all it hides every character; otherwise it hides only the one
		/// named.
		/// </summary>
		private IEnumerator Hide( Hashtable hash )
		{
			if ( hash.Count == 0 )
			{
				foreach ( var kvp in m_charaMap )
				{
					var character_go = kvp.Value.gameObject;
					character_go.SetActive( false );
				}
			}

			if ( hash.ContainsKey( "name" ) )
			{
				var character_go = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
				character_go.SetActive( false );
			}
			yield break;
		}

		/// <summary>
		/// Tweens a character's local position over time seconds after delay seconds (defaults 1
		/// and 0); without a name it does nothing.
		/// </summary>
		private IEnumerator Move_To( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			Vector3 pos = Vector3.zero;
			float delay = 0;
			float time = 1;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			// Only x and y are read from position, so z stays 0, and a missing position moves the
			// character to the local origin.
			if ( hash.ContainsKey( "position" ) )
			{
				string str = ( ( string )hash[ "position" ] ).Trim();
				string[] arr = str.Split( ',' );
				pos.x = float.Parse( arr[ 0 ], CultureInfo.InvariantCulture );
				pos.y = float.Parse( arr[ 1 ], CultureInfo.InvariantCulture );
			}

			iTween.MoveTo( targetGameObject, iTween.Hash( "position", pos, "delay", delay, "time", time, "islocal", true ) );

			yield break;
		}

		/// <summary>
		/// Tweens by a local offset: a position with 3 values sets x, y and z, one with 2 sets x
		/// and y, and any other count moves by zero.
		/// </summary>
		private IEnumerator Move_By( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			Vector3 pos = Vector3.zero;
			float delay = 0;
			float time = 1;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "position" ) )
			{
				string str = ( ( string )hash[ "position" ] ).Trim();
				string[] arr = str.Split( ',' );
				if ( arr.Length == 3 )
				{
					pos.x = float.Parse( arr[ 0 ], CultureInfo.InvariantCulture );
					pos.y = float.Parse( arr[ 1 ], CultureInfo.InvariantCulture );
					pos.z = float.Parse( arr[ 2 ], CultureInfo.InvariantCulture );
				}
				else if ( arr.Length == 2 )
				{
					pos.x = float.Parse( arr[ 0 ], CultureInfo.InvariantCulture );
					pos.y = float.Parse( arr[ 1 ], CultureInfo.InvariantCulture );
				}
			}

			iTween.MoveBy( targetGameObject, iTween.Hash( "x", pos.x, "y", pos.y, "z", pos.z, "delay", delay, "time", time, "islocal", true ) );

			yield break;
		}

		/// <summary>
		/// Rotates to the given angles; each omitted axis is sent as 0, so [rotate_to name="a"
		/// y="90"] also targets 0 on x and z.
		/// </summary>
		private IEnumerator Rotate_To( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 angle = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				angle.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				angle.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				angle.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.RotateTo( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", angle.x, "y", angle.y, "z", angle.z ) );

			yield break;
		}

		/// <summary>
		/// Takes the same parameters as Rotate_To and sends them to iTween.RotateBy; omitted axes
		/// are sent as 0.
		/// </summary>
		private IEnumerator Rotate_By( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 angle = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				angle.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				angle.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				angle.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.RotateBy( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", angle.x, "y", angle.y, "z", angle.z ) );

			yield break;
		}

		/// <summary>
		/// Each omitted axis targets a scale of 0 rather than its current value, so give x, y and
		/// z.
		/// </summary>
		private IEnumerator Scale_To( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 scale = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				scale.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				scale.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				scale.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.ScaleTo( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", scale.x, "y", scale.y, "z", scale.z ) );

			yield break;
		}

		/// <summary>
		/// Takes the same parameters as Scale_To and passes them to iTween.ScaleBy; omitted axes
		/// are sent as 0.
		/// </summary>
		private IEnumerator Scale_By( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 scale = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				scale.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				scale.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				scale.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.ScaleBy( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", scale.x, "y", scale.y, "z", scale.z ) );

			yield break;
		}

		/// <summary>
		/// Fades a character's sprite colour; the target is white unless rgba or rgb is given, and
		/// these are read as in Show.
		/// </summary>
		private IEnumerator Color_To( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			var color = Color.white;
			float delay = 0;
			float time = 1;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "rgba" ) )
			{
				string str_color = ( ( string )hash[ "rgba" ] ).Trim();
				string[] colors = str_color.Split( ',' );

				color.r = float.Parse( colors[ 0 ], CultureInfo.InvariantCulture );
				color.g = float.Parse( colors[ 1 ], CultureInfo.InvariantCulture );
				color.b = float.Parse( colors[ 2 ], CultureInfo.InvariantCulture );
				color.a = float.Parse( colors[ 3 ], CultureInfo.InvariantCulture );
			}
			else if ( hash.ContainsKey( "rgb" ) )
			{
				string str_color = ( ( string )hash[ "rgb" ] ).Trim();
				string[] colors = str_color.Split( ',' );

				color.r = float.Parse( colors[ 0 ], CultureInfo.InvariantCulture );
				color.g = float.Parse( colors[ 1 ], CultureInfo.InvariantCulture );
				color.b = float.Parse( colors[ 2 ], CultureInfo.InvariantCulture );
				color.a = 1;
			}

			// Started without yielding, so the script goes on while the fade runs.
			StartCoroutine( _ColorTo( targetGameObject, delay, time, color ) );

			yield break;
		}

		/// <summary>
		/// The start colour is taken after the delay. percent grows by deltaTime / time each frame:
		/// with time 2 at 60 fps that is 1/120, so the fade takes about 120 frames.
		/// </summary>
		private IEnumerator _ColorTo( GameObject target, float delay, float time, Color color )
		{
			var spRenderer = target.GetComponent<SpriteRenderer>();

			yield return new WaitForSeconds( delay );

			float percent = 0;
			Color nowColor = spRenderer.color;
			while ( percent < 1.0f )
			{
				percent += ( 1.0f / time ) * Time.deltaTime;
				spRenderer.color = Color.Lerp( nowColor, color, percent );
				yield return new WaitForEndOfFrame();
			}
			// Ends exactly on the target colour, whatever the size of the last step.
			spRenderer.color = color;
		}

		/// <summary>
		/// Shakes the position by the x, y and z amounts for time seconds after delay, with omitted
		/// amounts sent as 0; ShakeScale and ShakeRotate below take the same parameters.
		/// </summary>
		private IEnumerator ShakePosition( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 pos = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				pos.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				pos.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				pos.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.ShakePosition( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", pos.x, "y", pos.y, "z", pos.z ) );

			yield break;
		}

		private IEnumerator ShakeScale( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 scale = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				scale.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				scale.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				scale.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.ShakeScale( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", scale.x, "y", scale.y, "z", scale.z ) );

			yield break;
		}

		private IEnumerator ShakeRotate( Hashtable hash )
		{
			GameObject targetGameObject = null;
			if ( hash.ContainsKey( "name" ) )
			{
				targetGameObject = m_charaMap[ ( string )hash[ "name" ] ].gameObject;
			}
			if ( targetGameObject == null )
			{
				yield break;
			}

			float time = 1.0f;
			float delay = 0;
			Vector3 rotate = Vector3.zero;

			if ( hash.ContainsKey( "delay" ) )
			{
				delay = float.Parse( ( string )hash[ "delay" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "x" ) )
			{
				rotate.x = float.Parse( ( string )hash[ "x" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "y" ) )
			{
				rotate.y = float.Parse( ( string )hash[ "y" ], CultureInfo.InvariantCulture );
			}

			if ( hash.ContainsKey( "z" ) )
			{
				rotate.z = float.Parse( ( string )hash[ "z" ], CultureInfo.InvariantCulture );
			}

			iTween.ShakeRotation( targetGameObject, iTween.Hash( "time", time, "delay", delay, "x", rotate.x, "y", rotate.y, "z", rotate.z ) );

			yield break;
		}

		/// <summary>
		/// Does not pause the script: for time seconds (default 1) it makes OnNextButton ignore
		/// presses, so the next line cannot be dismissed early.
		/// </summary>
		private IEnumerator Wait( Hashtable hash )
		{
			m_wait = true;
			float time = 1.0f;

			if ( hash.ContainsKey( "time" ) )
			{
				time = float.Parse( ( string )hash[ "time" ], CultureInfo.InvariantCulture );
			}

			// If two waits overlap, the first to finish clears m_wait.
			StartCoroutine( _Wait( time ) );

			yield break;
		}

		private IEnumerator _Wait( float seconds )
		{
			yield return new WaitForSeconds( seconds );
			m_wait = false;
		}

		/// <summary>
		/// Builds a choice menu from the lines after [select], with each label:text line adding one
		/// item. The first command line ends the list and is run here; normally this is
		/// [end_select], which shows the menu and waits.
		/// </summary>
		private IEnumerator Select( Hashtable hash )
		{
			string line = string.Empty;
			while ( ( line = m_streamReader.ReadLine() ) != null )
			{
				line = line.Split( ';' )[ 0 ];		// コメントは読み飛ばし

				// 段落命令
				if ( line.Length > 0 && line[ 0 ] == '[' )
				{
					yield return StartCoroutine( CallFunc( line ) );
					break;
				}
				else
				{
                    // The text between the first and second ':' is shown and the part before it
                    // becomes the label, so go_left:Go left gives label go_left. Lines without
                    // ':', including empty ones, are skipped.
                    string[] strs = line.Split(new char[] { ':' });
                    if (strs.Length < 2)
                    {
                        continue;
                    }

                    GameObject item_go = Instantiate(m_selectMenuItemPrefab, m_selectMenuParent, false);
                    TalkItem item = item_go.GetComponent<TalkItem>();
                    item.text.text = strs[1];
                    item.label = strs[0];
                    // OnItemClick receives the clicked item and uses its label as the flag name.
                    item.onClick.AddListener(OnItemClick);
                }
			}
		}

		/// <summary>
		/// Marks the choice's label as true in m_flags and clears m_selectWait, which lets
		/// EndSelect close the menu.
		/// </summary>
		private void OnItemClick( TalkItem item )
		{
			if ( !m_flags.ContainsKey( item.label ) )
			{
				m_flags.Add( item.label, true );
			}
			else
			{
				m_flags[ item.label ] = true;
			}
			m_selectWait = false;
		}

		/// <summary>
		/// Runs the following lines only if the flag given by name exists and is true. Otherwise it
		/// reads and discards lines up to the matching [end_if]; there is no else branch.
		/// </summary>
		private IEnumerator IF( Hashtable hash )
		{
			int nestCount = 0;
			bool result = true;

			if ( hash.ContainsKey( "name" ) )
			{
				string label = ( string )hash[ "name" ];
				if ( m_flags.ContainsKey( label ) == true )
				{
					if ( m_flags[ label ] == false )
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}

			// nestCount pairs inner ifs with their end_ifs. Skipping from a false [if name="a"]
			// over [if name="b"], [end_if], [end_if]: the inner if makes the count 1, the first
			// end_if brings it back to 0, the second ends the skip, and RunScript resumes on the
			// next line.
			if ( result == false )
			{
				string commandName = string.Empty;
				string line = string.Empty;
				while ( ( line = m_streamReader.ReadLine() ) != null )
				{
					MatchCollection command_mc = g_commandPattern.Matches( line );
					foreach ( Match match in command_mc )
					{
						MatchCollection param_mc = g_paramPattern.Matches( match.Value );
						// Lowercased here, unlike in CallFunc, so [END_IF] also ends a skip.
						commandName = param_mc[ 0 ].Value.ToLower();

						if ( commandName == "if" )
						{
							nestCount++;
						}
						else if ( commandName == "end_if" )
						{
							if ( nestCount <= 0 )
							{
								yield break;
							}
							nestCount--;
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the menu built by Select and waits frame by frame for OnItemClick, then hides the
		/// menu and destroys its items so the next select starts empty.
		/// </summary>
		private IEnumerator EndSelect( Hashtable hash )
		{
			m_selectWait = true;

			m_selectMenuParent.gameObject.SetActive( true );
			while ( m_selectWait == true )
			{
				yield return new WaitForEndOfFrame();
			}
			m_selectMenuParent.gameObject.SetActive( false );

			foreach ( Transform child in m_selectMenuParent )
			{
				Destroy( child.gameObject );
			}
		}

		/// <summary>
		/// Does nothing: it only marks the end of a block whose [if] passed, since a failed [if]
		/// consumes its own [end_if].
		/// </summary>
		private IEnumerator EndIF( Hashtable hash )
		{
			yield break;
		}

		/// <summary>
		/// Handler for the advance input. A press always sets m_skip, so any typing in progress
		/// finishes at once.
		/// </summary>
		public void OnNextButton()
		{
			m_skip = true;

			// During a wait or while a menu is open, the press does not advance the line.
			if ( m_wait || m_selectWait )
			{
				return;
			}

			m_next = true;
		}
	}
}
