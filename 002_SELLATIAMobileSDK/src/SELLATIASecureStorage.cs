using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SELLATIA.MobileSDK.Security;

namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// Secure data kept across runs in one file in the app's local data folder: the JSON of all
	/// entries, encrypted with the pass key (Encryption.Encrypt; no key means plain JSON).
	/// The file is read at the first access, so the pass key must be set before that.
	/// A file that cannot be read with the key counts as empty.
	/// </summary>
	public class SELLATIASecureStorage : IISOSSecureStorage
	{
		readonly string filePath;
		readonly object sync = new object();
		string passKey;
		Dictionary<string, string> entries;

		public SELLATIASecureStorage() : this("SELLATIASecureStorage.dat")
		{
		}

		protected SELLATIASecureStorage(string fileName)
		{
			filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), fileName);
		}

		public string PassKey
		{
			set { passKey = value; }
		}

		public string GetSecureData(string key, string defaultValue = null)
		{
			lock (sync)
			{
				string value;
				return Entries.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public bool RemoveSecureData(string key)
		{
			lock (sync)
			{
				return Entries.Remove(key) && Save();
			}
		}

		public bool SaveSecureData(string key, string value)
		{
			lock (sync)
			{
				Entries[key] = value;
				return Save();
			}
		}

		public bool SecureDataExists(string key)
		{
			lock (sync)
			{
				return Entries.ContainsKey(key);
			}
		}

		Dictionary<string, string> Entries
		{
			get
			{
				if (entries == null)
				{
					try
					{
						entries = File.Exists(filePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(Encryption.Decrypt(File.ReadAllText(filePath), passKey)) : null;
					}
					catch (Exception x)
					{
						LogManager.LogException(x, "Secure storage could not be read");
					}
					entries = entries ?? new Dictionary<string, string>();
				}
				return entries;
			}
		}

		bool Save()
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));
				File.WriteAllText(filePath, Encryption.Encrypt(JsonConvert.SerializeObject(entries), passKey));
				return true;
			}
			catch (Exception x)
			{
				LogManager.LogException(x, "Secure storage could not be saved");
				return false;
			}
		}
	}

	/// <summary>
	/// Secure data held in memory only, lost when the process ends. The pass key is not used.
	/// </summary>
	public class SELLATIASecureStorageVirtual : IISOSSecureStorage
	{
		readonly Dictionary<string, string> entries = new Dictionary<string, string>();

		public string PassKey
		{
			set { }
		}

		public string GetSecureData(string key, string defaultValue = null)
		{
			lock (entries)
			{
				string value;
				return entries.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public bool RemoveSecureData(string key)
		{
			lock (entries)
			{
				return entries.Remove(key);
			}
		}

		public bool SaveSecureData(string key, string value)
		{
			lock (entries)
			{
				entries[key] = value;
				return true;
			}
		}

		public bool SecureDataExists(string key)
		{
			lock (entries)
			{
				return entries.ContainsKey(key);
			}
		}
	}

	/// <summary>
	/// The legacy store that SELLATIAClient empties into the current one at start: the same
	/// file store under its own file name, never given a pass key, so its JSON is plain.
	/// </summary>
	public class SELLATIASecureStorageKeychain : SELLATIASecureStorage
	{
		public SELLATIASecureStorageKeychain() : base("SELLATIASecureStorageKeychain.dat")
		{
		}
	}
}
