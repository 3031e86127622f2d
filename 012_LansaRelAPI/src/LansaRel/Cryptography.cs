/*
 * Encrypts and decrypts ASCII strings with DES, turning ciphertext into Base64 text and back. Both
 * public methods derive their key bytes from a string through GetServiceProvider, so Decrypt
 * recovers text only when given the same key string used to encrypt it.
 */
namespace LansaRel
{
  using System;
  using System.IO;
  using System.Security.Cryptography;
  using System.Text;

  class Cryptography
  {
    /// <summary>
    /// Fits the key string to the provider's first legal key size and uses its ASCII bytes as both
    /// Key and IV. For DES that size is 64 bits: a 12-character key is cut to its first 8
    /// characters, and a 5-character key is padded with 3 spaces to reach 8.
    /// </summary>
    private static SymmetricAlgorithm GetServiceProvider(string key)
    {
      SymmetricAlgorithm provider = new DESCryptoServiceProvider();
      // As its suggestion, must make a key agree with the legal size.
      if (provider.LegalKeySizes.Length > 0)
      {
        int keySize = provider.LegalKeySizes[0].MinSize;
        // If the key length is longer than maximum legal size,truncate it.
        if (key.Length * 8 > provider.LegalKeySizes[0].MaxSize)
          key = key.Substring(0, provider.LegalKeySizes[0].MaxSize / 8);
        else if (key.Length * 8 < keySize)
        {
          if (provider.LegalKeySizes[0].SkipSize != 0)
          {
            while (key.Length * 8 > keySize)
              keySize += provider.LegalKeySizes[0].SkipSize;
          }

          key = key.PadRight(keySize / 8, ' ');
        }
      }
      // ASCII encoding turns any non-ASCII character into '?', so different key strings can
      // produce the same bytes.
      byte[] bytes = Encoding.ASCII.GetBytes(key);
      provider.Key =
        provider.IV = bytes;
      return provider;
    }


    public static string Encrypt(string source, string key)
    {
      MemoryStream stream = null;
      CryptoStream cryptStream = null;
      SymmetricAlgorithm provider;

      try
      {
        byte[] bytes = Encoding.ASCII.GetBytes(source);
        stream = new MemoryStream();
        provider = GetServiceProvider(key);
        cryptStream = new CryptoStream(stream, provider.CreateEncryptor(), CryptoStreamMode.Write);
        cryptStream.Write(bytes, 0, bytes.Length);
        // Writes the final padded block; without it the last partial block would be missing from
        // the stream.
        cryptStream.FlushFinalBlock();

        // GetBuffer can be longer than the data written, so only the first Length bytes are
        // encoded.
        return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
      }
      finally
      {
        try
        {
          if (stream != null) stream.Close();
          if (cryptStream != null)
          {
            cryptStream.Clear();
            cryptStream.Close();
          }
        }
        catch { }
      }
    }

    public static string Decrypt(string source, string key)
    {
      MemoryStream stream = null;
      CryptoStream cryptStream = null;
      StreamReader reader = null;
      SymmetricAlgorithm provider;

      try
      {
        byte[] bytes = Convert.FromBase64String(source);
        stream = new MemoryStream(bytes, 0, bytes.Length);
        provider = GetServiceProvider(key);
        cryptStream = new CryptoStream(stream, provider.CreateDecryptor(), CryptoStreamMode.Read);
        reader = new StreamReader(cryptStream);

        // Reads until the CryptoStream is exhausted, which also removes the padding that Encrypt
        // added.
        return reader.ReadToEnd();
      }
      finally
      {
        try
        {
          if (stream != null) stream.Close();
          if (cryptStream != null)
          {
            cryptStream.Clear();
            cryptStream.Close();
          }
          if (reader != null) reader.Close();
        }
        catch { }
      }
    }
  }
}
