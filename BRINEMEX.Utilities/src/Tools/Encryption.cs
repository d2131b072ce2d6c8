/*
 * Performs AES encryption of strings and byte arrays, keyed either by a passphrase or by a raw
 * base64 key. The static Encryption facade holds two AesEncrypter instances. Encryption always
 * uses the current one, while decryption tries it first and, on CryptographicException, retries
 * with a LegacyAesEncrypter whose key comes from PasswordDeriveBytes. AesEncrypter derives keys
 * with PBKDF2 over a salt that GeneratePurpose builds from the phrase, caching them per phrase. It
 * writes the ciphertext, then a marker byte and the random IV, with an optional HMAC-SHA256 tag in
 * front. SetHashingKey changes the salt material, so it has to run before any text that must
 * round-trip is encrypted.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;

namespace BRINEMEX.Utilities.Tools
{
    public static class Encryption
    {
        /// <summary>
        /// GeneratePurpose reads this outer constant as the modulus for its starting byte, no
        /// matter which key size an instance uses.
        /// </summary>
        private const int encrpytionKeyLength = 256;
        private const int passwordDeriveIterations = 1000;
        /// <summary>
        /// Passed to the LegacyAesEncrypter base constructor, where it exactly meets the
        /// 250-iteration minimum.
        /// </summary>
        private const int legacyDeriveIterations = 250;
        private static readonly byte[] legacyHashBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// The default instance uses 1000 PBKDF2 iterations, a 256-bit key and HMACSHA512, so
        /// derived phrases must be between 8 and 128 characters.
        /// </summary>
        private static AesEncrypter encrypter = new AesEncrypter(legacyHashBytes, passwordDeriveIterations, encrpytionKeyLength, "HMACSHA512");
        private static AesEncrypter legacy = new LegacyAesEncrypter(legacyHashBytes);

        /// <summary>
        /// The UTF-8 bytes of key must number 16 to 112, otherwise the constructor throws
        /// FormatException before the assignment and both fields keep their previous instances.
        /// Afterwards a passphrase derives a different key than before, because the salt changes,
        /// while base64 raw keys are unaffected.
        /// </summary>
        public static void SetHashingKey(string key)
        {
            encrypter = new AesEncrypter(Encoding.UTF8.GetBytes(key), passwordDeriveIterations, encrpytionKeyLength, "HMACSHA512");
            legacy = new LegacyAesEncrypter(legacyHashBytes);
        }

        /// <summary>
        /// Uses only the current instance, and returns the base64 text of the ciphertext, marker
        /// byte and IV.
        /// </summary>
        public static string EncryptString(string input, string phrase)
        {
            return encrypter.EncryptString(input, phrase);
        }

        /// <summary>
        /// Only a CryptographicException triggers the legacy retry. A FormatException from invalid
        /// base64 input, or from an empty, too short or too long phrase, propagates without trying
        /// the legacy instance.
        /// </summary>
        public static string DecryptString(string input, string phrase)
        {
            try
            {
                return encrypter.DecryptString(input, phrase);
            }
            catch(CryptographicException)
            {
                return legacy.DecryptString(input, phrase);
            }
        }

        /// <summary>
        /// The base receives a fresh 16-byte hash array and 250 iterations. The legacy bytes given
        /// here replace the purpose block that salts and IV fallback read.
        /// </summary>
        private class LegacyAesEncrypter : AesEncrypter
        {
            private readonly bool legacyPasswords;
            protected readonly byte[] legacyBytes;

            public LegacyAesEncrypter(byte[] legacyBytes) : base(new byte[16], legacyDeriveIterations, encrpytionKeyLength, "HMACSHA256")
            {
                if(legacyBytes == null || legacyBytes.Length < 16)
                {
                    throw new FormatException("A legacy byte array of length of at least 16 bytes must be provided.");
                }
                // The reversed copy is returned by getSaltBytes. When input has no IV trailer,
                // DecryptBytesToStream uses it as the IV, and AES accepts it there only at 16
                // bytes.
                this.legacyBytes = legacyBytes.Reverse().ToArray();
                legacyPasswords = true;
            }

            protected override byte[] getSaltBytes => legacyBytes;

            /// <summary>
            /// Unlike the base method, this override has no base64 shortcut and no phrase length
            /// limits, so any non-empty phrase yields a key.
            /// </summary>
            public override byte[] DeriveKeyBytes(string phrase)
            {
                if(string.IsNullOrEmpty(phrase))
                {
                    return null;
                }

                if(!phraseBytes.TryGetValue(phrase, out byte[] resultHashBytes))
                {
                    if(legacyPasswords)
                    {
                        // With a null salt, the key depends only on the phrase and the default
                        // hash and iteration count of PasswordDeriveBytes. The 256/8 = 32 bytes
                        // fill an AES-256 key. The method returns before TryAdd, so the key is
                        // derived again on every call.
                        using(PasswordDeriveBytes deriver = new PasswordDeriveBytes(phrase, null))
                        {
                            return deriver.GetBytes(encryptionKeyLength / 8);
                        }
                    }
                    using(PasswordDeriveBytes deriver = new PasswordDeriveBytes(phrase, GetSaltBytes(phrase)) { IterationCount = derivationIterations, HashName = HashAlgorithmName.SHA256.ToString() })
                    {
                        resultHashBytes = deriver.GetBytes(encryptionKeyLength / 8);
                    }
                    phraseBytes.TryAdd(phrase, resultHashBytes);
                }

                return resultHashBytes;
            }
        }

        /// <summary>
        /// An instance fixes its key size, PBKDF2 settings, salt material and whether output
        /// carries an HMAC tag, and it caches derived keys per phrase for its lifetime.
        /// </summary>
        public class AesEncrypter
        {
            /// <summary>
            /// Matches only base64 characters with up to three trailing '='. It is used together
            /// with the EndsWith("=") and length % 4 tests to decide whether a phrase is a raw key.
            /// </summary>
            protected static Regex base64 = new Regex("^[a-zA-Z0-9\\+/]*={0,3}$");
            private const int ivLength = 16;
            /// <summary>
            /// Written between the ciphertext and the IV. DeriveVectorBytes looks for it 17 bytes
            /// from the end to decide whether an IV trailer is present.
            /// </summary>
            private const byte paddingByteChar = 129;
            protected readonly byte[] hashBytes;
            protected readonly int derivationIterations;
            /// <summary>
            /// Both caches are keyed by the phrase text and never evicted. TryAdd keeps the first
            /// value if two threads derive the same phrase at once.
            /// </summary>
            protected readonly ConcurrentDictionary<string, byte[]> phraseBytes;
            protected readonly ConcurrentDictionary<string, byte[]> authBytes;
            protected readonly bool useMAC;
            protected readonly KeyDerivationPrf pwHash = KeyDerivationPrf.HMACSHA512;
            protected readonly int encryptionKeyLength = 256;
            /// <summary>
            /// A 16-byte source block that GeneratePurpose overwrites in part to start the key
            /// salt. It also serves as the IV when input lacks a trailer.
            /// </summary>
            protected readonly byte[] saltBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }.Reverse().ToArray();
            /// <summary>
            /// A 16-byte source block for the auth-key salt, kept apart from saltBytes so that
            /// encryption and auth keys come from different salts.
            /// </summary>
            protected readonly byte[] macBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }.Reverse().ToArray();

            /// <summary>
            /// Enum.Parse throws ArgumentException if passwordHashAlg is not a KeyDerivationPrf
            /// name. The 112-byte cap on hashBytes keeps the salt, a 16-byte purpose block plus
            /// hashBytes, at no more than 128 bytes, which is 1024 bits.
            /// </summary>
            public AesEncrypter(byte[] hashBytes, int derivationIterations = 10000, int encryptionKeyLength = 256, string passwordHashAlg = "HMACSHA512", bool useMACAuth = false)
            {
                this.encryptionKeyLength = encryptionKeyLength;
                pwHash = (KeyDerivationPrf)Enum.Parse(typeof(KeyDerivationPrf), passwordHashAlg);
                this.hashBytes = hashBytes;
                this.derivationIterations = derivationIterations;
                useMAC = useMACAuth;
                phraseBytes = new ConcurrentDictionary<string, byte[]>();
                // The auth cache exists only with MAC enabled, and the string and phrase overloads
                // call DeriveAuthBytes only in that case.
                authBytes = useMACAuth ? new ConcurrentDictionary<string, byte[]>() : null;

                switch(encryptionKeyLength)
                {
                    case 128:
                    case 192:
                    case 256:
                        if(derivationIterations < 250)
                        {
                            throw new FormatException("Derivation iterations must be higher than or equal to 250.");
                        }
                        if(hashBytes == null || hashBytes.Length < 16)
                        {
                            throw new FormatException("A hash of length of at least 16 bytes must be provided in this mode.");
                        }
                        if(hashBytes.Length > 112)
                        {
                            throw new FormatException("The combined hash length with the purpose prefix should not be greater that 1024bit.");
                        }
                        break;
                    default: throw new FormatException("Supported AES encryption key sizes are 128bit, 192bit and 256bit");
                }
            }

            /// <summary>
            /// This constructor does no derivation, since the iteration count is 0 and there is no
            /// hash material. Keys must arrive as byte arrays or as base64 phrases; any other
            /// phrase makes DeriveKeyBytes throw FormatException.
            /// </summary>
            public AesEncrypter(int encryptionKeyLength = 256, bool useMACAuth = false)
            {
                this.encryptionKeyLength = encryptionKeyLength;
                useMAC = useMACAuth;
                derivationIterations = 0;

                switch(encryptionKeyLength)
                {
                    case 128:
                    case 192:
                    case 256:
                        break;
                    default: throw new FormatException("Supported AES encryption key sizes are 128bit, 192bit and 256bit");
                }
            }

            protected virtual byte[] getSaltBytes => saltBytes;
            protected virtual byte[] getMacBytes => macBytes;

            /// <summary>
            /// The auth value defaults to the phrase. With MAC on, a base64 phrase then decodes to
            /// the same bytes for both keys, and EncryptBytesToStream rejects it with
            /// CryptographicException.
            /// </summary>
            public string EncryptString(string input, string phrase, string auth = null)
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(EncryptBytes(inputBytes, phrase, auth ?? phrase));
            }

            public byte[] EncryptBytes(byte[] inputBytes, string phrase, string auth = null)
            {
                // An empty phrase derives a null key, which surfaces as the FormatException in
                // EncryptBytesToStream.
                return EncryptBytes(inputBytes, DeriveKeyBytes(phrase), useMAC ? DeriveAuthBytes(auth) : null);
            }

            public byte[] EncryptBytes(byte[] inputBytes, byte[] key, byte[] auth = null)
            {
                using(MemoryStream outStream = new MemoryStream())
                {
                    EncryptBytesToStream(inputBytes, outStream, key, auth);
                    return outStream.ToArray();
                }
            }

            /// <summary>
            /// The output is ciphertext, then one byte 129, then the 16-byte IV; with MAC, a
            /// 32-byte tag is placed in front. For example, 5 input bytes are padded to one 16-byte
            /// block, giving 33 bytes, which is 44 base64 characters, or 65 bytes with MAC.
            /// </summary>
            public void EncryptBytesToStream(byte[] inputBytes, Stream outStream, byte[] key, byte[] auth = null)
            {
                if(key == null || (useMAC && auth == null))
                {
                    throw new FormatException("A valid encryption key must be provided and a valid auth key if HMAC authentication is enabled.");
                }
                // The key size must match exactly; for example, a 32-byte key gives 32 × 8 = 256.
                if(key.Length * 8 != encryptionKeyLength)
                {
                    throw new FormatException($"Encryption key size should be {encryptionKeyLength}bit.");
                }
                if(useMAC && key.SequenceEqual(auth))
                {
                    throw new CryptographicException("Using the same encryption key and signing key is insecure and not supported.");
                }

                using(AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    // A new provider is created per call, so each encryption gets a freshly
                    // generated IV.
                    byte[] iv = aes.IV;
                    using(ICryptoTransform cy = aes.CreateEncryptor(key, iv))
                    {
                        using(MemoryStream tempOut = new MemoryStream())
                        {
                            // With MAC, output is buffered because the tag must precede the data
                            // yet can only be computed after it is complete.
                            Stream workStream = useMAC ? tempOut : outStream;
                            // Disposing the CryptoStream also disposes workStream, so without MAC
                            // the caller's outStream is closed on return. EncryptBytes still works
                            // because MemoryStream.ToArray reads a closed stream.
                            using(CryptoStream encStream = new CryptoStream(workStream, cy, CryptoStreamMode.Write))
                            {
                                encStream.Write(inputBytes, 0, inputBytes.Length);
                                // Flushing writes the padded final block now, so the marker and IV
                                // that follow land after all the ciphertext.
                                encStream.FlushFinalBlock();
                                workStream.WriteByte(paddingByteChar);
                                workStream.Write(iv, 0, iv.Length);

                                if(useMAC)
                                {
                                    // The tag covers the ciphertext, marker and IV together.
                                    // Writing starts at position 0, so outStream must be seekable.
                                    byte[] encBytes = ReadAllBytes(workStream);
                                    byte[] hmac = GetHMAC(encBytes, auth);
                                    outStream.Seek(0, SeekOrigin.Begin);
                                    outStream.Write(hmac, 0, hmac.Length);
                                    outStream.Write(encBytes, 0, encBytes.Length);
                                }
                            }


                        }
                    }
                }

            }

            /// <summary>
            /// For a MemoryStream the whole buffer is returned, whatever its position; any other
            /// stream is copied from its current position.
            /// </summary>
            public static byte[] ReadAllBytes(Stream instream)
            {
                if(instream is MemoryStream)
                {
                    return ((MemoryStream)instream).ToArray();
                }

                using(MemoryStream ms = new MemoryStream())
                {
                    instream.CopyTo(ms);
                    return ms.ToArray();
                }
            }

            public string DecryptString(string input, string phrase, string auth = null)
            {
                // Convert.FromBase64String throws FormatException on malformed input, before any
                // key is derived.
                byte[] inputBytes = Convert.FromBase64String(input);
                byte[] outBytes = DecryptBytes(inputBytes, phrase, auth ?? phrase);
                return Encoding.UTF8.GetString(outBytes, 0, outBytes.Length);
            }

            public byte[] DecryptBytes(byte[] inputBytes, string phrase, string auth = null)
            {
                return DecryptBytes(inputBytes, DeriveKeyBytes(phrase), useMAC ? DeriveAuthBytes(auth) : null);
            }

            public byte[] DecryptBytes(byte[] inputBytes, byte[] key, byte[] auth = null)
            {
                using(MemoryStream outStream = new MemoryStream())
                {
                    DecryptBytesToStream(inputBytes, outStream, key, auth);
                    return outStream.ToArray();
                }
            }

            /// <summary>
            /// Mirrors EncryptBytesToStream: the same key checks run first, then the optional tag
            /// check, the IV lookup and the decryption of the middle region.
            /// </summary>
            public void DecryptBytesToStream(byte[] inputBytes, Stream outStream, byte[] key, byte[] auth = null)
            {

                if(key == null || (useMAC && auth == null))
                {
                    throw new FormatException("A valid encryption key must be provided and a valid auth key if HMAC authentication is enabled.");
                }
                if(key.Length * 8 != encryptionKeyLength)
                {
                    throw new FormatException($"Encryption kry size should be {encryptionKeyLength}bit.");
                }
                if(useMAC && key.SequenceEqual(auth))
                {
                    throw new CryptographicException("Using the same encryption key and signing key is insecure and not supported.");
                }

                using(AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    int hmacLength = 0;

                    // The tag is the first 32 bytes and is recomputed over everything after them.
                    // Differences are ORed across all 32 bytes without stopping early, and any
                    // mismatch throws CryptographicException.
                    if(useMAC)
                    {
                        hmacLength = 32;
                        byte[] hmac = GetHMAC(inputBytes, auth, hmacLength, inputBytes.Length - hmacLength);
                        int diffBytes = 0;
                        for(int i = 0; i < hmacLength; i++)
                        {
                            diffBytes |= (inputBytes[i] ^ hmac[i]);
                        }

                        if(diffBytes != 0)
                        {
                            throw new CryptographicException("Validation of MAC failed due to modification or key mistmatch.");
                        }
                    }

                    // The result of DeriveVectorBytes decides both the IV and how many trailing
                    // bytes to exclude from the ciphertext.
                    byte[] iv = DeriveVectorBytes(inputBytes, out int vectorLength);

                    try
                    {
                        using(ICryptoTransform cy = aes.CreateDecryptor(key, iv))
                        {
                            // Reads only the ciphertext: it skips the tag and excludes the marker
                            // and IV. For example, a 65-byte MAC input gives offset 32 and count
                            // 65 − 32 − 17 = 16.
                            using(MemoryStream writeStream = new MemoryStream(inputBytes, hmacLength, inputBytes.Length - hmacLength - vectorLength))
                            {
                                using(CryptoStream decStream = new CryptoStream(writeStream, cy, CryptoStreamMode.Read))
                                {
                                    decStream.CopyTo(outStream);
                                }
                            }
                        }
                    }
                    catch(Exception)
                    {
                        // Every decryption failure, such as a wrong key that causes a padding
                        // error, becomes CryptographicException, which is the exception that makes
                        // Encryption.DecryptString retry with the legacy instance.
                        throw new CryptographicException("Decryption failed.");
                    }
                }
            }

            /// <summary>
            /// HMACSHA256 produces a 32-byte tag, which matches the hmacLength that
            /// DecryptBytesToStream expects.
            /// </summary>
            protected byte[] GetHMAC(byte[] input, byte[] key, int offset = 0, int? length = null)
            {
                using(HMACSHA256 hmac = new HMACSHA256(key))
                {
                    return hmac.ComputeHash(input, offset, length ?? input.Length);
                }
            }

            /// <summary>
            /// A trailer is recognised when the input is longer than 16 bytes and holds 129 at
            /// Length − 17. For example, with 33 bytes the marker sits at index 16 and the IV is
            /// bytes 17 to 32. Without a trailer, the IV is getSaltBytes and nothing is excluded.
            /// </summary>
            protected byte[] DeriveVectorBytes(byte[] inputBytes, out int vectorLength)
            {
                if(inputBytes.Length > ivLength && inputBytes[inputBytes.Length - ivLength - 1] == paddingByteChar)
                {
                    vectorLength = ivLength + 1;
                    byte[] ivBytes = new byte[ivLength];
                    Buffer.BlockCopy(inputBytes, inputBytes.Length - ivLength, ivBytes, 0, ivLength);
                    return ivBytes;
                }

                vectorLength = 0;
                return getSaltBytes;
            }

            /// <summary>
            /// A phrase that looks like padded base64 is used as raw key bytes. A 32-byte key
            /// encodes to 44 characters ending in one '=' and a 16-byte key to 24 ending in '=='. A
            /// 24-byte key encodes without padding, so it is treated as a passphrase.
            /// </summary>
            public virtual byte[] DeriveKeyBytes(string phrase)
            {
                if(string.IsNullOrEmpty(phrase))
                {
                    return null;
                }

                if(phrase.EndsWith("=") && phrase.Length % 4 == 0 && base64.IsMatch(phrase))
                {
                    return Convert.FromBase64String(phrase);
                }

                if(derivationIterations == 0)
                {
                    throw new FormatException("Derivation of the key byte[] from the phrase is not supported in this mode.");
                }
                if(phrase.Length < 8)
                {
                    throw new FormatException("The phrase used to generate the key must be at least 8 characters.");
                }
                // Because && binds tighter than ||, the check reads as two conditions: a limit of
                // 128 characters under HMACSHA512 and 64 under any other PRF.
                if(pwHash == KeyDerivationPrf.HMACSHA512 && phrase.Length > 128 || pwHash != KeyDerivationPrf.HMACSHA512 && phrase.Length > 64)
                {
                    throw new FormatException("The phrase used to generate the key must be less that the hash algorithm block size.");
                }

                if(!phraseBytes.TryGetValue(phrase, out byte[] resultHashBytes))
                {
                    // The output length is the key size in bytes, for example 256 / 8 = 32.
                    resultHashBytes = KeyDerivation.Pbkdf2(phrase, GetSaltBytes(phrase), pwHash, derivationIterations, encryptionKeyLength / 8);
                    phraseBytes.TryAdd(phrase, resultHashBytes);
                }

                return resultHashBytes;
            }

            /// <summary>
            /// Applies the same base64 shortcut and phrase limits as DeriveKeyBytes but has no
            /// iteration check. It always yields 32 bytes, using its own cache and a salt from
            /// GetAuthSaltBytes.
            /// </summary>
            public virtual byte[] DeriveAuthBytes(string phrase)
            {
                if(string.IsNullOrEmpty(phrase))
                {
                    return null;
                }

                if(phrase.EndsWith("=") && phrase.Length % 4 == 0 && base64.IsMatch(phrase))
                {
                    return Convert.FromBase64String(phrase);
                }

                if(phrase.Length < 8)
                {
                    throw new FormatException("The phrase used to generate the key must be at least 8 characters.");
                }
                if(pwHash == KeyDerivationPrf.HMACSHA512 && phrase.Length > 128 || pwHash != KeyDerivationPrf.HMACSHA512 && phrase.Length > 64)
                {
                    throw new FormatException("The phrase used to generate the key must be less that the hash algorithm block size.");
                }

                if(!authBytes.TryGetValue(phrase, out byte[] resultHashBytes))
                {
                    resultHashBytes = KeyDerivation.Pbkdf2(phrase, GetAuthSaltBytes(phrase), pwHash, derivationIterations, 32);
                    authBytes.TryAdd(phrase, resultHashBytes);
                }

                return resultHashBytes;
            }

            /// <summary>
            /// The key salt is the 16-byte purpose block followed by hashBytes, 32 to 128 bytes in
            /// all. The auth salt uses macBytes and reversed hashBytes, so the two salts differ for
            /// the same phrase.
            /// </summary>
            protected byte[] GetSaltBytes(string phrase) => GeneratePurpose(getSaltBytes, phrase).Concat(hashBytes).ToArray();
            protected byte[] GetAuthSaltBytes(string phrase) => GeneratePurpose(getMacBytes, phrase).Concat(hashBytes.Reverse().ToArray()).ToArray();
            /// <summary>
            /// Copies the source block, then writes every second running byte sum of the reversed
            /// phrase bytes, starting at index sum % 10. For example, "abcdefgh" has sum 804, index
            /// 4 and start 36; stepping through h, g, f, e, d, c, b, a writes 243, 190, 133 and 72
            /// to bytes 4 to 7.
            /// </summary>
            protected byte[] GeneratePurpose(byte[] source, string phrase)
            {
                int purposeLength = 4;
                int saltLength = source.Length;
                byte[] result = new byte[saltLength];
                Buffer.BlockCopy(source, 0, result, 0, saltLength);

                byte[] purposeBytes = Encoding.UTF8.GetBytes(phrase);
                int purposeSum = purposeBytes.Select(b => (int)b).Sum();
                int index = purposeSum % 10;
                // With the 16-byte blocks used here, index is at most 9, so the four writes stay
                // in range and this reset never triggers.
                if(index + purposeLength > saltLength)
                {
                    index = 0;    //Just reset at zero if it goes beyond the size of the byte[]
                }

                int i = 0;
                // The byte additions below wrap modulo 256, which is how 345 becomes 89 in the
                // worked example.
                byte ch = (byte)(purposeSum % encrpytionKeyLength);

                // The loop stops after 8 phrase bytes, so at most 4 bytes are overwritten. A
                // phrase of n bytes writes floor(min(n, 8) / 2) of them.
                foreach(byte pb in purposeBytes.Reverse())
                {
                    ch += pb;
                    if((++i) % 2 == 0)
                    {
                        result[index++] = ch;
                    }
                    if(i == purposeLength * 2)
                    {
                        break;
                    }
                }

                return result;
            }
        }
    }
}
