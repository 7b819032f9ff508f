/*
 * Builds in-memory catalogues of playable levels from three sources: JSON text assets under
 * Resources Levels/Normal and Levels/Event, which may be encrypted or plain, and .level files in
 * the persistentDataPath LevelData folder. Each Reload method clears its own list and area map,
 * turns every file into a LevelFilePath entry, and passes the parsed data to AddTagAndName.
 * AddTagAndName groups the titles that are allowed to show under their area tag. A level is hidden
 * unless every quest GUID in its conditions is marked cleared in MasterDB's quest states, so those
 * states should be loaded before any reload. The component keeps one instance that survives scene
 * loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.IO;
using System.Security.Cryptography;
using MelmeRa;
using MelmeRa.THStrike;
using MelmeRa.UserLevelEditor;
using System.Text;
using UnityEngine.SocialPlatforms;
using System.Xml.Serialization;

namespace MelmeRa.Manager
{
    public class LevelManager : SingletonMonoBehaviour<LevelManager>
    {
        public const int MAX_LEVEL_ITEM = 10;

        /// <summary>
        /// ノーマルステージデータ
        /// </summary>
        private List<LevelFilePath> m_normalLevelDatas = new List<LevelFilePath>();
        
        /// <summary>
        /// ストーリーステージデータ
        /// </summary>
        private List<LevelFilePath> m_storyLevelDatas = new List<LevelFilePath>();
        
        /// <summary>
        /// 防衛ステージデータ
        /// </summary>
        private List<LevelFilePath> m_eventLevelDatas = new List<LevelFilePath>();
        
        /// <summary>
        /// スペシャルステージデータ
        /// </summary>
        private List<LevelFilePath> m_userLevelDatas = new List<LevelFilePath>();

        /// <summary>
        /// Maps each area tag to the titles shown under it and is filled by ReloadNormalLevels.
        /// Each list is kept in descending sort order.
        /// </summary>
        private Dictionary<string, List<QuestInfo>> m_normalArea = new Dictionary<string, List<QuestInfo>>();

        /// <summary>
        /// Event counterpart of m_normalArea, filled by ReloadEventLevels.
        /// </summary>
        private Dictionary<string, List<QuestInfo>> m_eventArea = new Dictionary<string, List<QuestInfo>>();

        private Dictionary<string, List<QuestInfo>> m_storyArea = new Dictionary<string, List<QuestInfo>>();

        /// <summary>
        /// User-level counterpart of m_normalArea, filled by ReloadUserLevels from files on disk.
        /// </summary>
        private Dictionary<string, List<QuestInfo>> m_userArea = new Dictionary<string, List<QuestInfo>>();

        /// <summary>
        /// Summary of one level file for listing. When isResource is true, pathName is a Resources
        /// path without an extension; otherwise it is the full file path under persistentDataPath.
        /// </summary>
        public class LevelFilePath
        {
            public int bossID;
            public string GUID;
            public string title;
            public string pathName;
            public bool isResource;
            public int sort;
            public int difficulty;

            /// <summary>
            /// Holds the GUIDs of quests that must all be cleared. The reloads replace this list
            /// with the one from the parsed data.
            /// </summary>
            public List<string> conditions = new List<string>();
        }

        public List<LevelFilePath> normalLevelDatas { get { return m_normalLevelDatas; } }

        public List<LevelFilePath> eventLevelDatas { get { return m_eventLevelDatas; } }

        public List<LevelFilePath> storyLevelDatas { get { return m_storyLevelDatas; } }

        public List<LevelFilePath> userLevelDatas { get { return m_userLevelDatas; } }

        public Dictionary<string, List<QuestInfo>> normalArea { get { return m_normalArea; } }

        public Dictionary<string, List<QuestInfo>> eventArea { get { return m_eventArea; } }

        public Dictionary<string, List<QuestInfo>> storyArea { get { return m_storyArea; } }

        public Dictionary<string, List<QuestInfo>> userArea { get { return m_userArea; } }

        delegate void Func();
        /// <summary>
        /// One entry in an area list. Within a single area, the title is what the duplicate check
        /// compares.
        /// </summary>
        public struct QuestInfo
        {
            public string name;
            
            public int sort;
        }

        /// <summary>
        /// When CheckInstance returns false, this copy's GameObject is destroyed and
        /// DontDestroyOnLoad is skipped. Otherwise the object persists across scene loads.
        /// </summary>
        protected override void Awake()
        {
            if (!CheckInstance())
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad (gameObject);
        }

        /// <summary>
        /// Adds levelData.title under levelData.areaTag only when every condition GUID has a quest
        /// state with clear set. A missing state counts as not cleared, and an empty conditions
        /// list always qualifies. While the map is still empty, the area key can be added directly.
        /// After that, the local delegate creates the area list on first use and skips a title
        /// already present in that area. Example: two files titled A in area X give one entry, but
        /// A in area Y is still added there.
        /// </summary>
        private void AddTagAndName(LevelFileData levelData, Dictionary<string, List<QuestInfo>> tags)
        {
            if (tags.Count == 0)
            {
                if (levelData.conditions.Count > 0)
                {
                    bool isClear = true;

                    foreach (var condition in levelData.conditions)
                    {
                        var data = SingletonMonoBehaviour<MasterDB>.Instance.GetQuestState(condition);

                        if (data == null || !data.clear)
                        {
                            isClear = false;
                            break;
                        }
                    }

                    if (isClear)
                    {
                        var quest = new List<QuestInfo>();
                        tags.Add(levelData.areaTag, quest);
                        quest.Add(new QuestInfo() { name = levelData.title, sort = levelData.sort });
                    }
                }
                else
                {
                    var quest = new List<QuestInfo>();
                    tags.Add(levelData.areaTag, quest);
                    quest.Add(new QuestInfo() { name = levelData.title, sort = levelData.sort });
                }
            }
            else
            {
                // When the area is new, its fresh list holds no titles, so the duplicate check
                // always passes and the title is added.
                Func a = () => 
                    {
                        if (!tags.ContainsKey(levelData.areaTag))
                        {
                            //エリアのタグが存在していなかったらエリアのタグを追加してリスト追加
                            var quest = new List<QuestInfo>();
                            tags.Add(levelData.areaTag, quest);
                            
                            IEnumerable<QuestInfo> questList = tags[levelData.areaTag].Where(list => list.name == levelData.title);
                            
                            if (questList.Count() == 0)
                            {
                                tags[levelData.areaTag].Add(new QuestInfo() { name = levelData.title, sort = levelData.sort });
                            }
                        }
                        else
                        {
                            //他のエリアで同じレベル名が重複していたら表示しないように調整
                            IEnumerable<QuestInfo> questList = tags[levelData.areaTag].Where(list => list.name == levelData.title);
                            
                            if (questList.Count() == 0)
                            {
                                tags[levelData.areaTag].Add(new QuestInfo() { name = levelData.title, sort = levelData.sort });
                            }
                        }
                    };
                
                if (levelData.conditions.Count > 0)
                {
                    bool isClear = true;
                    
                    foreach (var condition in levelData.conditions)
                    {
                        var data = SingletonMonoBehaviour<MasterDB>.Instance.GetQuestState(condition);

                        if (data == null || !data.clear)
                        {
                            isClear = false;
                            break;
                        }
                    }
                    
                    if (isClear)
                    {
                        a();
                    }
                }
                else
                {
                    a();
                }
            }
        }

        /// <summary>
        /// 全部のレベルデータを再読み込み
        /// </summary>
        public void ReloadAllLevels()
        {
            // Each reload resets only its own list and area map, so the three calls do not depend
            // on each other's order.
            ReloadNormalLevels();
            ReloadEventLevels();
            ReloadUserLevels();
        }

        /// <summary>
        /// 暗号化されているレベル情報を解除する
        /// </summary>
        /// <param name="src">レベルデータファイル</param>
        /// <returns></returns>
        public static LevelFileData DecryptLevelData(TextAsset src)
        {
            LevelFileData result = null;
            string json_text = string.Empty;
            // The IV and the salt each take KEY_LENGTH / 8 bytes. For a KEY_LENGTH of 128 that is
            // 16 bytes each: bytes 0–15 are the IV, bytes 16–31 are the salt, and the rest is
            // ciphertext with PKCS7 padding.
            int para_length = LevelEditor.KEY_LENGTH / 8;

            try
            {
                using (var mem_stream = new MemoryStream(src.bytes))
                using (var managed_aes = new RijndaelManaged())
                {
                    managed_aes.KeySize = 128;
                    managed_aes.BlockSize = 128;
                    managed_aes.Mode = CipherMode.CBC;
                    managed_aes.Padding = PaddingMode.PKCS7;
                    byte[] org_iv = new byte[para_length];
                    // Reading the IV and the salt advances the stream, so the CryptoStream below
                    // starts at the first ciphertext byte.
                    mem_stream.Read(org_iv, 0, para_length);
                    byte[] key_salt = new byte[para_length];
                    mem_stream.Read(key_salt, 0, para_length);

                    // Rfc2898DeriveBytes (PBKDF2) turns the passphrase and this file's salt into a
                    // para_length-byte key, so files with different salts get different keys.
                    Rfc2898DeriveBytes key_derivation = new Rfc2898DeriveBytes(LevelEditor.KEY, key_salt);
                    managed_aes.Key = key_derivation.GetBytes(para_length);
                    managed_aes.IV = org_iv;

                    var convertor = managed_aes.CreateDecryptor(managed_aes.Key, managed_aes.IV);
                    using (var cryptoStreamData = new CryptoStream(mem_stream, convertor, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(cryptoStreamData))
                    {
                        json_text = reader.ReadToEnd();
                    }

                }
            }
            catch (System.Exception)
            {
                // Any exception while reading, setting up the key or decrypting, such as padding
                // that does not check out, falls back to the asset's text. Unencrypted JSON level
                // files therefore load through the same method.
                json_text = src.text;
            }

            // The reload methods read data.boss.id, GUID, title, sort, difficulty and conditions
            // straight from this result.
            result = JsonUtility.FromJson<LevelFileData>(json_text);

            return result;
        }


        /// <summary>
        /// ノーマルレベルデータを再読み込み
        /// </summary>
        public void ReloadNormalLevels()
        {
            // The path is relative to Resources folders, and LoadAll returns every TextAsset found
            // under it.
            string resourceFolderPath = "Levels/Normal";
            TextAsset[] files = Resources.LoadAll<TextAsset>(resourceFolderPath);

            Debug.Log(files[0].name);

            // Both collections are cleared before the loop, so each call rebuilds them from
            // scratch and drops entries for assets that are gone.
            m_normalLevelDatas.Clear();
            m_normalArea.Clear();

            //ノーマルステージ
            for (int i = 0; i < files.Length; i++)
            {
                LevelFileData data = DecryptLevelData(files[i]);
                // pathName joins the folder and the asset name, for example Levels/Normal plus the
                // name, so the entry can be found in Resources again.
                m_normalLevelDatas.Add(new LevelFilePath() { GUID = data.GUID, bossID = data.boss.id, title = data.title, isResource = true, sort = data.sort, pathName = resourceFolderPath + "/"  + files[i].name, difficulty = data.difficulty, conditions = data.conditions });
                AddTagAndName(data, m_normalArea);

                // Area lists are re-sorted after each file so they stay in descending sort order.
                // For example, sorts 1, 5 and 3 end up as 5, 3, 1.
                foreach (var area in m_normalArea)
                {
                    area.Value.Sort((a, b) => b.sort.CompareTo(a.sort));
                }
            }
            
            foreach (TextAsset textAsset in files)
            {
                // Assets are released after parsing; the built entries hold values taken from the
                // parsed data, not the assets.
                Resources.UnloadAsset(textAsset);
            }
        }

        /// <summary>
        /// Event ステージデータの再読み込み
        /// </summary>
        public void ReloadEventLevels()
        {
            string resourceFolderPath = "Levels/Event";
            TextAsset[] files = Resources.LoadAll<TextAsset>(resourceFolderPath);

            m_eventLevelDatas.Clear();
            m_eventArea.Clear();
            //防衛ステージ
            for (int i = 0; i < files.Length; i++)
            {
                LevelFileData data = DecryptLevelData(files[i]);
                // Same mapping as the normal levels, with pathName under Levels/Event.
                m_eventLevelDatas.Add(new LevelFilePath() { GUID = data.GUID, bossID = data.boss.id, title = data.title, isResource = true, sort = data.sort, pathName = resourceFolderPath + "/"  + files[i].name, difficulty = data.difficulty, conditions = data.conditions});
                AddTagAndName(data, m_eventArea);

                foreach (var area in m_eventArea)
                {
                    // Keeps each event area list in descending sort order after every file.
                    area.Value.Sort((a, b) => b.sort.CompareTo(a.sort));
                }
            }
            
            foreach (TextAsset textAsset in files)
            {
                // Releases the event text assets once all of them are parsed.
                Resources.UnloadAsset(textAsset);
            }
        }

        /// <summary>
        /// ユーザーステージデータの再読み込み
        /// </summary>
        public void ReloadUserLevels()
        {
            m_userLevelDatas.Clear();
            m_userArea.Clear();
            var level_file_path = string.Empty;

            // persistentDataPath is a writable per-user folder that Unity supplies for each
            // platform.
            level_file_path = Application.persistentDataPath + "/";

            string TargetFolderPath = level_file_path + "LevelData";

            // CreateDirectory does nothing when the folder already exists, so GetFiles below
            // always has a directory to scan.
            Directory.CreateDirectory(TargetFolderPath);
            // Only files ending in .level are picked up, and they are read through
            // LevelEditor.Load rather than DecryptLevelData.
            string[] FilePaths = Directory.GetFiles(TargetFolderPath, "*.level");

            for (int i = 0; i < FilePaths.Length; ++i)
            {
                LevelFileData data = LevelEditor.Load(FilePaths[i]);
                // User entries keep the full file path and have isResource set to false, which
                // sets them apart from the Resources-based entries.
                m_userLevelDatas.Add(new LevelFilePath() { GUID = data.GUID, bossID = data.boss.id, title = data.title, isResource = false, sort = data.sort, pathName = FilePaths[i], difficulty = data.difficulty, conditions = data.conditions});
                AddTagAndName(data, m_userArea);

                foreach (var area in m_userArea)
                {
                    // Keeps each user area list in descending sort order after every file.
                    area.Value.Sort((a, b) => b.sort.CompareTo(a.sort));
                }
            }
        }
    }
}
