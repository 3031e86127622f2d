/*
 * Encrypts a string with DES under a fixed key and IV and writes each cipher byte as two
 * characters from 32 to 47, its high then low nibble, so the result is printable; Decrypt reverses
 * both steps. Input is padded with '\r' to a multiple of 8, so 5 characters become 8 bytes and
 * then 16 output characters, and Decrypt trims trailing '\r', including any the original text
 * ended with. Byte 0xA3 is written as '*' then '#'.
 */
using System;
using System.Security.Cryptography;

namespace LansaRel.MSOutlook
{
	internal class CryptoString
	{
		static byte[] key;
		static byte[] iv;

		static CryptoString()
		{
			key = new byte[]{0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08}; // placeholder key
			iv = new byte[]{0,0,0,0,0,0,0,0};
		}

		internal static string Encrypt(string data)
		{
			if(data == null) return null;

			int sz = data.Length/8;
			sz += (data.Length % 8 == 0 ? 0 : 1);
			sz *= 8; // The size should be multiple of 8.

			data = data.PadRight(sz, '\r'); // Attatch '\r's because of Crypto's CR...

			string encryptedData = "";
			int i = 0;
			byte[] srcBytes = new byte[data.Length];
			foreach(char ch in data.ToCharArray())
			{
				srcBytes[i++] = (byte)ch;
			}

			DES desProvider = new DESCryptoServiceProvider();
			ICryptoTransform encryptor = desProvider.CreateEncryptor(key, iv);
			byte[] targetBytes = new byte[sz];
			int nBytesWritten = 0;
			// The loop repeats TransformBlock until it reports sz bytes written.
			while(nBytesWritten < sz)
			{
				nBytesWritten += encryptor.TransformBlock(srcBytes, nBytesWritten, sz - nBytesWritten, targetBytes, nBytesWritten);
			}
			i=0;
			for(;i < sz; ++i)
			{
				encryptedData += (char)((targetBytes[i] / 16) + 32);
				encryptedData += (char)((targetBytes[i] % 16) + 32);
			}
			return encryptedData;
		}

		internal static string Decrypt(string data)
		{
			if(data == null) return null;

			string descrypted= "";

			int i=0;
			int sz = data.Length/2;
			byte[] desBytes = new byte[sz];

			// convert the hex-encoded string to an array of bytes
			for(;i < sz; ++i)
			{
				desBytes[i] = (byte)(((data[i*2]-32) * 16) + (data[i*2+1]-32));
			}

			// decrypt the bytes back into a string
			DES desProvider = new DESCryptoServiceProvider();
			ICryptoTransform decryptor = desProvider.CreateDecryptor(key, iv);
			byte[] targetBytes = new byte[sz]; 
			int nBytesRead = 0;
			while(nBytesRead < sz)
			{
				nBytesRead += decryptor.TransformBlock(desBytes, nBytesRead, sz - nBytesRead, targetBytes, nBytesRead);
			}

			for(i=0;i < sz; ++i)
			{
				descrypted += (char)targetBytes[i];
			}

			return descrypted.TrimEnd('\r');
		}
	}
}
