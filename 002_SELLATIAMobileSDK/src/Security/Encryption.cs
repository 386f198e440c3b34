using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SELLATIA.MobileSDK.Security
{
	/// <summary>
	/// Text encryption with a pass key. Encrypt gives Base64 of IV + AES-256-CBC cipher text +
	/// HMAC-SHA256 of both, keyed with the SHA-256 of the pass key. Empty content or an empty key
	/// leave the text unchanged. A text that cannot be decrypted with the key throws a
	/// SELLATIAMobileException with InvalidEncryptionKeyOrAlgorithm.
	/// </summary>
	public static class Encryption
	{
		public static string Encrypt(string content, string key)
		{
			if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(key))
			{
				return content;
			}
			var keyBytes = Sha256(Encoding.UTF8.GetBytes(key));
			using (var aes = Aes.Create())
			{
				aes.Key = keyBytes;
				aes.GenerateIV();
				var plain = Encoding.UTF8.GetBytes(content);
				var data = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
				using (var hmac = new HMACSHA256(keyBytes))
				{
					return Convert.ToBase64String(data.Concat(hmac.ComputeHash(data)).ToArray());
				}
			}
		}

		public static string Decrypt(string content, string key)
		{
			if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(key))
			{
				return content;
			}
			try
			{
				var keyBytes = Sha256(Encoding.UTF8.GetBytes(key));
				var bytes = Convert.FromBase64String(content);
				var data = bytes.Take(bytes.Length - 32).ToArray();
				using (var hmac = new HMACSHA256(keyBytes))
				{
					if (data.Length < 32 || !hmac.ComputeHash(data).SequenceEqual(bytes.Skip(data.Length)))
					{
						throw new CryptographicException("Wrong key or not encrypted");
					}
				}
				using (var aes = Aes.Create())
				{
					aes.Key = keyBytes;
					aes.IV = data.Take(16).ToArray();
					return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
				}
			}
			catch (Exception x)
			{
				throw new SELLATIAMobileException(x.Message, SELLATIAMobileErrorCodes.InvalidEncryptionKeyOrAlgorithm);
			}
		}

		/// <summary>
		/// The legacy form: Base64 of 3DES-ECB cipher text, keyed with the MD5 of the pass key.
		/// Failure throws like Decrypt.
		/// </summary>
		public static string DecryptWithDesEde(string content, string key)
		{
			if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(key))
			{
				return content;
			}
			try
			{
				using (var md5 = MD5.Create())
				using (var des = TripleDES.Create())
				{
					des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
					des.Mode = CipherMode.ECB;
					var bytes = Convert.FromBase64String(content);
					return new UTF8Encoding(false, true).GetString(des.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
				}
			}
			catch (Exception x)
			{
				throw new SELLATIAMobileException(x.Message, SELLATIAMobileErrorCodes.InvalidEncryptionKeyOrAlgorithm);
			}
		}

		/// <summary>
		/// SHA-256 of the UTF-8 text as upper-case hex without separators.
		/// </summary>
		public static string GenerateSHA256String(string text)
		{
			return string.Concat(Sha256(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
		}

		static byte[] Sha256(byte[] data)
		{
			using (var sha = SHA256.Create())
			{
				return sha.ComputeHash(data);
			}
		}
	}
}
