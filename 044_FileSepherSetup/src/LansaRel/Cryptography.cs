/*
 * Encrypts and decrypts ASCII text with DES, exchanging the ciphertext as Base64.
 * GetServiceProvider fits the text key to the provider's legal key size and uses the same bytes as
 * both key and IV. Encrypt and Decrypt therefore round-trip only when they are given the same key
 * string. Streams are closed in finally blocks whose own errors are ignored.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace LansaRel
{
	class Cryptography
	{
		/// <summary>
		/// DES reports a single legal size of 64 bits, so a longer key is cut to 8 characters and a
		/// shorter one is padded with spaces, e.g. "abc" becomes "abc     ". Non-ASCII characters
		/// become '?' when the key is converted to bytes.
		/// </summary>
		private static SymmetricAlgorithm GetServiceProvider(string key)
		{
			SymmetricAlgorithm provider = new DESCryptoServiceProvider();

			if (provider.LegalKeySizes.Length > 0)
			{
				int provKeySize = provider.LegalKeySizes[0].MinSize;

				if ((key.Length * 8) > provider.LegalKeySizes[0].MaxSize)
				{
					key = key.Substring(0, provider.LegalKeySizes[0].MaxSize / 8);
				}
				else if ((key.Length * 8) < provKeySize)
				{
					if (provider.LegalKeySizes[0].SkipSize == 0)
					{
						key = key.PadRight(provKeySize / 8);
					}
					else
					{
						while ((key.Length * 8) > provKeySize)
						{
							provKeySize += provider.LegalKeySizes[0].SkipSize;
						}
						key = key.PadRight(provKeySize / 8);
					}
				}
			}
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(key);
			provider.Key = bytes;
			provider.IV = bytes;
			return provider;
		}

		public static string Encrypt(string source, string key)
		{
			MemoryStream ms = null;
			CryptoStream cs = null;
			try
			{
				byte[] serializedBytes = System.Text.Encoding.ASCII.GetBytes(source);

				ms = new MemoryStream();
				cs = new CryptoStream(ms, GetServiceProvider(key).CreateEncryptor(), CryptoStreamMode.Write);

				cs.Write(serializedBytes, 0, serializedBytes.Length);
				cs.FlushFinalBlock();

				// GetBuffer exposes the whole internal array, which can be longer than the data,
				// so only ms.Length bytes are encoded.
				return Convert.ToBase64String(ms.GetBuffer(), 0, (int) ms.Length);
			}
			finally
			{
				try
				{
					if (ms != null)
					{
						ms.Close();
					}
					if (cs != null)
					{
						cs.Clear();
						cs.Close();
					}
				}
				catch {}
			}
		}

		public static string Decrypt(string source, string key)
		{
			MemoryStream ms = null;
			CryptoStream cs = null;
			StreamReader reader = null;
			try
			{
				byte[] inputBytes = Convert.FromBase64String(source);

				ms = new MemoryStream(inputBytes, 0, inputBytes.Length);
				// Bytes are decrypted as the reader pulls them. Invalid Base64 raises
				// FormatException, and a wrong key usually fails on padding with
				// CryptographicException; both propagate to the caller.
				cs = new CryptoStream(ms, GetServiceProvider(key).CreateDecryptor(), CryptoStreamMode.Read);

				reader =  new StreamReader(cs);
				return reader.ReadToEnd();
			}
			finally
			{
				try
				{
					if (ms != null)
					{
						ms.Close();
					}
					if (cs != null)
					{
						cs.Clear();
						cs.Close();
					}
					if (reader != null)
					{
						reader.Close();
					}
				}
				catch {}
			}
		}
	}
}
