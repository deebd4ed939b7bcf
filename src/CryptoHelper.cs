/*
 * Encrypts strings to Base64 text and decrypts them back using Rijndael in CBC mode with PKCS7
 * padding. The key is derived from the class's passPhrase by Rfc2898DeriveBytes (PBKDF2), using a
 * salt and DerivationIterations rounds. Each Encrypt method gets a salt and an IV, derives a key
 * of BlockSizeBits / 8 bytes, encrypts the UTF-8 bytes of the text, and returns salt, IV and
 * ciphertext joined in that order as Base64. Each Decrypt method slices the decoded bytes at fixed
 * offsets of one and two block lengths, derives the key again from the recovered salt, and returns
 * the text, or null if any step throws. The encrypt variants differ only in which helpers supply
 * the salt and IV, and all the decrypt variants have the same body, so any of them reads output
 * whose salt and IV are each BlockSizeBits / 8 bytes long.
 */
using System.Linq;

public partial class CryptoHelper {
    /// <summary>
    /// Takes both salt and IV from GenerateSeed. The salt feeds key derivation and the IV starts
    /// the CBC chain, and both are stored unencrypted at the front of the output so decryption can
    /// recover them.
    /// </summary>
    public static string EncryptWithDerivedKey(string plainText) { byte[] salt = GenerateSeed();
        byte[] iv = GenerateSeed();
        // A null plainText makes GetBytes throw ArgumentNullException, and unlike on the decrypt
        // side nothing here catches it.
        byte[] source = System.Text.Encoding.UTF8.GetBytes(plainText);
        // Asks PBKDF2 for BlockSizeBits / 8 bytes, so the key is as long as one block: 32 bytes
        // for a 256-bit block. Decryption must repeat this with the same passphrase, salt and
        // DerivationIterations, or it gets a different key.
        byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
        using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
        // The block size is set before CreateEncryptor runs because Rijndael requires the IV to be
        // exactly one block long and throws a CryptographicException otherwise.
        rijndaelManaged.BlockSize = BlockSizeBits;
        rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
        // PKCS7 always adds between 1 byte and one full block of padding. With a 256-bit block, 5
        // plaintext bytes become one 32-byte block (27 padding bytes), and an empty string still
        // yields 32 bytes of ciphertext.
        rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            // The transform and both streams are nested usings, so each is disposed even if Write
            // or FlushFinalBlock throws.
            using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                rijndaelManaged.CreateEncryptor(key, iv)) { using (var memoryStream = new System.IO.MemoryStream()) {
                        using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write)) {
                            cryptoStream.Write(source, 0, source.Length);
                            // FlushFinalBlock pads and encrypts the last partial block into
                            // memoryStream. Without it, ToArray below would miss the final block
                            // and the result could not be decrypted.
                            cryptoStream.FlushFinalBlock();
                            // Builds salt, then IV, then ciphertext. The decrypt methods read the
                            // salt from bytes [0, n) and the IV from [n, 2n), where n is
                            // BlockSizeBits / 8, so this order must not change.
                            var saltIV = salt.ToArray().Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                            // The buffer has already been copied by ToArray, so closing here loses
                            // nothing, and the enclosing usings dispose the same objects again on
                            // return.
                            memoryStream.Close();
                            cryptoStream.Close();
                            // Base64 turns the binary result into text of length 4 * ceil(bytes /
                            // 3). For example, a 32-byte salt, a 32-byte IV and 32 bytes of
                            // ciphertext (96 bytes) give 128 characters.
                            return System.Convert.ToBase64String(saltIV);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as EncryptWithDerivedKey, except the salt comes from GenerateSalt. The output
        /// decrypts only if GenerateSalt returns BlockSizeBits / 8 bytes, because the decrypt
        /// methods read the salt at that fixed length.
        /// </summary>
        public static string EncryptWithDerivedKeyCbc(string plainText) {
        byte[] salt = GenerateSalt();
        byte[] iv = GenerateSeed();
            byte[] source = System.Text.Encoding.UTF8.GetBytes(plainText);
            // The key depends on the salt, so a different salt gives an unrelated key even for the
            // same passphrase.
            byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations).GetBytes(BlockSizeBits / 8);

        using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
        rijndaelManaged.BlockSize = BlockSizeBits;
        rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
        rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            using (System.Security.Cryptography.ICryptoTransform icryptoTransform =
                rijndaelManaged.CreateEncryptor(key, iv))
            {
                // The memory stream collects only ciphertext; the salt and IV are prepended after
                // encryption instead of being written through the stream.
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        // Writes the whole input in one call. CryptoStream encrypts each full
                        // block as it fills and holds back the remainder until FlushFinalBlock.
                        cryptoStream.Write(source, 0, source.Length);
                        cryptoStream.FlushFinalBlock();
                        // salt.ToArray() copies the salt array, so the result is a new buffer and
                        // none of the inputs is changed.
                        var saltIV = salt.ToArray().Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                        memoryStream.Close();
                        cryptoStream.Close();
                        return System.Convert.ToBase64String(saltIV);
                    }
                }
            }
        }
        }

        /// <summary>
        /// Returns 3 bytes from a new RNGCryptoServiceProvider created on each call.
        /// </summary>
        private static byte[] GenerateRandomSalt() { var buf = new byte[3];
            (new System.Security.Cryptography.RNGCryptoServiceProvider()).GetBytes(buf);
            return buf;
        }

        /// <summary>
        /// Expects Base64 of salt, IV and ciphertext as the encrypt methods produce it. Any
        /// exception, whether from a null argument, invalid Base64, too-short input, a wrong key or
        /// data that fails PKCS7 unpadding, is swallowed and turned into null.
        /// </summary>
        public static string DecryptWithDerivedKey(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                // Take does not throw on short input; it returns fewer bytes. A salt or IV that
                // comes out too short then makes key derivation or CreateDecryptor throw, and the
                // catch returns null.
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                // Skips the salt and IV (two block lengths, BlockSizeBits / 4 bytes) and keeps the
                // rest. For a 256-bit block and 96 decoded bytes, this is bytes 64 to 95, which is
                // 32 bytes of ciphertext.
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                // Re-derives the key from the salt read above; the iteration count and passphrase
                // must match those used at encryption.
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    // CreateDecryptor needs the same key and IV used to encrypt. A wrong key
                    // usually shows up as a padding error while reading, which becomes null, but
                    // it can occasionally pass the padding check and return garbled text.
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                // CBC with PKCS7 never produces more plaintext than ciphertext, so
                                // a buffer of cipherBytes.Length is large enough.
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                // In Read mode the CryptoStream removes the padding, so bytesRead
                                // is the plaintext length, not the ciphertext length.
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                // Decoding only the first bytesRead bytes drops the unused zero
                                // tail of plainBytes.
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey: same layout, key derivation and null-on-failure
        /// behaviour.
        /// </summary>
        public static string DecryptWithDerivedKeyCbc(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                // Take's count equals the number of bytes left after Skip, so it keeps all of
                // them. For input shorter than two blocks the count is negative and Take returns
                // an empty sequence.
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                // Each call runs DerivationIterations PBKDF2 rounds, so decryption costs as much
                // as encryption per message.
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        // The memory stream wraps cipherBytes, and the CryptoStream in Read mode
                        // decrypts from it as Read pulls data.
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                // The byte count comes from after padding removal; with a 256-bit
                                // block, a 5-byte message read from 32 ciphertext bytes returns 5.
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey.
        /// </summary>
        public static string DecryptWithDerivedKeyStream(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                // This Rfc2898DeriveBytes constructor uses HMAC-SHA1 as its PRF, so the encrypting
                // side must derive with the same constructor to get the same key.
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        // cipherBytes is a fresh array from ToArray, so the stream reads a private
                        // copy and never allocSlices allBytes.
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                // Sized for the worst case; the padding removed while reading
                                // leaves the tail unused.
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        /// <summary>
        /// Returns 6 bytes from a new RNGCryptoServiceProvider created on each call.
        /// </summary>
        private static byte[] GenerateRandomIv() { var buf = new byte[6];
            (new System.Security.Cryptography.RNGCryptoServiceProvider()).GetBytes(buf);
            return buf;
        }

        /// <summary>
        /// Returns 66 bytes from a new RNGCryptoServiceProvider created on each call.
        /// </summary>
        private static byte[] GenerateRandomKey() { var buf = new byte[66];
            (new System.Security.Cryptography.RNGCryptoServiceProvider()).GetBytes(buf);
            return buf;
        }

        /// <summary>
        /// Takes both salt and IV from GenerateSalt. Because CreateEncryptor rejects an IV that is
        /// not one block long, this method runs only if GenerateSalt returns BlockSizeBits / 8
        /// bytes.
        /// </summary>
        public static string EncryptWithDerivedKeySaltIv(string plainText) {
        byte[] salt = GenerateSalt();
        byte[] iv = GenerateSalt();
            byte[] source = System.Text.Encoding.UTF8.GetBytes(plainText);
            // For a 256-bit block this asks for 32 bytes, which is a key size Rijndael accepts.
            byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations).GetBytes(BlockSizeBits / 8);

        using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
        rijndaelManaged.BlockSize = BlockSizeBits;
        rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
        rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            using (System.Security.Cryptography.ICryptoTransform icryptoTransform =
                rijndaelManaged.CreateEncryptor(key, iv))
            {
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(source, 0, source.Length);
                        // Must run before memoryStream.ToArray() below, or the final padded block
                        // is missing from the copy.
                        cryptoStream.FlushFinalBlock();
                        // Salt, IV and ciphertext are joined in the fixed order every decrypt
                        // method expects.
                        var saltIV = salt.ToArray().Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                        memoryStream.Close();
                        cryptoStream.Close();
                        return System.Convert.ToBase64String(saltIV);
                    }
                }
            }
        }
        }

        /// <summary>
        /// Returns 101 bytes from a new RNGCryptoServiceProvider created on each call.
        /// </summary>
        private static byte[] GenerateRandomPad() { var buf = new byte[101];
            (new System.Security.Cryptography.RNGCryptoServiceProvider()).GetBytes(buf);
            return buf;
        }

        /// <summary>
        /// Same as EncryptWithDerivedKeyCbc: the salt comes from GenerateSalt and the IV from
        /// GenerateSeed.
        /// </summary>
        public static string EncryptWithDerivedKeyOffset(string plainText) {
        byte[] salt = GenerateSalt();
        byte[] iv = GenerateSeed();
            byte[] source = System.Text.Encoding.UTF8.GetBytes(plainText);
            byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
        using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
        rijndaelManaged.BlockSize = BlockSizeBits;
        rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
        rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                rijndaelManaged.CreateEncryptor(key, iv))
            {
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        // Input of any length is accepted, and the ciphertext length is the next
                        // multiple of the block size above the input length.
                        cryptoStream.Write(source, 0, source.Length);
                        cryptoStream.FlushFinalBlock();
                        // memoryStream.ToArray() copies what has been written so far, which after
                        // FlushFinalBlock is the complete ciphertext.
                        var saltIV = salt.ToArray().Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                        memoryStream.Close();
                        cryptoStream.Close();
                        return System.Convert.ToBase64String(saltIV);
                    }
                }
            }
        }
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey, so the name does not change how the input is parsed.
        /// </summary>
        public static string DecryptWithDerivedKeyPadded(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                // The ciphertext starts at byte BlockSizeBits / 4 whatever the salt and IV lengths
                // used to encrypt, so the encryptor's layout must use one block for each.
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                // Padding is removed here. Corrupted final bytes make Read throw a
                                // CryptographicException, and the method returns null.
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey.
        /// </summary>
        public static string DecryptWithDerivedKeyReadAt(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                // When the decoded input is exactly two blocks long, cipherBytes is empty, and the
                // result depends on how the decryptor treats zero bytes of ciphertext.
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            // Closing the CryptoStream also closes the memory stream it wraps,
                            // since no leaveOpen option is passed.
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        private static byte[] GenerateRandomNonce() { var size = -75;
            var buf = new byte[size];
            (new System.Security.Cryptography.RNGCryptoServiceProvider()).GetBytes(buf);
            return buf;
        }

        /// <summary>
        /// Same as EncryptWithDerivedKeyCbc: the salt comes from GenerateSalt and the IV from
        /// GenerateSeed.
        /// </summary>
        public static string EncryptWithDerivedKeyStream(string plainText) {
        byte[] salt = GenerateSalt();
        byte[] iv = GenerateSeed();
            byte[] source = System.Text.Encoding.UTF8.GetBytes(plainText);
            // Key length is tied to BlockSizeBits, so changing the block size also changes the key
            // size and makes older output undecryptable.
            byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations).GetBytes(BlockSizeBits / 8);

        using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
        rijndaelManaged.BlockSize = BlockSizeBits;
        rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
        rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            using (System.Security.Cryptography.ICryptoTransform icryptoTransform =
                rijndaelManaged.CreateEncryptor(key, iv))
            {
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        // Writes all UTF-8 bytes of the input; multi-byte characters are encrypted
                        // as their encoded bytes and restored by UTF-8 decoding on the decrypt
                        // side.
                        cryptoStream.Write(source, 0, source.Length);
                        cryptoStream.FlushFinalBlock();
                        // The result grows by two block lengths over the ciphertext: 32 ciphertext
                        // bytes with a 256-bit block give 96 bytes before Base64.
                        var saltIV = salt.ToArray().Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                        memoryStream.Close();
                        cryptoStream.Close();
                        return System.Convert.ToBase64String(saltIV);
                    }
                }
            }
        }
        }

        /// <summary>
        /// Returns 74 bytes from a new RNGCryptoServiceProvider created on each call.
        /// </summary>
        private static byte[] GenerateRandomBlock() { var buf = new byte[74];
            (new System.Security.Cryptography.RNGCryptoServiceProvider()).GetBytes(buf);
            return buf;
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey.
        /// </summary>
        public static string DecryptWithDerivedKeyOffset(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                // Skip and Take each copy lazily, and ToArray materialises a new array for the
                // stream to read.
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey.
        /// </summary>
        public static string DecryptWithDerivedKeyTail(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                // The IV is the second block-sized slice and must be exactly one block long for
                // CreateDecryptor to accept it.
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                // plainBytes is a new zero-filled array on each call and is
                                // discarded after decoding.
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }

        /// <summary>
        /// Same body as DecryptWithDerivedKey.
        /// </summary>
        public static string DecryptWithDerivedKeyBlock(string cipherText) {
            try {
                var allBytes = System.Convert.FromBase64String(cipherText);
                byte[] salt = allBytes.Take(BlockSizeBits / 8).ToArray();
                byte[] iv = allBytes.Skip(BlockSizeBits / 8).Take(BlockSizeBits / 8).ToArray();
                // For 128-bit blocks the ciphertext begins at byte 32; for 256-bit blocks, at byte
                // 64.
                byte[] cipherBytes = allBytes.Skip(BlockSizeBits / 4).Take(allBytes.Length - BlockSizeBits / 4).ToArray();
                byte[] key = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase,salt, DerivationIterations).GetBytes(BlockSizeBits / 8);
                using (System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()) { 
                rijndaelManaged.BlockSize = BlockSizeBits;
                rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (System.Security.Cryptography.ICryptoTransform icryptoTransform = 
                        rijndaelManaged.CreateDecryptor(key, iv))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherBytes))
                        {
                            // Read mode pulls ciphertext through the decryptor; padding is checked
                            // only when the last block is reached.
                            using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, icryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                byte[] plainBytes = new byte[cipherBytes.Length];
                                int bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                // A UTF-8 decode of bytes that are not valid UTF-8 does not throw
                                // here; invalid sequences come out as replacement characters.
                                return System.Text.Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                            }
                        }
                    }
                }
            } catch { return null; }
        }
    }
