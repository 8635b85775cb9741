/*
 * Keeps values by string key in a lock-guarded dictionary and persists them as one AES-encrypted
 * JSON file in the persistent data folder. Each value is stored with its assembly-qualified type
 * name so it can be rebuilt as that type. Initialize must run first, since it derives the key that
 * Encrypt and Decrypt use. LoadLocal replaces the dictionary and then reports through
 * onLoadComplete. Get and Set touch memory only; the file is written by Set with saveNow or by
 * Shutdown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

public static class SaveManager {
	public enum SaveLoadResult {
		Success,
		NoData,
		Failed,
	}

	public static event Action<SaveLoadResult> onLoadComplete;

	private const string SAVE_FILE_NAME = "save.dat";
	private const int KEY_ITERATIONS = 10000;

	private class Entry {
		public string type { get; set; }
		public JsonElement value { get; set; }
	}

	// Values are kept by their public fields, as Unity serializes them
	private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions {
		IncludeFields = true,
		TypeInfoResolver = new DefaultJsonTypeInfoResolver {
			Modifiers = {
				typeInfo => {
					// Removes every member not backed by a field, going back to front so RemoveAt
					// doesn't skip one. Entry is exempt because its type and value are properties
					// and would otherwise be dropped.
					if (typeInfo.Kind == JsonTypeInfoKind.Object && typeInfo.Type != typeof(Entry)) {
						for (int i = typeInfo.Properties.Count - 1; i >= 0; --i) {
							if (!(typeInfo.Properties[i].AttributeProvider is FieldInfo)) {
								typeInfo.Properties.RemoveAt(i);
							}
						}
					}
				}
			}
		}
	};

	private static Dictionary<string, object> data = new Dictionary<string, object>();
	private static object dataLock = new object();
	private static byte[] key;

	public static void Initialize(byte[] salt, byte[] p1, byte[] p2) {
		byte[] password = new byte[p1.Length + p2.Length];
		Buffer.BlockCopy(p1, 0, password, 0, p1.Length);
		Buffer.BlockCopy(p2, 0, password, p1.Length, p2.Length);
		// The password is p1 followed by p2, and PBKDF2-SHA256 yields 32 bytes, an AES-256 key.
		// Until this runs, key is null and assigning it to aes.Key throws.
		key = Rfc2898DeriveBytes.Pbkdf2(password, salt, KEY_ITERATIONS, HashAlgorithmName.SHA256, 32);
	}

	public static void LoadLocal() {
		SaveLoadResult result = SaveLoadResult.NoData;
		Dictionary<string, object> loaded = new Dictionary<string, object>();
		string path = SavePath;
		if (File.Exists(path)) {
			try {
				// A wrong key or a damaged file usually makes DecryptCbc or the JSON parse throw,
				// which the catch below turns into Failed.
				Dictionary<string, Entry> entries = JsonSerializer.Deserialize<Dictionary<string, Entry>>(Decrypt(File.ReadAllBytes(path)));
				foreach (KeyValuePair<string, Entry> entry in entries) {
					Type type = Type.GetType(entry.Value.type);
					// An entry whose type name no longer resolves is skipped, so its value is lost
					// while the rest still load.
					if (type != null) {
						loaded[entry.Key] = entry.Value.value.Deserialize(type, jsonOptions);
					}
				}
				result = SaveLoadResult.Success;
			} catch (Exception e) {
				Debug.LogError("Error loading save data [" + e.Message + "]");
				loaded.Clear();
				result = SaveLoadResult.Failed;
			}
		}

		lock (dataLock) {
			// The dictionary is replaced whole, so values Set before this call are discarded,
			// whether the load succeeded, failed or found no file.
			data = loaded;
		}
		RaiseLoadComplete(result);
	}

	// There is no cloud store here (the Steam stand-in keeps none), so the local data stands
	public static void LoadCloud() {
		RaiseLoadComplete(SaveLoadResult.NoData);
	}

	public static T Get<T>(string key, T defaultValue) {
		lock (dataLock) {
			object value;
			// The stored value's own type must match: a boxed int saved under a key and read with
			// Get<long> yields defaultValue.
			if (data.TryGetValue(key, out value) && value is T) {
				return (T)value;
			}
		}
		return defaultValue;
	}

	public static void Set<T>(string key, T value) {
		lock (dataLock) {
			data[key] = value;
		}
	}

	public static void Set<T>(string key, T value, bool saveNow) {
		Set<T>(key, value);
		if (saveNow) {
			Save();
		}
	}

	public static void Shutdown() {
		Save();
	}

	private static void Save() {
		Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
		lock (dataLock) {
			foreach (KeyValuePair<string, object> pair in data) {
				// Null values are skipped, so after Set(key, null) and a reload the key is absent
				// and Get returns its default.
				if (pair.Value != null) {
					Entry entry = new Entry();
					entry.type = pair.Value.GetType().AssemblyQualifiedName;
					entry.value = JsonSerializer.SerializeToElement(pair.Value, pair.Value.GetType(), jsonOptions);
					entries[pair.Key] = entry;
				}
			}
		}
		File.WriteAllBytes(SavePath, Encrypt(JsonSerializer.SerializeToUtf8Bytes(entries)));
	}

	private static void RaiseLoadComplete(SaveLoadResult result) {
		if (onLoadComplete != null) {
			onLoadComplete(result);
		}
	}

	private static string SavePath {
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	private static byte[] Encrypt(byte[] plain) {
		using (Aes aes = Aes.Create()) {
			aes.Key = key;
			aes.GenerateIV();
			// A fresh random IV is prepended to the ciphertext on each save. With PKCS7 padding,
			// 100 plain bytes give 112 encrypted bytes and 128 on disk.
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			byte[] result = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
			return result;
		}
	}

	private static byte[] Decrypt(byte[] saved) {
		using (Aes aes = Aes.Create()) {
			aes.Key = key;
			// AES's 128-bit block gives a 16-byte IV, read back from the head of the file.
			byte[] iv = new byte[aes.BlockSize / 8];
			Buffer.BlockCopy(saved, 0, iv, 0, iv.Length);
			return aes.DecryptCbc(new ReadOnlySpan<byte>(saved, iv.Length, saved.Length - iv.Length), iv);
		}
	}
}
