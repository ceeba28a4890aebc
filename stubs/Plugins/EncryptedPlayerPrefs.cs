// Stand-in for EncryptedPlayerPrefs (outside code): each value is kept in PlayerPrefs with a tamper
// check in key_encryption_check made with one of keys, whose index is kept in key_used_key; a value
// whose check fails reads as the type's default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static string[] keys;

	static string Check(string type, string key, string value, int index)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(type + "_" + key + "_" + value + "_" + keys[index]));
		return Convert.ToHexString(hash).ToLowerInvariant();
	}

	static void Sign(string type, string key, string value)
	{
		int index = UnityEngine.Random.Range(0, keys.Length);
		PlayerPrefs.SetString(key + "_encryption_check", Check(type, key, value, index));
		PlayerPrefs.SetString(key + "_used_key", index.ToString(CultureInfo.InvariantCulture));
	}

	static bool Valid(string type, string key, string value)
	{
		int index;
		return int.TryParse(PlayerPrefs.GetString(key + "_used_key"), NumberStyles.Integer, CultureInfo.InvariantCulture, out index)
			&& index >= 0 && index < keys.Length && PlayerPrefs.GetString(key + "_encryption_check") == Check(type, key, value, index);
	}

	static string Text(float value) { return value.ToString("R", CultureInfo.InvariantCulture); }

	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); Sign("int", key, value.ToString(CultureInfo.InvariantCulture)); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); Sign("float", key, Text(value)); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); Sign("string", key, value); }

	public static int GetInt(string key)
	{
		int value = PlayerPrefs.GetInt(key);
		return Valid("int", key, value.ToString(CultureInfo.InvariantCulture)) ? value : 0;
	}
	public static float GetFloat(string key)
	{
		float value = PlayerPrefs.GetFloat(key);
		return Valid("float", key, Text(value)) ? value : 0f;
	}
	public static string GetString(string key)
	{
		string value = PlayerPrefs.GetString(key);
		return Valid("string", key, value) ? value : "";
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
}
