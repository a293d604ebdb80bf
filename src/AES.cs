/*
 * Encrypts the values LocalDB saves in PlayerPrefs: AES with the game's own key, a fresh IV in front of
 * the cipher text, all as base64 text. Decrypt of an empty or foreign string throws, which
 * LocalDB.GetPrefabsValue turns into null.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class AES
{
    private static readonly byte[] key = Encoding.UTF8.GetBytes("LocalDB-PlayerPrefs-AES-Key-0001");

    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            byte[] all = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(all, 0);
            cipher.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }
    }

    public static string Decrypt(string cipherText)
    {
        byte[] all = Convert.FromBase64String(cipherText);
        if (all.Length < 32)
        {
            throw new CryptographicException("not an encrypted value");
        }
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] iv = new byte[16];
            Array.Copy(all, iv, 16);
            return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
        }
    }
}
