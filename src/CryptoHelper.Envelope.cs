/*
 * Encrypts a UTF-8 string with Rijndael in CBC mode under a key derived from a shared passphrase
 * and a fresh random salt, and packs salt, IV and ciphertext into one Base64 string that
 * DecryptEnvelope splits apart again. Both directions read the same passphrase, iteration count
 * and block size, so changing any of them makes earlier envelopes undecryptable.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public partial class CryptoHelper
{
    public static string EncryptPayloadFixedIterations(string plainTextString)
    {
        // Salt and IV are each 32 bytes, which equals BlockSizeBits / 8, the width the decrypt
        // side slices off for each.
        byte[] salt = GenerateRandom32Bytes();
        byte[] iv = GenerateRandom32Bytes();
        var plainText = Encoding.UTF8.GetBytes(plainTextString);
        // PBKDF2 over the passphrase and salt yields a 32-byte, 256-bit key.
        var key = new Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
        using (var symmetricKey = new RijndaelManaged())
        {
            symmetricKey.BlockSize = BlockSizeBits;
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.Padding = PaddingMode.PKCS7;
            using (var encryptor = symmetricKey.CreateEncryptor(key, iv))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainText, 0, plainText.Length);
                        // This writes the final PKCS7-padded block, so it must run before the
                        // stream is read; reading earlier would drop that block.
                        cryptoStream.FlushFinalBlock();
                        // The layout is salt (32) | IV (32) | ciphertext; a 5-byte input pads to
                        // one 32-byte block, giving 96 bytes and 128 Base64 characters.
                        var cipherTextWithSaltAndIv = salt.Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                        memoryStream.Close();
                        cryptoStream.Close();
                        return Convert.ToBase64String(cipherTextWithSaltAndIv);
                    }
                }
            }
        }
    }

    public static string DecryptEnvelope(string cipherText)
    {
        // Input that is not valid Base64 throws FormatException here.
        var allBytes = Convert.FromBase64String(cipherText);
        byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
        byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
        // BlockSizeBits / 4 is 64, which skips salt and IV together.
        byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).ToArray();
        var key = new Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
        using (var symmetricKey = new RijndaelManaged { BlockSize = BlockSizeBits, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
        using (var decryptor = symmetricKey.CreateDecryptor(key, iv))
        using (var cryptoStream = new CryptoStream(new MemoryStream(cipherBytes), decryptor, CryptoStreamMode.Read))
        using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
            return reader.ReadToEnd();
    }

    private static byte[] GenerateRandom32Bytes()
    {
        var data = new byte[32];
        new RNGCryptoServiceProvider().GetBytes(data);
        return data;
    }

    private static byte[] GenerateSalt()
    {
        var data = new byte[BlockSizeBits / 8];
        new RNGCryptoServiceProvider().GetBytes(data);
        return data;
    }

    private static byte[] GenerateSeed()
    {
        var data = new byte[BlockSizeBits / 8];
        new RNGCryptoServiceProvider().GetBytes(data);
        return data;
    }

    private static byte[] GenerateKeyMaterial()
    {
        // 1000 / 10 - 26 gives a 74-byte buffer.
        var data = new byte[DerivationIterations / 10 - 26];
        new RNGCryptoServiceProvider().GetBytes(data);
        return data;
    }

    static string passPhrase = "PASSPHRASE_PLACEHOLDER";
    private const int DerivationIterations = 1000;
    private const int BlockSizeBits = 256;
}
