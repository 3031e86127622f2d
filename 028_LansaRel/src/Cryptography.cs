/*
 * Encrypts and decrypts strings with DES, using Base64 text for the ciphertext. Encrypt and
 * Decrypt both build their algorithm through GetServiceProvider. GetServiceProvider fits the text
 * key to the algorithm's legal size, and the same key bytes also serve as the IV. A string
 * encrypted with a key therefore decrypts only when the same key is given to Decrypt.
 */
using System;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace LansaRel{
	class Cryptography{
		/// <summary>
		/// DES allows only 64-bit keys, so keys are cut or space-padded to 8 characters. For
		/// example, "abcdefghij" becomes "abcdefgh", and "abc" becomes "abc" followed by five
		/// spaces.
		/// </summary>
		private static SymmetricAlgorithm GetServiceProvider(string key){
			SymmetricAlgorithm sa=new DESCryptoServiceProvider();
			if (sa.LegalKeySizes.Length>0){
				int keySize=sa.LegalKeySizes[0].MinSize;
				if (key.Length*8>sa.LegalKeySizes[0].MaxSize){
					key=key.Substring(0,sa.LegalKeySizes[0].MaxSize/8);
				}
				else if (key.Length*8<keySize){
					if (sa.LegalKeySizes[0].SkipSize!=0){
						while(key.Length*8>keySize) {
							keySize+=sa.LegalKeySizes[0].SkipSize;
						}
						key=key.PadRight(keySize/8,' ');
					}
					else
						key=key.PadRight(keySize/8,' ');
				}
			}
			// ASCII gives one byte per character, so the 8-character key yields exactly 8 bytes.
			// Those bytes are used for both Key and IV.
			byte[] IV=ASCIIEncoding.ASCII.GetBytes(key);
			sa.Key=IV;
			sa.IV=IV;
			return sa;
		}

		public static string Encrypt(string source,string key){
			MemoryStream memoryStream=null;
			CryptoStream encStream=null;
			try{
				byte[] arrayIn=ASCIIEncoding.ASCII.GetBytes(source);
				memoryStream=new MemoryStream();
				encStream=new CryptoStream(memoryStream,GetServiceProvider(key).CreateEncryptor(),CryptoStreamMode.Write);
				encStream.Write(arrayIn,0,arrayIn.Length);
				// FlushFinalBlock writes the padded last block; without it the output would be cut
				// short.
				encStream.FlushFinalBlock();
				// GetBuffer can be longer than the data, so only Length bytes are encoded.
				return Convert.ToBase64String(memoryStream.GetBuffer(),0,(int)memoryStream.Length);
			}
			finally{
				try{
					if (memoryStream!=null) memoryStream.Close();
					if (encStream!=null){
						encStream.Clear();
						encStream.Close();
					}
				}
				catch{}
			}
		}

		public static string Decrypt(string source,string key){
			MemoryStream memoryStream=null;
			CryptoStream decStream=null;
			StreamReader reader=null;
			try{
				byte[] arrayIn=Convert.FromBase64String(source);
				memoryStream=new MemoryStream(arrayIn,0,arrayIn.Length);
				decStream=new CryptoStream(memoryStream,GetServiceProvider(key).CreateDecryptor(),CryptoStreamMode.Read);
				reader=new StreamReader(decStream);
				// StreamReader decodes the decrypted bytes with its default encoding.
				return reader.ReadToEnd();
			}
			finally{
				try{
					if (memoryStream!=null) memoryStream.Close();
					if (decStream!=null){
						decStream.Clear();
						decStream.Close();
					}
					if (reader!=null) reader.Close();
				}
				catch{}
			}
		}
	}
}
