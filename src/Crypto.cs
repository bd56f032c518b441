using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encoding of the records kept in PlayerPrefs: AES text for scores, counts and points, a SHA-256
/// hash for flags and the Google user, and the 8-bit checksum of version-1 high scores.
/// </summary>
public static class Crypto
{
	// Fixed key and IV, derived in code, so a value encrypted on one run decrypts on the next.
	static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Crypto.Key"));
	static readonly byte[] iv = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("Crypto.IV"));

	/// <summary>Base64 of the AES-CBC encrypted UTF-8 text; null on null input or failure.</summary>
	public static string Encrypt(string text)
	{
		if (text == null)
			return null;
		try
		{
			using (Aes aes = Aes.Create())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, plain.Length));
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>The text Encrypt turned into this value; null for anything Encrypt would not write.</summary>
	public static string Decrypt(string encrypted)
	{
		if (encrypted == null)
			return null;
		try
		{
			using (Aes aes = Aes.Create())
			{
				byte[] cipher = Convert.FromBase64String(encrypted);
				byte[] plain = aes.CreateDecryptor(key, iv).TransformFinalBlock(cipher, 0, cipher.Length);
				string text = new UTF8Encoding(false, true).GetString(plain);
				// Garbage that happens to have valid padding still fails this round trip.
				return Encrypt(text) == encrypted ? text : null;
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>Base64 of the SHA-256 of the UTF-8 text (null hashes as empty); the same in every process.</summary>
	public static string Hash(string text)
	{
		return Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
	}

	/// <summary>Checksum of a version-1 high score: the sum of the value's four bytes, modulo 256.</summary>
	public static byte CheckSum(int value)
	{
		return (byte)(value + (value >> 8) + (value >> 16) + (value >> 24));
	}
}
