/*
 * Converts strings to and from Base64 text encrypted with DES, deriving both the key and the IV
 * from a caller-supplied string. Encrypt and Decrypt each build a new provider through
 * GetServiceProvider, so a round trip needs the same key string on both sides. Both methods close
 * their streams in finally and ignore errors raised while closing.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.IO;

namespace LansaRel
{
	internal class Cryptography
	{
		/// <summary>
		/// Fits the key string to the provider's first legal key size. DES allows only 64 bits, so
		/// a 10-character key is cut to its first 8 characters, and a 5-character or empty key is
		/// right-padded with spaces to 8.
		/// </summary>
		private static SymmetricAlgorithm GetServiceProvider(string key)
		{
			System.Security.Cryptography.SymmetricAlgorithm result = new DESCryptoServiceProvider();
			if(result.LegalKeySizes.Length > 0)
			{
				int minSize = result.LegalKeySizes[0].MinSize;
				if(key.Length * 8 > result.LegalKeySizes[0].MaxSize)
                {
					key = key.Substring(0, result.LegalKeySizes[0].MaxSize / 8);
                }
				else if(key.Length * 8 < minSize)
				{
                    if (result.LegalKeySizes[0].SkipSize == 0)
                        key = key.PadRight(minSize / 8, ' ');
                    else
                    {
                        while (key.Length * 8 > minSize)
                            minSize += result.LegalKeySizes[0].SkipSize;
                        key = key.PadRight(minSize / 8, ' ');
                    }
				}
			}
			// Each character becomes one ASCII byte, so the fitted 8-character key yields the 8
			// bytes used as both Key and IV.
			byte[] bytes = Encoding.ASCII.GetBytes(key);
			result.Key = bytes;
			result.IV = bytes;
			return result;
		}

		public static string Encrypt(string source, string key)
		{
			MemoryStream memoryStream = null;
			CryptoStream cryptoStream = null;
			try
			{
				// The source is encoded as ASCII, so characters outside ASCII come back from
				// Decrypt as '?'.
				byte[] bytes = Encoding.ASCII.GetBytes(source);
				memoryStream = new MemoryStream();
				cryptoStream = new CryptoStream(memoryStream, Cryptography.GetServiceProvider(key).CreateEncryptor(), CryptoStreamMode.Write);
				cryptoStream.Write(bytes, 0, bytes.Length);
				cryptoStream.FlushFinalBlock();
				// GetBuffer can return an array longer than the written data, so only Length bytes
				// are converted.
				return System.Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
			}
			finally
			{
				try
				{
					if (memoryStream != null)
						memoryStream.Close();
					if(cryptoStream != null)
					{
						cryptoStream.Clear();
						cryptoStream.Close();
					}
				}
				catch{}
			}
		}

		public static string Decrypt(string source, string key)
		{
			MemoryStream memoryStream = null;
			CryptoStream cryptoStream = null;
			System.IO.StreamReader streamReader = null;

			try
			{
				// Invalid Base64 throws FormatException, and a wrong key usually fails while
				// reading. Both errors propagate, because only the cleanup is guarded.
				byte[] array = System.Convert.FromBase64String(source);
				memoryStream = new MemoryStream(array, 0, array.Length);
				cryptoStream = new CryptoStream(memoryStream, Cryptography.GetServiceProvider(key).CreateDecryptor(), CryptoStreamMode.Read);
				streamReader = new System.IO.StreamReader(cryptoStream);
				return streamReader.ReadToEnd();
			}
			finally
			{
				try
				{
					if (memoryStream != null)
						memoryStream.Close();
					if (cryptoStream != null)
					{
						cryptoStream.Clear();
						cryptoStream.Close();
					}
					if (streamReader != null)
					{
						streamReader.Close();
					}

				}
				catch{}
			}
		}

	}
}
