/*
 * Encrypts and decrypts strings with DES and carries the ciphertext as Base64 text. Both public
 * methods build a new provider from the string key through GetServiceProvider, so a value
 * round-trips only with the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace LansaRel
{
	internal class Cryptography
	{
		/// <summary>
		/// Fits the key to the first legal key size, then uses its ASCII bytes as both key and IV;
		/// for DES that size is 64 bits, so a ten-character key is cut to eight characters and a
		/// five-character key is right-padded with spaces to eight.
		/// </summary>
		private static SymmetricAlgorithm GetServiceProvider(string key)
		{
			SymmetricAlgorithm des = new DESCryptoServiceProvider();
			if(des.LegalKeySizes.Length > 0)
			{
				int minSize = des.LegalKeySizes[0].MinSize;
				if((key.Length*8) > des.LegalKeySizes[0].MaxSize)
				{
					key = key.Substring(0, des.LegalKeySizes[0].MaxSize/8);
				}
				else if((key.Length*8) < minSize)
				{
					if(des.LegalKeySizes[0].SkipSize == 0)
					{
						key = key.PadRight(minSize/8);
					}
					else
					{
						while((key.Length*8) > minSize) minSize +=des.LegalKeySizes[0].SkipSize;
						key = key.PadRight(minSize/8);
					}
				}
			}
			byte[] data = Encoding.ASCII.GetBytes(key);
			des.Key = data;
			des.IV = data;
			return des;
		}

		public static string Encrypt(string source, string key)
		{
			MemoryStream memStream = null;
			CryptoStream encStream = null;
			try
			{
				byte[] sourceData = Encoding.ASCII.GetBytes(source);
				memStream = new MemoryStream();
				encStream = new CryptoStream(memStream, GetServiceProvider(key).CreateEncryptor(), CryptoStreamMode.Write);
				encStream.Write(sourceData, 0, sourceData.Length);
				// Writes the final padded block, which would otherwise be missing from the buffer.
				encStream.FlushFinalBlock();
				// GetBuffer can be longer than the written data, so only Length bytes are encoded.
				return Convert.ToBase64String(memStream.GetBuffer(), 0, (int)memStream.Length);
			}
			finally
			{
				try
				{
					if(memStream != null) memStream.Close();
					if(encStream != null)
					{
						encStream.Clear();
						encStream.Close();
					}
				}
				catch
				{
				}
			}
		}

		public static string Decrypt(string source, string key)
		{
			MemoryStream memStream = null;
			CryptoStream encStream = null;
			StreamReader reader = null;
			try
			{
				// Malformed Base64 throws here, before any stream exists.
				byte[] sourceData = Convert.FromBase64String(source);
				memStream = new MemoryStream(sourceData, 0, sourceData.Length);
				encStream = new CryptoStream(memStream, GetServiceProvider(key).CreateDecryptor(), CryptoStreamMode.Read);
				reader = new StreamReader(encStream);
				return reader.ReadToEnd();
			}
			finally
			{
				// Exceptions while closing are swallowed.
				try
				{
					if(memStream != null) memStream.Close();
					if(encStream != null)
					{
						encStream.Clear();
						encStream.Close();
					}
					if(reader != null)
						reader.Close();
				}
				catch
				{
				}
			}
		}
	}
}
