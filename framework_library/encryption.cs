using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace framework_library
{
    /// <summary>
    /// Symmetric encryption of short texts (passwords, reset codes, sign-in links) with AES-256 in CBC
    /// mode. The AES key and IV are derived from the key string given to the constructor with
    /// PBKDF2 (Rfc2898DeriveBytes), so the same key string always gives the same cipher.
    /// The result is deterministic on purpose: the sign-in pages look a user up by comparing the
    /// stored encrypted password with encryptValue(typed password), which needs equal texts to encrypt
    /// to equal values. Output and input of the cipher side are Base64 text.
    /// </summary>
    public class encryption
    {
        private const int DerivationRounds = 10000;
        private static readonly ConcurrentDictionary<string, byte[]> derivedKeys = new ConcurrentDictionary<string, byte[]>();

        private readonly byte[] key = new byte[32];
        private readonly byte[] iv = new byte[16];

        public encryption(string keyString)
        {
            if (string.IsNullOrEmpty(keyString))
                throw new ArgumentException("An encryption key is required.", "keyString");
            byte[] material = derivedKeys.GetOrAdd(keyString, Derive);
            Buffer.BlockCopy(material, 0, key, 0, 32);
            Buffer.BlockCopy(material, 32, iv, 0, 16);
        }

        /// <summary>48 bytes (key and IV) from the key string; the salt is a hash of the key string itself.</summary>
        private static byte[] Derive(string keyString)
        {
            byte[] salt;
            using (SHA256 sha = SHA256.Create())
                salt = sha.ComputeHash(Encoding.UTF8.GetBytes("framework_library.encryption|" + keyString));
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(keyString, salt, DerivationRounds))
                return pbkdf2.GetBytes(48);
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }

        /// <summary>Encrypts the UTF-8 text and returns it as Base64; null counts as the empty text.</summary>
        public string encryptValue(string value)
        {
            byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    crypto.Write(plain, 0, plain.Length);
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Decrypts a Base64 text made by encryptValue with the same key string. A text that is not
        /// such a value (altered link, other key) gives the empty string.
        /// </summary>
        public string decryptData(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            try
            {
                // A '+' that came through a query string unescaped arrives as a space.
                byte[] cipher = Convert.FromBase64String(value.Trim().Replace(' ', '+'));
                using (Aes aes = CreateAes())
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (MemoryStream input = new MemoryStream(cipher))
                using (CryptoStream crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns an encrypted value taken from a URL back into its Base64 text: percent escapes that
        /// are still there are decoded, and a '+' turned into a space is restored. Base64 '+' signs
        /// are kept (unlike HttpUtility.UrlDecode, which would make them spaces).
        /// </summary>
        public string DecodeUrlString(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            string decoded = value.Trim().Replace(' ', '+');
            // A value escaped twice (e.g. %252B) is unescaped until no escape is left.
            for (int i = 0; i < 3 && decoded.IndexOf('%') >= 0; i++)
                decoded = Uri.UnescapeDataString(decoded);
            return decoded.Replace(' ', '+');
        }
    }
}
