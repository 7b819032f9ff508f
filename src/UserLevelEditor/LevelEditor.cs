/*
 * Runs the user level editor: it shows and switches the edit, save and open panels, places the
 * edit cursor on a snapped grid, builds the line meshes for the grid, rectangles and circles, and
 * plays stage or boss music. `levelData` holds the level being edited. `NewLevel` and the
 * confirmed `OnLoad` replace it and push its fields into the input boxes, the stage editor, the
 * enemy editor and the background. `OnSave` copies the input boxes back into it. `Save` then
 * writes it as JSON encrypted with AES, behind a 16-byte IV and a 16-byte salt. `Load` reads
 * either that layout or plain JSON text, and the owner's user ID, stored encrypted, decides
 * whether an edit-locked level may be opened.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MelmeRa.CSVData;
using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using MelmeRa.NetworkLobby;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Security.Cryptography;

namespace MelmeRa.UserLevelEditor
{
    /// <summary>
    /// Scene-wide editor singleton that `StageEditor` and `EnemyEditor` sit beside; its public
    /// methods are wired to UI buttons and pointer events, and most of them open a `DialogBox` and
    /// do the real work in its button callback.
    /// </summary>
    public class LevelEditor : SingletonMonoBehaviour<LevelEditor>
    {
        public static readonly int MAX_HISTORY = 10;
        public static readonly int MAX_USER_KEY = 16;
        /// <summary>
        /// Length in bits of the file key, IV and salt; `Save` and `Load` divide it by 8, so each
        /// of the three is 16 bytes.
        /// </summary>
        public static readonly int KEY_LENGTH = 128;
        public static readonly string KEY = "KEY_PLACEHOLDER";
        public static readonly string SAVE_DIRECTORY_NAME = "LevelData";
        public static readonly string EXT = ".level";

        //-------------------------------
        // プレイBGM
        //-------------------------------
        private int m_playBGM_ID = 0;

        //-------------------------------
        // Canvas
        //-------------------------------
        [SerializeField, Space] private GameObject m_canvasObject = null;

        [SerializeField, Space] private GameObject m_gridBaseObj = null;
        [SerializeField, Space]
        private GameObject m_editPanel = null;
        [SerializeField]
        private GameObject m_savePanel = null;
        [SerializeField]
        private GameObject m_openPanel = null;
        
        //タブ
        [SerializeField, Space]
        private GameObject m_editEnemyPanel = null;
        [SerializeField]
        private GameObject m_editStagePanel = null;
        [SerializeField]
        private GameObject m_editItemPanel = null;
        [SerializeField]
        private GameObject m_settingPanel = null;

        //ファイル情報
        [SerializeField, Space]
        private InputField m_fileName = null;
        [SerializeField]
        private InputField m_userName = null;
        [SerializeField]
        private InputField m_levelTitle = null;
        [SerializeField]
        private InputField m_comment = null;
        [SerializeField]
        private InputField m_areaName = null;

        //アコーディオン用
        [SerializeField, Space]
        private RectTransform m_toolBoxTrans = null;
        [SerializeField]
        private float m_dropdownMax = 0;
        [SerializeField]
        private float m_dropdownMin = 0;
        /// <summary>
        /// True means the tool box is open or opening; `OnDropDownTabClick` flips it and
        /// `_FoldoutAnimation` reads it to pick the direction.
        /// </summary>
        private bool m_foldout = true;
        /// <summary>
        /// Handle of the running fold animation, so a second click can stop it before starting a
        /// new one and two coroutines never resize the box at once.
        /// </summary>
        private Coroutine m_foldoutAnimation = null;
        public void OnDropDownTabClick()
        {
            m_foldout = !m_foldout;
            if (m_foldoutAnimation != null)
            {
                StopCoroutine(m_foldoutAnimation);
            }
            m_foldoutAnimation = StartCoroutine(_FoldoutAnimation());
        }
        public bool foldout { get { return m_foldout; } }

        [SerializeField, Space]
        private FileView m_fileView = null;

        /// <summary>
        /// These grid settings are read by `SnapPosition` on every pointer event; `gridSize` is in
        /// reference pixels and also sets the grid mesh spacing when `Start` builds it.
        /// </summary>
        public bool gridSnap = true;
        public int gridSizeIdx = 1;
        public int gridSize = 64;
        public bool directEdit = true;

        [SerializeField, Space]
        private GameObject m_dialogPrefab = null;

        /// <summary>
        /// The level being edited; `NewLevel` and `OnLoad` replace the whole object, so other code
        /// should read it through this field rather than keep a reference.
        /// </summary>
        public LevelFileData levelData = new LevelFileData();

        /// <summary>
        /// `editCursor` must have a RectTransform, because the pointer handlers cast its transform
        /// and write its `anchoredPosition`.
        /// </summary>
        [Space]
        public Transform editCursor;
        [SerializeField]
        private Transform m_backgroundParent;

        // BGM再生関係
        [Space]
        public AudioSource bgmAudio;
        [SerializeField]
        private AudioClip[] m_bgmList;

        /// <summary>
        /// Line meshes built once in `Start`, with radius or half-size 1 so users can scale them.
        /// </summary>
        public Mesh circleMesh { get; private set; }
        public Mesh rectMesh { get; private set; }
        /// <summary>
        /// The order matters: the master data must be open and the panels set before `NewLevel`
        /// fills the UI, and `gridSize` must be set before the grid mesh is built from it.
        /// </summary>
        void Start()
        {
            m_editPanel.SetActive(true);
            m_savePanel.SetActive(false);
            m_openPanel.SetActive(false);
            MasterDB.Instance.OpenMasterData();
            NewLevel();

            //エディタ用メッシュ生成
            CreateGrid(35, 35, gridSize, 100.0f, 0f);
            CreateRect(1.0f);
            CreateCircle(1.0f, 32);

            // 初回は0
            PlayBGM(0);
        }

        /// <summary>
        /// `id` indexes `m_bgmList` directly, so it must lie in 0 to length minus 1; the clip
        /// restarts from the start even when the same id is passed again.
        /// </summary>
        public void PlayBGM(int id)
        {
            bgmAudio.Stop();
            bgmAudio.clip = m_bgmList[id];
            bgmAudio.Play();
        }


        /// <summary>
        /// タイトル自動生成
        /// </summary>
        public void OnClick_TitleGen()
        {
            // The CSV is parsed again on each click; each row has a `Type` that says where its
            // word may appear in a title.
            CSVTable<AutoNameTable> table = new CSVTable<AutoNameTable>();
            table.ParseCSVFromResource("CSV/AutoNameList");

            // The Range call below excludes its upper bound, so a title has 2 to 5 words; each of
            // the three filtered lists must have at least one row, or indexing it fails.
            string finalName = string.Empty;
            // 2～6単語を結合
            int randomStringCount = UnityEngine.Random.Range(2, 6);
            // The last-word branch is tested before the first-word branch, but because there are
            // at least 2 words the first word is never the last one; for 3 words the types drawn
            // are {1,2,3}, then {0,1,2}, then {0,2}.
            for (int i = 0; i < randomStringCount; i++)
            {
                int type = 0;
                if (i + 1 >= randomStringCount)
                {
                    // 最後は後ろで終わる言葉か、中途半端
                    var list = table.list.Where(name => name.Type == 0 || name.Type == 2);
                    type = UnityEngine.Random.Range(0, list.Count());

                    finalName += list.ToList()[type].Name;
                }
                else if (i == 0)
                {
                    // 先頭は前にくるか、中途半端
                    var list = table.list.Where(name => name.Type == 1 || name.Type == 2 || name.Type == 3);
                    type = UnityEngine.Random.Range(0, list.Count());

                    finalName += list.ToList()[type].Name;
                }
                else
                {
                    // 途中は中途半端
                    var list = table.list.Where(name => name.Type == 1 || name.Type == 0 || name.Type == 2);
                    type = UnityEngine.Random.Range(0, list.Count());

                    finalName += list.ToList()[type].Name;
                }
            }
            m_levelTitle.text = finalName;
        }

        /// <summary>
        /// Press and drag both move the cursor to the snapped point under the pointer; releasing it
        /// does nothing.
        /// </summary>
        public void OnPointerDown(BaseEventData e)
        {
            var pointerData = e as PointerEventData;
            RectTransform trans = editCursor.transform as RectTransform;
            trans.anchoredPosition = SnapPosition(pointerData.position);
        }
        public void OnPointerUp(BaseEventData e)
        {

        }
        public void OnDrag(BaseEventData e)
        {
            var pointerData = e as PointerEventData;
            RectTransform trans = editCursor.transform as RectTransform;
            trans.anchoredPosition = SnapPosition(pointerData.position);
        }

        /// <summary>
        /// Turns a screen pixel position into an offset from screen centre in a 720 by 1280
        /// reference space, then snaps it down to a whole number of grid cells when `gridSnap` is
        /// on.
        /// </summary>
        public Vector2 SnapPosition(Vector2 position)
        {
            if (gridSnap)
            {
                float gs = gridSize;
                float ws = Screen.width / 2f;
                float h_s = Screen.height / 2f;
                float sw = 720f / Screen.width;
                float sh = 1280f / Screen.height;

                Vector2 p = position;
                // Example: on a 1440x2560 screen with gridSize 64, x = 1000 gives (280 / 64 * 0.5)
                // = 2.1875, truncated to 2, so 128; the int cast truncates toward zero, so
                // negative offsets snap toward the centre too.
                p.x = (int)((p.x - ws) / gs * sw) * gs;
                p.y = (int)((p.y - h_s) / gs * sh) * gs;
                return p;
            }
            else
            {
                float ws = Screen.width / 2f;
                float h_s = Screen.height / 2f;
                float sw = 720f / Screen.width;
                float sh = 1280f / Screen.height;

                Vector2 p = position;
                // Without snapping the offset is only scaled and truncated to whole units; the
                // same x = 1000 gives 280 * 0.5 = 140.
                p.x = (int)((p.x - ws) * sw);
                p.y = (int)((p.y - h_s) * sh);
                return p;
            }
        }

        /// <summary>
        /// Grows or shrinks the tool box height at 5000 units per second, clamped to the limit,
        /// until it reaches `m_dropdownMax` or `m_dropdownMin`.
        /// </summary>
        IEnumerator _FoldoutAnimation()
        {
            var trans = m_toolBoxTrans;
            if (m_foldout)
            {
                // The height is read once into a local copy, so the loop tracks its own value and
                // ignores other changes to `sizeDelta` while it runs.
                var size = trans.sizeDelta;
                while (size.y < m_dropdownMax)
                {
                    size.y = Mathf.Min(size.y + 5000 * Time.deltaTime, m_dropdownMax);
                    trans.sizeDelta = size;
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                var size = trans.sizeDelta;
                while (size.y > m_dropdownMin)
                {
                    size.y = Mathf.Max(size.y - 5000 * Time.deltaTime, m_dropdownMin);
                    trans.sizeDelta = size;
                    yield return new WaitForEndOfFrame();
                }
            }
            yield break;
        }

        /// <summary>
        /// Clears every child of the background parent and spawns the prefab for `id`; for example,
        /// id 3 loads "Prefab/Stage/Image/3_0" from Resources.
        /// </summary>
        public void ChangeBackgroundImage(int id)
        {
            foreach (Transform trans in m_backgroundParent)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old images stay for
                // the rest of this frame next to the new one.
                Destroy(trans.gameObject);
            }
            var prefab = Resources.Load<GameObject>("Prefab/Stage/Image/" + id + "_0");
            var image = Instantiate(prefab, m_backgroundParent, false);
            var image_sr = image.GetComponent<SpriteRenderer>();
            image_sr.sortingLayerID = 0;
            // Sorting order -1 draws the background behind sprites left at the default order 0 on
            // the same layer.
            image_sr.sortingOrder = -1;
        }
        /// <summary>
        /// Each call spawns a new dialog from the prefab; callers set its text, buttons and
        /// callback on the returned component.
        /// </summary>
        public DialogBox CreateDialog()
        {
            var obj = Instantiate(m_dialogPrefab);
            return obj.GetComponent<DialogBox>();
        }
        public void CountOutOfRangeMessage()
        {
            var dlg = CreateDialog();
            dlg.message = "これ以上増やせません";
            dlg.rightButtonEnable = false;
            dlg.leftButtonText = "OK";
        }

        /// <summary>
        /// The reset runs only when the left button is pressed in the confirmation.
        /// </summary>
        public void OnNewLevel()
        {
            var dlg = CreateDialog();
            dlg.message = "編集中のデータを破棄して新規作成します。よろしいですか？";
            dlg.onButtonClickCallback = () =>
            {
                if (dlg.isLeftButton)
                {
                    NewLevel();
                }
            };
        }
        /// <summary>
        /// Resets everything to an empty level with no confirmation: new data, cleared stage and
        /// enemy editors, the edit panel with the stage tab, and the UI fields filled from the
        /// fresh data's defaults.
        /// </summary>
        void NewLevel()
        {
            levelData = new LevelFileData();

            // ステージエディタを初期化する
            if (StageEditor.Instance)
            {
                StageEditor.Instance.editStage = null;
                // `editStage` is cleared before `Reload` so the stage editor rebuilds with no
                // stage selected.
                StageEditor.Instance.Reload();
            }

            // 編集メニュー表示
            m_editPanel.SetActive(true);
            m_savePanel.SetActive(false);
            m_openPanel.SetActive(false);

            m_editEnemyPanel.SetActive(false);
            m_settingPanel.SetActive(false);
            m_editItemPanel.SetActive(false);
            m_editStagePanel.SetActive(true);

            // Only the file name box gets a fixed default; the other boxes take their values from
            // the new `levelData`.
            m_fileName.text = "Untitled";

            // レベルデータでＵＩを更新
            m_userName.text = levelData.userName;
            m_levelTitle.text = levelData.title;
            m_comment.text = levelData.comment;
            m_areaName.text = levelData.areaTag;

            // 背景読み込み
            ChangeBackgroundImage(levelData.stageID);

            // Enemyエディタを初期化する
            if (EnemyEditor.Instance)
            {
                EnemyEditor.Instance.editTarget = null;
                EnemyEditor.Instance.UpdateEnemyParameter();
                EnemyEditor.Instance.Reload(EnemyEditor.EnemyFilter.All);
            }
        }

        /// <summary>
        /// An empty name stops the save with a message; other names are not checked and are used as
        /// typed in the path.
        /// </summary>
        public void OnSave()
        {
            // ファイル名チェック
            string fileName = m_fileName.text;
            if (fileName.Length == 0)
            {
                var dlg = CreateDialog();
                dlg.rightButtonEnable = false;
                dlg.leftButtonText = "OK";
                dlg.message = "ファイル名が短すぎます";
                return;
            }

            // テキスト
            string path = string.Empty;
            string filePath = string.Empty;
            path = Application.persistentDataPath + "/";

            // The UI values are written into `levelData` before the file check, so they stay in
            // the data even if the user then declines the overwrite.
            levelData.userName = m_userName.text;
            levelData.title = m_levelTitle.text;
            levelData.comment = m_comment.text;
            levelData.areaTag = m_areaName.text;
            // The user ID is stored encrypted with a fixed salt; `OnLoad` decrypts it to test the
            // edit lock.
            levelData.userID = StringEncrypt(MasterDB.Instance.GetUserID());

            if (!Directory.Exists(path + SAVE_DIRECTORY_NAME))
            {
                Directory.CreateDirectory(path + SAVE_DIRECTORY_NAME);
            }
            // Example: file name "Untitled" becomes persistentDataPath/LevelData/Untitled.level.
            filePath = path + SAVE_DIRECTORY_NAME + "/" + fileName + EXT;

            if (File.Exists(filePath))
            {
                var dialog = CreateDialog();
                dialog.leftButtonText = "Yes";
                dialog.rightButtonText = "No";
                dialog.message = "同じ名前のファイルが存在します。上書きしますか？";
                // Any answer other than the right button overwrites the file; only the new-file
                // branch shows the saved message.
                dialog.onButtonClickCallback = () =>
                {
                    if (dialog.isRightButton)
                    {
                        return;
                    }
                    Save(levelData, filePath);
                };
            }
            else
            {
                Save(levelData, filePath);

                var dialog = CreateDialog();
                dialog.leftButtonText = "OK";
                dialog.rightButtonEnable = false;
                dialog.message = "保存しました";
            }
        }

        /// <summary>
        /// Encrypts with AES-128 in CBC mode with PKCS7 padding; the key and IV are both derived
        /// from `KEY` and a fixed salt, so the same input always gives the same Base64 text, and
        /// `StringDecrypt` can undo it without storing an IV.
        /// </summary>
        string StringEncrypt(string input)
        {
            byte[] encrypted;
            // Create a new RijndaelManaged.
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                byte[] key, iv;
                // The key and IV must come from the same password and salt as in `StringDecrypt`,
                // or decryption fails or gives garbage.
                GenerateKeyFromPassword(KEY, aes.KeySize, out key, aes.BlockSize, out iv);
                aes.IV = iv;
                aes.Key = key;

                // Create encrytor
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                // Encrypt string
                byte[] data = System.Text.Encoding.UTF8.GetBytes(input);
                // Padding makes the output a whole number of 16-byte blocks; a 5-byte input
                // becomes 16 bytes, or 24 Base64 characters.
                encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
            }
            // Return encrypted string.
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Reverses `StringEncrypt`; input that is not valid Base64, or has bad padding after
        /// decryption, throws, and `OnLoad` catches this.
        /// </summary>
        string StringDecrypt(string input)
        {
            byte[] decrypted;
            // Create a new RijndaelManaged.
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                byte[] key, iv;
                GenerateKeyFromPassword(KEY, aes.KeySize, out key, aes.BlockSize, out iv);
                aes.IV = iv;
                aes.Key = key;

                // Create decrytor
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                // Decript string
                byte[] data = Convert.FromBase64String(input);
                decrypted = decryptor.TransformFinalBlock(data, 0, data.Length);
            }
            // Return decrypted string.
            return System.Text.Encoding.UTF8.GetString(decrypted);
        }

        /// <summary>
        /// Runs PBKDF2 with a fixed salt; the key is taken first and the IV from the next bytes of
        /// the same stream, so the call order of the two GetBytes calls decides which bytes go
        /// where.
        /// </summary>
        void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            // Generate salt
            byte[] salt = System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

            // Generate key and iv
            Rfc2898DeriveBytes rDeriveBytes = new Rfc2898DeriveBytes(password, salt);
            key = rDeriveBytes.GetBytes(keySize / 8);
            iv = rDeriveBytes.GetBytes(blockSize / 8);
        }

        /// <summary>
        /// File layout: 16-byte random IV, then 16-byte random salt, then the JSON text encrypted
        /// with AES-128-CBC using a key derived from `KEY` and that salt.
        /// </summary>
        public static void Save(LevelFileData data, string path)
        {
            string txt = JsonUtility.ToJson(data);

            // ファイルプロパティの生成
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                // 暗号プロパティの生成
                int keylen = KEY_LENGTH / 8;
                using (RijndaelManaged rm = new RijndaelManaged())
                {
                    // Passing a size instead of a salt makes this derive object create a random
                    // 16-byte salt, which is written to the file below so `Load` can derive the
                    // same key.
                    Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(KEY, keylen);
                    rm.KeySize = 128;
                    rm.BlockSize = 128;
                    rm.Mode = CipherMode.CBC;
                    rm.Padding = PaddingMode.PKCS7;

                    rm.Key = deriveBytes.GetBytes(keylen);
                    // A new random IV is made for each save, so saving the same level twice gives
                    // different bytes.
                    rm.GenerateIV();
                    fs.Write(rm.IV, 0, keylen);

                    fs.Write(deriveBytes.Salt, 0, keylen);

                    ICryptoTransform encryptor = rm.CreateEncryptor(rm.Key, rm.IV);
                    {
                        // The writer must be disposed before the crypto stream and the file
                        // stream, so the text is flushed and the final padded block is written
                        // before the file closes.
                        using (CryptoStream cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(cs))
                            {
                                sw.Write(txt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the file does not exist; otherwise picks a plain-text or encrypted
        /// read by scanning the bytes, then parses the text with JsonUtility.
        /// </summary>
        public static LevelFileData Load(string path)
        {
            string txt = string.Empty;
            if (File.Exists(path) == false)
            {
                return null;
            }

            // A file with no byte below 0x09 is read as plain JSON; any other file is read as the
            // IV, salt and ciphertext layout that `Save` writes.
            if (IsTextFile(path))
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        txt = sr.ReadToEnd();
                    }
                }
            }
            else
            {
                // ファイルプロパティの生成
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // 暗号プロパティの生成
                    int keylen = KEY_LENGTH / 8;
                    using (RijndaelManaged rm = new RijndaelManaged())
                    {
                        rm.KeySize = 128;
                        rm.BlockSize = 128;
                        rm.Mode = CipherMode.CBC;
                        rm.Padding = PaddingMode.PKCS7;

                        // The IV and salt are read in the same order `Save` wrote them; the stream
                        // then sits at the start of the ciphertext for the crypto stream.
                        byte[] IV = new byte[keylen];
                        fs.Read(IV, 0, keylen);

                        byte[] salt = new byte[keylen];
                        fs.Read(salt, 0, keylen);

                        // This uses the same password and the same default iteration count as
                        // `Save`, so with the stored salt it gives the same 16-byte key.
                        Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(KEY, salt);
                        rm.Key = deriveBytes.GetBytes(keylen);
                        rm.IV = IV;

                        ICryptoTransform decryptor = rm.CreateDecryptor(rm.Key, rm.IV);
                        {
                            using (CryptoStream cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read))
                            {
                                using (StreamReader sr = new StreamReader(cs))
                                {
                                    txt = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            return JsonUtility.FromJson<LevelFileData>(txt);
        }

        /// <summary>
        /// After the user confirms, loads the file selected in the file view, applies the edit
        /// lock, then pushes the data into the UI and the sub-editors; a failed load or a lock
        /// refusal resets to a new level.
        /// </summary>
        public void OnLoad()
        {
            string errorMsg = "ファイルが開けませんでした";
            var dialog = CreateDialog();
            dialog.leftButtonText = "Yes";
            dialog.rightButtonText = "No";
            dialog.message = "編集中のデータを破棄してファイルを開きます。よろしいですか？";
            dialog.onButtonClickCallback = () =>
            {
                if (dialog.isRightButton)
                {
                    return;
                }

                string path = m_fileView.selectItem.pathName;
                levelData = LevelEditor.Load(path);
                // `levelData` is already replaced here; on refusal it is set to null and then
                // rebuilt by `NewLevel` below.
                if (levelData != null && levelData.editLock)
                {
                    string userID = string.Empty;
                    try
                    {
                        // If decryption throws, the stored ID is compared as it is, so a level
                        // that stores a plain ID can still be checked.
                        userID = StringDecrypt(levelData.userID);
                    }
                    catch (Exception)
                    {
                        userID = levelData.userID;
                    }

                    // A locked level opens only when its owner matches the current user ID;
                    // otherwise the error text becomes "cannot edit".
                    if (userID != MasterDB.Instance.GetUserID())
                    {
                        levelData = null;
                        errorMsg = "編集できません";
                    }
                }
                if (levelData == null)
                {
                    var dialog2 = CreateDialog();
                    dialog2.message = errorMsg;
                    dialog2.rightButtonEnable = false;
                    dialog2.leftButtonText = "OK";
                    NewLevel();
                    return;
                }

                // レベルデータでＵＩを更新
                m_fileName.text = Path.GetFileNameWithoutExtension(path);
                m_userName.text = levelData.userName;
                m_levelTitle.text = levelData.title;
                m_comment.text = levelData.comment;
                m_areaName.text = levelData.areaTag;

                // ステージエディタを初期化する
                if (StageEditor.Instance)
                {
                    // The stage editor starts on the first stage, or on none when the level has no
                    // stages.
                    if (levelData.stages.Count > 0)
                    {
                        StageEditor.Instance.editStage = levelData.stages[0];
                    }
                    else
                    {
                        StageEditor.Instance.editStage = null;
                    }
                    StageEditor.Instance.Reload();
                }
                // The enemy editor is reloaded here but its parameters are refreshed only at the
                // end, after the background has been loaded.
                if (EnemyEditor.Instance)
                {
                    EnemyEditor.Instance.editTarget = null;
                    EnemyEditor.Instance.Reload(EnemyEditor.EnemyFilter.All);
                }

                m_editEnemyPanel.SetActive(false);
                m_settingPanel.SetActive(false);
                m_editItemPanel.SetActive(false);
                m_editStagePanel.SetActive(true);

                // 編集メニュー表示
                m_editPanel.SetActive(true);
                m_savePanel.SetActive(false);
                m_openPanel.SetActive(false);

                // 背景読み込み
                ChangeBackgroundImage(levelData.stageID);

                // エディタ更新
                if (EnemyEditor.Instance)
                {
                    EnemyEditor.Instance.editTarget = null;
                    EnemyEditor.Instance.UpdateEnemyParameter();
                }
            };
        }

        /// <summary>
        /// Nothing happens when the selected path no longer exists; after a confirmed delete the
        /// file list is rescanned.
        /// </summary>
        public void OnDelete()
        {
            if (File.Exists(m_fileView.selectItem.pathName))
            {
                var dlg = CreateDialog();
                dlg.message = "本当に削除しますか？";
                dlg.onButtonClickCallback = () =>
                {
                    if (dlg.isLeftButton)
                    {
                        File.Delete(m_fileView.selectItem.pathName);
                        Reload();
                    }
                };
            }
        }

        /// <summary>
        /// Rescans the save directory, listing only files that match "*.level".
        /// </summary>
        void Reload()
        {
            string path = string.Empty;
            path = Application.persistentDataPath + "/" + SAVE_DIRECTORY_NAME;

            m_fileView.filter = "*" + EXT;
            m_fileView.Reload(path, FileView.ScaneOptions.FileOnly);
        }

        /// <summary>
        /// The list is rescanned each time the open panel is shown, so files saved since the last
        /// visit appear.
        /// </summary>
        public void Menu_Open()
        {
            Reload();
            m_editPanel.SetActive(false);
            m_savePanel.SetActive(false);
            m_openPanel.SetActive(true);
        }
        public void Menu_Save()
        {
            m_editPanel.SetActive(false);
            m_savePanel.SetActive(true);
            m_openPanel.SetActive(false);
        }
        public void Menu_Edit()
        {
            m_editPanel.SetActive(true);
            m_savePanel.SetActive(false);
            m_openPanel.SetActive(false);
        }
        /// <summary>
        /// On confirmation it loads the Main scene; once the scene is loaded the callback reloads
        /// the user levels and shows the lobby again.
        /// </summary>
        public void Menu_Return()
        {
            var dlg = CreateDialog();
            dlg.message = "保存していない内容は破棄されます。作るのを止めますか？";
            dlg.leftButtonText = "Yes";
            dlg.rightButtonText = "No";
            dlg.onButtonClickCallback = () =>
            {
                if (dlg.isLeftButton)
                {
                    BridavoSceneManager.Instance.LoadScene("Main", () =>
                    {
                        LevelManager.Instance.ReloadUserLevels();
                        LobbyManager.Instance.gameObject.SetActive(true);
                    });
                }
            };
        }
        /// <summary>
        /// Each tab handler turns on one of the four tab panels and hides the rest.
        /// </summary>
        public void OnEditEnemy()
        {
            m_editEnemyPanel.SetActive(true);
            m_editItemPanel.SetActive(false);
            m_editStagePanel.SetActive(false);
            m_settingPanel.SetActive(false);
        }
        public void OnEditStage()
        {
            m_editEnemyPanel.SetActive(false);
            m_editItemPanel.SetActive(false);
            m_editStagePanel.SetActive(true);
            m_settingPanel.SetActive(false);
        }
        public void OnEditItem()
        {
            m_editEnemyPanel.SetActive(false);
            m_editItemPanel.SetActive(true);
            m_editStagePanel.SetActive(false);
            m_settingPanel.SetActive(false);
        }
        /// <summary>
        /// This handler hides all four tab panels and shows none.
        /// </summary>
        public void OnEditGimmick()
        {
            m_editEnemyPanel.SetActive(false);
            m_editItemPanel.SetActive(false);
            m_editStagePanel.SetActive(false);
            m_settingPanel.SetActive(false);
        }
        public void OnEditSetting()
        {
            m_editEnemyPanel.SetActive(false);
            m_editItemPanel.SetActive(false);
            m_editStagePanel.SetActive(false);
            m_settingPanel.SetActive(true);
        }

        /// <summary>
        /// Builds a Lines mesh for the grid: `yCount` horizontal lines, then `xCount` vertical
        /// ones, each as a pair of vertices, with spacing `gridSize / 100` world units.
        /// </summary>
        public void CreateGrid(int xCount, int yCount, int gridSize, float length, float posOffset)
        {
            float gs = gridSize / 100f;

            // The array holds `xCount * 2 * yCount * 2` vertices; the two loops fill the first
            // `(xCount + yCount) * 2` of them, 140 for a 35 by 35 grid.
            Vector3[] verteces = new Vector3[(xCount) * 2 * ((yCount) * 2)];
            int c = yCount;
            int e = 0;
            // Each horizontal line runs from x = 0 to `length` at height i * gs; with gridSize 64
            // the lines are 0.64 units apart.
            for (int i = 0; i < c; i++)
            {
                verteces[e].x = 0;
                verteces[e].y = i * gs;
                verteces[e + 1].x = length;
                verteces[e + 1].y = i * gs;
                e += 2;
            }
            c = xCount;
            for (int i = 0; i < c; i++)
            {
                verteces[e].x = i * gs;
                verteces[e].y = 0;
                verteces[e + 1].x = i * gs;
                verteces[e + 1].y = length;
                e += 2;
            }
            int[] indices = new int[(xCount) * 2 * ((yCount) * 2)];
            // The index list is each vertex in order, so Lines topology joins vertices 0-1, 2-3
            // and so on.
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = i;
            }
            var sampleMesh = m_gridBaseObj.GetComponent<MeshFilter>();
            var mesh = new Mesh();
            mesh.vertices = verteces;
            mesh.SetIndices(indices, MeshTopology.Lines, 0);
            sampleMesh.sharedMesh = mesh;
            // Moves the grid back by half its count of cells so it is centred; with 35 cells and
            // gs 0.64 the integer 35 / 2 = 17 gives -10.88, and z = -1 places it in front of z =
            // 0.
            m_gridBaseObj.transform.position = new Vector3(-(xCount / 2) * gs + posOffset, -(yCount / 2) * gs + posOffset, -1);
        }

        /// <summary>
        /// Places `vCount` points evenly on a circle of radius `size` and draws them as a closed
        /// line strip.
        /// </summary>
        private void CreateCircle(float size, int vCount)
        {
            // The step angle in radians is 2π / vCount; for 32 vertices it is 11.25 degrees.
            float angle = 360.0f / vCount * (float)Math.PI / 180f;

            circleMesh = new Mesh();
            Vector3[] v = new Vector3[vCount];
            int[] i = new int[vCount + 1];
            for (int cnt = 0; cnt < vCount; ++cnt)
            {
                v[cnt].x = Mathf.Cos(angle * cnt) * size;
                v[cnt].y = Mathf.Sin(angle * cnt) * size;
                v[cnt].z = 0;
                i[cnt] = cnt;
            }
            // The extra final index repeats vertex 0, closing the strip back to its start.
            i[vCount] = 0;
            circleMesh.vertices = v;
            circleMesh.SetIndices(i, MeshTopology.LineStrip, 0);
        }

        private void CreateRect(float size)
        {
            rectMesh = new Mesh();
            Vector3[] v = new Vector3[4]
            {
                new Vector3(-size, +size),
                new Vector3(+size, +size),
                new Vector3(+size, -size),
                new Vector3(-size, -size)
            };
            // Index 0 comes again at the end, so the strip closes from the last corner back to the
            // first.
            int[] i = new int[5] { 0, 1, 2, 3, 0 };
            rectMesh.vertices = v;
            rectMesh.SetIndices(i, MeshTopology.LineStrip, 0);
        }

        /// <summary>
        /// 引数に指定したファイルがテキストファイルかどうか調べる
        /// </summary>
        /// <param name="filePath">調べるファイルへのパス</param>
        /// <returns>テキストファイルと判断した場合はtrue</returns>
        public static bool IsTextFile(string filePath)
        {
            //ファイルを開く
            using (System.IO.FileStream fs = new System.IO.FileStream(
                filePath, System.IO.FileMode.Open,
                System.IO.FileAccess.Read))
            {
                byte[] buf = new byte[1];
                //ファイルを1バイトずつ読み込む
                while (fs.Read(buf, 0, buf.Length) > 0)
                {
                    //読み込んだ値が制御文字(0x00～0x08)であればバイナリファイルと判断する
                    if (buf[0] < 0x09)
                    {
                        // One byte below 0x09 is enough to stop the scan; a file with no such
                        // byte, including an empty one, counts as text.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Plays the boss BGM from the boss stage index onward and the stage BGM before it;
        /// `m_playBGM_ID` remembers the current track, so `PlayBGM` runs only when the wanted track
        /// changes.
        /// </summary>
        private void Update()
        {
            if (StageEditor.Instance != null && 
                StageEditor.Instance.stageIndex >= levelData.bossStageIdx)
            {
                // `Start` already played track 0 and the cached id starts at 0, so a level whose
                // BGM id is 0 does not restart it.
                if (m_playBGM_ID != levelData.bossBGM)
                {
                    m_playBGM_ID = levelData.bossBGM;
                    PlayBGM(m_playBGM_ID);
                }
                // 上記以外なら
            }
            else if (m_playBGM_ID != levelData.stageBGM)
            {
                m_playBGM_ID = levelData.stageBGM;
                PlayBGM(m_playBGM_ID);
            }
        }
    }
}
