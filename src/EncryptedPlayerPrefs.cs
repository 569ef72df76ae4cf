using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with every value encrypted (AES, key derived from a constant of this class, a fresh
/// IV per value), so no value is stored in plain text. An absent key gives the default back.
/// </summary>
public static class EncryptedPlayerPrefs
{
    private static readonly byte[] aesKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Archery.EncryptedPlayerPrefs.v1"));

    public static int GetInt(string key, int defaultValue)
    {
        string s = Load(key);
        return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture);
    }

    public static void SetInt(string key, int value)
    {
        Save(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        string s = Load(key);
        return s == null ? defaultValue : float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static void SetFloat(string key, float value)
    {
        Save(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static string GetString(string key, string defaultValue)
    {
        return Load(key) ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Save(key, value);
    }

    // Stored as base64 of IV + cipher text.
    private static void Save(string key, string value)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = aesKey;
            byte[] plain = Encoding.UTF8.GetBytes(value);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            byte[] stored = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(stored, 0);
            cipher.CopyTo(stored, aes.IV.Length);
            PlayerPrefs.SetString(key, Convert.ToBase64String(stored));
        }
    }

    // Null when the key is absent.
    private static string Load(string key)
    {
        if (!PlayerPrefs.HasKey(key))
            return null;

        byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(key, string.Empty));
        using (Aes aes = Aes.Create())
        {
            int ivLength = aes.IV.Length;
            byte[] iv = new byte[ivLength];
            Array.Copy(stored, iv, ivLength);
            ICryptoTransform decryptor = aes.CreateDecryptor(aesKey, iv);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(stored, ivLength, stored.Length - ivLength));
        }
    }
}
