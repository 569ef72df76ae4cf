using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with the key names hashed and the values encrypted (AES, key derived from a
/// constant of this class, a fresh IV per value), so nothing is stored in plain text. A missing
/// key, or a value that does not decrypt or parse, gives the default back.
/// </summary>
public static class EncryptedPlayerPrefs
{
    private const string Secret = "Archery.EncryptedPlayerPrefs.v1";

    private static readonly byte[] aesKey = SHA256.HashData(Encoding.UTF8.GetBytes(Secret));

    public static int GetInt(string key, int defaultValue)
    {
        string s = Load(key);
        int value;
        if (s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return value;
        return defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Save(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        string s = Load(key);
        float value;
        if (s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return value;
        return defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        Save(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static string GetString(string key, string defaultValue)
    {
        string s = Load(key);
        return s ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Save(key, value ?? string.Empty);
    }

    private static string HashKey(string key)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Secret + ":" + key));
        return Convert.ToHexString(hash);
    }

    private static void Save(string key, string value)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = aesKey;
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(value);
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);

            byte[] stored = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, stored, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, stored, aes.IV.Length, cipher.Length);
            PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(stored));
        }
    }

    // Returns null when the key is absent or its value cannot be decrypted.
    private static string Load(string key)
    {
        string hashed = HashKey(key);
        if (!PlayerPrefs.HasKey(hashed))
            return null;

        try
        {
            byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(hashed, string.Empty));
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                int ivLength = aes.BlockSize / 8;
                if (stored.Length <= ivLength)
                    return null;

                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(stored, 0, iv, 0, ivLength);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(stored, ivLength, stored.Length - ivLength), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (FormatException)
        {
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}
