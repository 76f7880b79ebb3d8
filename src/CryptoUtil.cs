/*
 * Encrypts and decrypts byte arrays with AES in CBC mode with PKCS7 padding, and hashes strings to
 * lowercase hex. Encrypt and Decrypt each build a fresh cipher from the key and IV strings through
 * createAES, so a round trip needs the same key and IV strings on both sides.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class CryptoUtil
{
    public static byte[] Encrypt(byte[] data, string key, string iv = null)
    {
        using (RijndaelManaged aes = createAES(key, iv))
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            return encryptor.TransformFinalBlock(data, 0, data.Length);
        }
    }

    public static byte[] Decrypt(byte[] data, string key, string iv = null)
    {
        using (RijndaelManaged aes = createAES(key, iv))
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            return decryptor.TransformFinalBlock(data, 0, data.Length);
        }
    }

    private static RijndaelManaged createAES(string key, string iv)
    {
        // Forces the key to exactly 32 characters: "abc" becomes "abc" plus 29 spaces, and longer
        // keys are cut at 32.
        key = key.PadRight(32, ' ').Substring(0, 32);
        if (iv == null)
        {
            // Without an IV the padded key is reused, so the IV becomes the key's first 16
            // characters.
            iv = key;
        }
        iv = iv.PadRight(16, ' ').Substring(0, 16);

        RijndaelManaged aes = new RijndaelManaged();
        aes.BlockSize = 128;
        aes.KeySize = 128;
        aes.IV = Encoding.UTF8.GetBytes(iv);
        // Assigning a 32-byte key overrides the KeySize of 128 set above, so ASCII keys give
        // AES-256.
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        return aes;
    }

    public enum HashAlgorithm
    {
        MD5,
        SHA1,
        SHA256
    }

    public static string Hash(string srcStr, HashAlgorithm algorithm)
    {
        System.Security.Cryptography.HashAlgorithm hashAlgorithm = null;
        switch (algorithm)
        {
            case HashAlgorithm.MD5:
                hashAlgorithm = MD5.Create();
                break;
            case HashAlgorithm.SHA1:
                hashAlgorithm = SHA1.Create();
                break;
            case HashAlgorithm.SHA256:
                hashAlgorithm = SHA256.Create();
                break;
            default:
                break;
        }

        byte[] srcData = Encoding.UTF8.GetBytes(srcStr);
        byte[] hashData = hashAlgorithm.ComputeHash(srcData);
        hashAlgorithm.Dispose();
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        foreach (byte data in hashData)
        {
            // Two lowercase hex digits per byte: 32 characters for MD5, 40 for SHA1, 64 for
            // SHA256.
            result.Append(data.ToString("x2"));
        }
        return result.ToString();
    }
}
