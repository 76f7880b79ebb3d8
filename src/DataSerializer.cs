using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Saves serializable objects as JSON, one file per name under Application.persistentDataPath.
/// SetData only stages the bytes; Apply writes every staged file. With encryption enabled the
/// files are AES-encrypted through CryptoUtil, and a compressed entry is gzipped through GZipUtil
/// before that.
/// </summary>
public class DataSerializer
{
    static string encryptionKey;
    static string encryptionIv;
    static Dictionary<string, byte[]> staged = new Dictionary<string, byte[]>();

    public static void EnableEncryption(string key, string iv)
    {
        encryptionKey = key;
        encryptionIv = iv;
    }

    /// <summary>
    /// Returns null when nothing was saved under the name, or when the file can't be read back
    /// with the current key.
    /// </summary>
    public static T GetData<T>(string name) where T : class
    {
        string path = getPath(name);
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            byte[] data = File.ReadAllBytes(path);
            if (encryptionKey != null)
            {
                data = CryptoUtil.Decrypt(data, encryptionKey, encryptionIv);
            }
            // A gzip stream starts with 0x1f 0x8b, which JSON text never does.
            if (data.Length > 1 && data[0] == 0x1f && data[1] == 0x8b)
            {
                data = GZipUtil.Uncompress(data);
            }
            return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(data));
        }
        catch (System.Exception e) when (e is CryptographicException || e is System.ArgumentException)
        {
            Debug.LogWarning("DataSerializer: " + name + " could not be read: " + e.Message);
            return null;
        }
    }

    public static void SetData(string name, object data, bool compress)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
        if (compress)
        {
            bytes = GZipUtil.Compress(bytes);
        }
        if (encryptionKey != null)
        {
            bytes = CryptoUtil.Encrypt(bytes, encryptionKey, encryptionIv);
        }
        staged[name] = bytes;
    }

    public static void Apply()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        foreach (KeyValuePair<string, byte[]> entry in staged)
        {
            File.WriteAllBytes(getPath(entry.Key), entry.Value);
        }
        staged.Clear();
    }

    static string getPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".dat");
    }
}
