// ★Unity用★ファイル操作の便利プログラム(Version: 16/2/4)
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;


/// <summary>
/// Static helpers for reading comma-separated lines, for binary and XML serialization to files, and
/// for AES encryption. The AES overloads that take a path open the file and pass it to the Stream
/// overloads.
/// </summary>
public static class BridavoFileUtil {
    #region CSV
    /// <summary>
    /// 文字列を直接カンマで区切って取り出す
    /// </summary>
    /// <returns>The simple CS.</returns>
    /// <param name="pathName">Path name.</param>
    public static List<string> LoadSimpleCSV(string pathName) {
        List<string> list = new List<string>();

        using (var fs = new FileStream(pathName, FileMode.Open, FileAccess.Read)) {
            using (var sr = new StreamReader(fs)) {
                // Only the first line of the file is read, and it is split on plain commas with no
                // quote handling. An empty file makes ReadLine return null, so Split throws
                // NullReferenceException.
                string buffer = sr.ReadLine();
                // Empty fields are kept: the line a,,b gives three entries, "a", "" and "b".
                var values = buffer.Split(',');
                foreach (var i in values) {
                    list.Add(i);
                }
            }
        }
        return list;
    }
    /// <summary>
    /// 文字列を直接カンマで区切って取り出す ファイル名はResources内
    /// </summary>
    /// <returns>The simple CS.</returns>
    /// <param name="pathName">Path name.</param>
    public static List<string> LoadSimpleCSVFromTextAssets(string pathName) {
        List<string> list = new List<string>();

        // Resources.Load takes a path relative to a Resources folder, without the file extension.
        // When nothing is found, or the asset is not a TextAsset, the method returns null instead
        // of an empty list.
        var textAsset = Resources.Load(pathName) as TextAsset;
        if (textAsset == null) {
            return null;
        }

        using (var sr = new StringReader(textAsset.text)) {
            // The first line is discarded as a header. Every later line is split, and all of its
            // fields go into one flat list, so row boundaries are lost: rows a,b and c,d give a,
            // b, c, d.
            sr.ReadLine();
            while (sr.Peek() > -1) {
                string buffer = sr.ReadLine();
                var values = buffer.Split(',');
                foreach (var i in values) {
                    list.Add(i);
                }
            }
        }
        // The asset is unloaded only after its text has been fully copied into list.
        Resources.UnloadAsset(textAsset);
        return list;
    }
    #endregion

    #region Common
    public static void Serialize(string pathName, object obj) {
        // FileMode.Create replaces any existing file. Every object in the graph must be marked
        // Serializable, or BinaryFormatter throws partway through and leaves a partial file.
        using (var fs = new FileStream(pathName, FileMode.Create, FileAccess.Write)) {
            var formatter = new BinaryFormatter();
            formatter.Serialize(fs, obj);
        }
    }
    /// <summary>
    /// XmlSerializer writes the public fields and properties of T, so DeserializeXML must be called
    /// with the same T to read the file back.
    /// </summary>
    public static void SerializeXML<T>(string pathName, T obj) {
        using (var fs = new FileStream(pathName, FileMode.Create, FileAccess.Write)) {
            var formatter = new XmlSerializer(typeof(T));
            formatter.Serialize(fs, obj);
        }
    }
    /// <summary>
    /// The file receives the 16-byte IV followed by the ciphertext, which is the layout
    /// DeserializeAES(string, string) expects.
    /// </summary>
    public static void SerializeAES(string pathName, string key, object obj) {
        using (var fs = new FileStream(pathName, FileMode.Create, FileAccess.Write)) {
            SerializeAES(fs, key, obj);
        }
    }
    /// <summary>
    /// Returns the graph typed as object; the caller casts it to the type that Serialize wrote.
    /// </summary>
    public static object Deserialize(string pathName) {
        using (var fs = new FileStream(pathName, FileMode.Open, FileAccess.Read)) {
            var formatter = new BinaryFormatter();
            return formatter.Deserialize(fs);
        }
    }
    public static T DeserializeXML<T>(string pathName) {
        using (var fs = new FileStream(pathName, FileMode.Open, FileAccess.Read)) {
            var formatter = new XmlSerializer(typeof(T));
            return (T)formatter.Deserialize(fs);
        }
    }
    public static object DeserializeAES(string pathName, string key) {
        using (var fs = new FileStream(pathName, FileMode.Open, FileAccess.Read)) {
            return DeserializeAES(fs, key);
        }
    }

