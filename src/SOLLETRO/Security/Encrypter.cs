using System;
using System.Security.Cryptography;
using System.Text;

namespace SOLLETRO.Security
{
    /// <summary>
    /// AES-GCM with a key fixed in the code. The text is Base64 of nonce, tag and cipher text, so
    /// Decrypt recognizes its own output: any other text gives a FormatException.
    /// </summary>
    public static class Encrypter
    {
        private const int NONCE_SIZE = 12;

        private const int TAG_SIZE = 16;

        private static readonly byte[] KEY = SHA256.HashData(Encoding.UTF8.GetBytes("SOLLETRO.Security.Encrypter"));

        public static string Encrypt(string text)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] data = new byte[NONCE_SIZE + TAG_SIZE + plain.Length];
            Span<byte> nonce = data.AsSpan(0, NONCE_SIZE);
            RandomNumberGenerator.Fill(nonce);
            using (AesGcm aes = new AesGcm(KEY, TAG_SIZE))
            {
                aes.Encrypt(nonce, plain, data.AsSpan(NONCE_SIZE + TAG_SIZE), data.AsSpan(NONCE_SIZE, TAG_SIZE));
            }
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Throws FormatException on text that Encrypt did not write.
        /// </summary>
        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            if (data.Length < NONCE_SIZE + TAG_SIZE)
            {
                throw new FormatException("Not an encrypted text.");
            }
            byte[] plain = new byte[data.Length - NONCE_SIZE - TAG_SIZE];
            try
            {
                using (AesGcm aes = new AesGcm(KEY, TAG_SIZE))
                {
                    aes.Decrypt(data.AsSpan(0, NONCE_SIZE), data.AsSpan(NONCE_SIZE + TAG_SIZE), data.AsSpan(NONCE_SIZE, TAG_SIZE), plain);
                }
            }
            catch (CryptographicException e)
            {
                throw new FormatException("Not an encrypted text.", e);
            }
            return Encoding.UTF8.GetString(plain);
        }
    }
}
