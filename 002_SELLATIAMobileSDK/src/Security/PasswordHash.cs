using System;
using System.Security.Cryptography;
using System.Text;

namespace SELLATIA.MobileSDK.Security
{
	public class HashedPassword
	{
		/// <summary>
		/// Upper-case hex pairs joined by '-', as BitConverter writes them.
		/// </summary>
		public string Hash { get; set; }
	}

	/// <summary>
	/// Client side password hash: SHA-256 of the UTF-8 of salt followed by password.
	/// Callers store it as lower-case hex without dashes.
	/// </summary>
	public static class PasswordHash
	{
		public static HashedPassword CreateClientHash(string password, string salt)
		{
			using (var sha = SHA256.Create())
			{
				return new HashedPassword { Hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password))) };
			}
		}

		/// <summary>
		/// True when the plain value, salted with itself, hashes to the stored hash (dashes and case ignored).
		/// </summary>
		public static bool CompareHash(string plain, string storedHash)
		{
			if (string.IsNullOrEmpty(plain) || string.IsNullOrEmpty(storedHash))
			{
				return false;
			}
			return string.Equals(CreateClientHash(plain, plain).Hash.Replace("-", ""), storedHash.Replace("-", ""), StringComparison.OrdinalIgnoreCase);
		}
	}
}