    /// <summary>
    /// The key string must encode to 16, 24 or 32 UTF-8 bytes; any other length makes the Key
    /// assignment throw. The Key setter, not the earlier KeySize line, decides the AES key size.
    /// Each call makes a new IV of 16 nonzero random bytes.
    /// </summary>
    public static void SerializeAES(Stream stream, string key, object obj) {
        using (var aes = new AesManaged()) {
            byte[] iv = new byte[16];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetNonZeroBytes(iv);
            aes.KeySize = 128;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = iv;

            // The IV is written before the CryptoStream wraps the stream, so it stays unencrypted
            // at the front, where DeserializeAES(Stream, string) reads it back.
            stream.Write(aes.IV, 0, 16);
            var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            // Disposing the CryptoStream at the end of this block writes the final PKCS7-padded
            // block; without that disposal the ciphertext would end early.
            using (var cs = new CryptoStream(stream, encryptor, CryptoStreamMode.Write)) {
                var formatter = new BinaryFormatter();
                formatter.Serialize(cs, obj);
            }
        }
    }
    /// <summary>
    /// Uses the AesManaged defaults, CBC with PKCS7 padding. The length of Key selects the AES key
    /// size, and IV must be 16 bytes. Empty strings and empty arrays also throw
    /// ArgumentNullException, not only null.
    /// </summary>
    public static byte[] EncryptAES_StringToBytes(string plainText, byte[] Key, byte[] IV) {
        if (plainText == null || plainText.Length <= 0)
            throw new System.ArgumentNullException("plainText");
        if (Key == null || Key.Length <= 0)
            throw new System.ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new System.ArgumentNullException("IV");

        byte[] encrypted;
        using (AesManaged aes = new AesManaged()) {
            aes.Key = Key;
            aes.IV = IV;

            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            using (MemoryStream ms = new MemoryStream()) {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)) {
                    using (StreamWriter sw = new StreamWriter(cs)) {
                        sw.Write(plainText);
                    }
                    // ms is read only after the StreamWriter is disposed, because that disposal
                    // flushes the CryptoStream's final block into ms. MemoryStream.ToArray still
                    // works on a closed stream.
                    encrypted = ms.ToArray();
                }
            }
        }
        return encrypted;
    }
    /// <summary>
    /// Reads the first 16 bytes as the IV and decrypts the rest, mirroring SerializeAES(Stream,
    /// string, object). The same key string used for writing must be passed.
    /// </summary>
    public static object DeserializeAES(Stream stream, string key) {
        using (var aes = new AesManaged()) {
            aes.KeySize = 128;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(key);

            byte[] iv = new byte[16];
            stream.Read(iv, 0, 16);
            aes.IV = iv;

            var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using (var cs = new CryptoStream(stream, decryptor, CryptoStreamMode.Read)) {
                var formatter = new BinaryFormatter();
                return formatter.Deserialize(cs);
            }
        }
    }

    /// <summary>
    /// Counterpart of EncryptAES_StringToBytes. The same Key and IV must be supplied, since neither
    /// is stored in cipherText. StreamReader decodes UTF-8, matching the StreamWriter default used
    /// when encrypting.
    /// </summary>
    public static string DecryptAES_StringFromBytes(byte[] cipherText, byte[] Key, byte[] IV) {
        if (cipherText == null || cipherText.Length <= 0)
            throw new System.ArgumentNullException("cipherText");
        if (Key == null || Key.Length <= 0)
            throw new System.ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new System.ArgumentNullException("IV");

        string plaintext = null;
        using (AesManaged aes = new AesManaged()) {
            aes.Key = Key;
            aes.IV = IV;

            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using (MemoryStream ms = new MemoryStream(cipherText)) {
                using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read)) {
                    using (StreamReader sr = new StreamReader(cs)) {
                        plaintext = sr.ReadToEnd();
                    }
                }
            }
        }

        return plaintext;
    }

    /// <summary>
    /// Returns 16 random nonzero bytes, the AES block size, for use as the IV in the byte-array
    /// methods. The caller must keep this IV in order to decrypt later.
    /// </summary>
    public static byte[] GenerateIV() {
        byte[] iv = new byte[16];
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        rng.GetNonZeroBytes(iv);
        return iv;
    }
    #endregion
}
