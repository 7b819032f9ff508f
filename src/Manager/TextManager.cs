/*
 * Loads a table of named strings from XML, either a file on disk or a Unity text resource, and
 * looks text up by name. One shared instance is created on first access to Instance. Each
 * successful load discards the previous table and fills a new one from the name attribute and text
 * of string elements, while a failed load returns false and keeps the old table.
 */
using System.IO;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace MelmeRa.Manager{
	public class TextManager{
		private static TextManager s_instance=null;
		public static TextManager Instance{
			get{
				if(s_instance==null)
				{
					s_instance=new TextManager();
				}
				return s_instance;
			}
		}
		private TextManager()
		{
		}
		private Dictionary<string,string> m_textMap=new Dictionary<string, string>();
		public bool LoadTextResource(string path)
		{
			// Returning before the table is replaced keeps earlier text available when the path is
			// absent.
			if(!File.Exists(path))
			{
				return false;
			}
			m_textMap=new Dictionary<string, string>();
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using(XmlTextReader reader = new XmlTextReader(fs)){
					// Clearing the resolver stops the reader from fetching external resources the
					// XML refers to.
					reader.XmlResolver=null;
					while (reader.Read()) {
						switch (reader.LocalName) {
						case "string":
							
							// When several strings share a name, the first one read is kept and
							// later ones are ignored. A closing tag (reached when the text holds
							// child markup) or a string with no name has no name and is skipped.
							if(reader.GetAttribute("name")!=null && !m_textMap.ContainsKey(reader.GetAttribute("name")))
							{
								m_textMap.Add(reader.GetAttribute("name"),reader.ReadString());
							}
								
							
							break;
						}
					}
				}
			}
			return true;
		}
		public bool LoadTextResourceFromResources(string path)
		{
			TextAsset textAsset=Resources.Load<TextAsset>(path);
			
			if(textAsset==null)
			{
				return false;
			}
			
			m_textMap=new Dictionary<string, string>();
			// The asset text is turned back into UTF-8 bytes so the same stream-based reader can
			// parse it.
			MemoryStream memorySteam=new MemoryStream(System.Text.Encoding.UTF8.GetBytes(textAsset.text));
			using(XmlTextReader reader = new XmlTextReader(memorySteam)){
				reader.XmlResolver=null;
				while (reader.Read()) {
					switch (reader.LocalName) {
					case "string" :
						
						if(reader.GetAttribute("name")!=null && !m_textMap.ContainsKey(reader.GetAttribute("name")))
						{
							m_textMap.Add(reader.GetAttribute("name"),reader.ReadString());
						}
						
						
						break;
					}
				}
			}
			return true;
		}
		public string GetText(string name)
		{
			if(!m_textMap.ContainsKey(name))
			{
				// An unknown name comes back unchanged, so GetText("title") yields "title" instead
				// of failing.
				return name;
			}
			return m_textMap[name];
			
			
		}
	}
}
