/*
 * Encrypts ASCII strings with DES into Base64 text and decrypts such text back, deriving the DES
 * key from a string. GetServiceProvider fits the string to the algorithm's legal key length and
 * uses the same bytes as key and IV, so Encrypt and Decrypt must receive the same key string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LansaRel
{
	internal class Cryptography
	{
		private static SymmetricAlgorithm GetServiceProvider( string key )
		{
			SymmetricAlgorithm des = new DESCryptoServiceProvider();

			if ( des.LegalKeySizes.Length > 0 )
			{
				// Key sizes are in bits
				int keySize = des.LegalKeySizes[0].MinSize;
				// DES allows only 64-bit keys, so a 10-character key is cut to 8 characters and a
				// 5-character key gets three trailing spaces; non-ASCII characters become '?' when
				// converted to bytes.
				if ( key.Length * 8 > des.LegalKeySizes[0].MaxSize )
				{
					key = key.Substring(0, des.LegalKeySizes[0].MaxSize / 8);
				}
				else if ( key.Length * 8 < keySize )
				{
					if ( des.LegalKeySizes[0].SkipSize == 0 )
					{
						key = key.PadRight( keySize / 8, ' ' );
					}
					while ( key.Length * 8 > keySize )
					{
						keySize += des.LegalKeySizes[0].SkipSize;
					}
					key = key.PadRight( keySize / 8, ' ' );
				}
			}

			byte[] _key = Encoding.ASCII.GetBytes( key );
			des.Key = _key;
			des.IV = _key;

			return des;
		}

		public static string Encrypt(string source, string key)
		{
			MemoryStream mStream = null;
			CryptoStream cStream = null;
			try
			{
				byte[] value = Encoding.ASCII.GetBytes(source);
				mStream = new MemoryStream();
			
				cStream = new CryptoStream( mStream, GetServiceProvider(key).CreateEncryptor(), CryptoStreamMode.Write );
				cStream.Write( value, 0, value.Length );
				cStream.FlushFinalBlock();
			
				// The buffer from GetBuffer can be longer than the data written, so only Length
				// bytes are encoded.
				return Convert.ToBase64String( mStream.GetBuffer(), 0, (int) mStream.Length);
			}
			finally
			{
				try
				{
					if ( mStream!=null ) mStream.Close();
					if ( cStream!=null ) 
					{
						cStream.Clear();
						cStream.Close();
					}
				}
				catch {}
			}
		}
	
		public static string Decrypt(string source, string key)
		{	
			MemoryStream mStream = null;
			CryptoStream cStream = null;
			StreamReader sr = null ;

			try
			{
				byte[] Value = Convert.FromBase64String(source);

				mStream = new MemoryStream( Value, 0, Value.Length );

				cStream = new CryptoStream( mStream, GetServiceProvider(key).CreateDecryptor(), CryptoStreamMode.Read );

				sr = new StreamReader( cStream );

				return sr.ReadToEnd();
			}
			finally
			{
				try
				{
					if ( mStream!=null ) mStream.Close();
					if ( cStream!=null ) 
					{
						cStream.Clear();
						cStream.Close();
					}
					if ( sr !=null ) sr.Close();

				}
				catch {}
			}
		}
	}
}
