/*
 * Holds one object of type T and saves it to, or loads it from, a file under the persistent data
 * path as JSON, either plain or encrypted with Rijndael. The encrypted layout is the IV, then the
 * key-derivation salt, then the ciphertext; key size and block size must match between save and
 * load, as they set how many bytes are read back as IV and salt. Save raises onNewSaveData when it
 * creates a file that did not exist before. Load leaves Data unchanged when the file is missing or
 * reading fails.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace MelmeRa
{
    public class MySave<T> where T : new()
    {
        private string m_key;
        /// <summary>
        /// Starts as a new T, so Data is usable before any Load.
        /// </summary>
        private T m_object = new T();
        /// <summary>
        /// Sizes are in bits and are divided by 8 wherever a byte count is needed.
        /// </summary>
        private int m_keySize = 128;
        private int m_blockSize = 128;
        private CipherMode m_mode = CipherMode.CBC;
        private PaddingMode m_padding = PaddingMode.PKCS7;
        public OnNewSaveData m_onNewSaveData = new OnNewSaveData();

        /// <summary>
        /// A parameterless UnityEvent subclass so listeners can subscribe to new-file creation.
        /// </summary>
        public class OnNewSaveData : UnityEvent { }

        public MySave(string key)
        {
            m_key = key;
        }

        public MySave(string key,int keySize,int blockSize)
        {
            m_key = key;
            m_keySize = keySize;
            m_blockSize = blockSize;
        }

        public MySave(string key,CipherMode mode,PaddingMode padding)
        {
            m_key = key;
            m_mode = mode;
            m_padding = padding;
        }

        public MySave(string key,int keySize, int blockSize,CipherMode mode, PaddingMode padding)
        {
            m_key = key;
            m_keySize = keySize;
            m_blockSize = blockSize;
            m_mode = mode;
            m_padding = padding;
        }

        public T Data
        {
            get { return m_object; }
        }

        public OnNewSaveData onNewSaveData
        {
            get { return m_onNewSaveData; }
        }

        public void Save(string fileName,bool encrypt = true)
        {
            string filePath = Application.persistentDataPath + "/" + fileName;
            // Checked before the stream opens, because FileMode.Create makes the file and would
            // hide that it was new.
            bool isNewFile = !File.Exists(filePath);

            // FileStreamを使用して直接ファイルに書き込む（存在しないなら新規作成）
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                if(encrypt)
                {
                    // RijndaelMangedを使ってstreamへ書き込み
                    EncryptAES_Serialize(fs, m_key, m_object);
                }
                else
                {
                    // Plain mode writes only the JSON text, with no IV or salt header.
                    string saveJson = JsonUtility.ToJson(m_object);
                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        writer.Write(saveJson);
                    }
                }

                if(isNewFile)
                {
                    onNewSaveData.Invoke();
                }
            }
        }

        public void Load(string fileName,bool decrypt = true)
        {
            string filePath = Application.persistentDataPath + "/" + fileName;

            if (!File.Exists(filePath))
            {
                Debug.LogWarning("File Not Found. FileName->" + fileName);
                return;
            }

            try
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    if(decrypt)
                    {
                        // m_object is assigned only after a full read succeeds, so an exception
                        // keeps the previous Data.
                        m_object = DecryptAES_Deserialize(fileStream, m_key);
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(fileStream))
                        {
                            string loadJson = reader.ReadToEnd();
                            m_object = JsonUtility.FromJson<T>(loadJson);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Failures are only logged, and the caller gets no signal.
                Debug.Log(e.ToString());
            }
        }

        private void EncryptAES_Serialize(FileStream stream, string key, T obj)
        {
            // Byte count used for both the salt length and the derived key length; 128 bits gives
            // 16.
            int keySize = m_keySize / 8;

            // RijndaelManaged暗号化
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                // パスワードから共有キーと初期化ベクターを作成　（暗号と復号に同じものを使う必要アリ）
                Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(key, keySize);
                rijndael.KeySize = m_keySize;
                rijndael.BlockSize = m_blockSize;
                rijndael.Mode = m_mode;
                rijndael.Padding = m_padding;
                // The salt is random for each save, so the same key string gives a different
                // encryption key each time; it is stored so Load can derive the same key again.
                rijndael.Key = deriveBytes.GetBytes(keySize);
                // A fresh IV for each save, written in clear ahead of the salt.
                rijndael.GenerateIV();

                // streamに初期化ベクターとソルトを書き込み
                stream.Write(rijndael.IV, 0, rijndael.IV.Length);
                // Writes keySize bytes of salt, the same count Load reads back.
                stream.Write(deriveBytes.Salt, 0, keySize);

                // 暗号化smからObjectをストリームへ書き込むストリームを作成
                using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
                using (CryptoStream cs2 = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                {
                    string saveJson = JsonUtility.ToJson(obj);
                    using (StreamWriter writer = new StreamWriter(cs2))
                    {
                        // Disposing the writer flushes it and closes the CryptoStream, which
                        // writes the final padded block.
                        writer.Write(saveJson);
                    }
                }
            }
        }

        private T DecryptAES_Deserialize(FileStream stream, string key)
        {
            int keySize = m_keySize / 8;

            // RijndaelManaged復号
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = m_keySize;
                rijndael.BlockSize = m_blockSize;
                rijndael.Mode = m_mode;
                rijndael.Padding = m_padding;

                // streamから初期化ベクターを抽出
                byte[] rijIV = new byte[m_blockSize / 8];
                // Reads blockSize/8 bytes, which matches the IV length Save wrote when the sizes
                // agree.
                stream.Read(rijIV, 0, rijIV.Length);

                // streamからソルトを抽出し共有キーを作成
                byte[] rijSalt = new byte[keySize];
                stream.Read(rijSalt, 0, keySize);
                // Derives the same key again from the stored salt and the key string.
                Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(m_key, rijSalt);

                rijndael.Key = deriveBytes.GetBytes(keySize);
                rijndael.IV = rijIV;

                using (ICryptoTransform descryptor = rijndael.CreateDecryptor())
                using (CryptoStream cs2 = new CryptoStream(stream, descryptor, CryptoStreamMode.Read))
                {
                    string loadJson = string.Empty;

                    using (StreamReader reader = new StreamReader(cs2))
                    {
                        loadJson = reader.ReadToEnd();
                    }

                    // A wrong key or damaged file usually throws while decrypting; Load catches
                    // and logs it.
                    return JsonUtility.FromJson<T>(loadJson);
                }
            }
        }

        // ファイルから整数を抽出
        public int ReadToInt(FileStream fs)
        {
            byte[] intByte = new byte[sizeof(int)];// int型は4バイト分の格納領域が必要
            fs.Read(intByte, 0, sizeof(int)); // intを4バイト分読み込み
            // Converts the four bytes in the machine's byte order.
            return BitConverter.ToInt32(intByte, 0); // 4バイトのデータを、int型に変換して返す
        }
    }
}
