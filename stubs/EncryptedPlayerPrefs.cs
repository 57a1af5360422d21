// Replacement for the EncryptedPlayerPrefs helper, which no registry serves, written from its callers: each value
// is kept under its own key in PlayerPrefs, with a checksum beside it made with one of keys; a value whose
// checksum does not match reads as 0 or "".
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class EncryptedPlayerPrefs {
	public static string[] keys;

	public static bool HasKey(string key){
		return PlayerPrefs.HasKey(key);
	}

	public static void SetInt(string key, int value){
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.SetString(key + "_checksum", Checksum(key, value.ToString()));
	}

	public static void SetString(string key, string value){
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(key + "_checksum", Checksum(key, value));
	}

	public static int GetInt(string key){
		int value = PlayerPrefs.GetInt(key);
		return Valid(key, value.ToString()) ? value : 0;
	}

	public static string GetString(string key){
		string value = PlayerPrefs.GetString(key);
		return Valid(key, value) ? value : "";
	}

	static bool Valid(string key, string value){
		return PlayerPrefs.GetString(key + "_checksum") == Checksum(key, value);
	}

	static string Checksum(string key, string value){
		string secret = keys[key.Length % keys.Length];
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(secret + key + value)));
	}
}
