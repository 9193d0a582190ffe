using System;
using System.Security.Cryptography;
using System.Text;

namespace CrazyPoints_ForClient
{
    /// <summary>
    /// Encodes one text field of the protocol with AES and Base64, and decodes it again; the app
    /// and its backend share the key.
    /// </summary>
    public class DataSecurityClass
    {
        static readonly byte[] Key = Encoding.UTF8.GetBytes("CrazyPoints-Client-Protocol-Key!");
        static readonly byte[] IV = Encoding.UTF8.GetBytes("CrazyPoints-IV16");

        public string Encr(string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public string Decr(string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
