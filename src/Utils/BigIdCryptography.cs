/*
 * Turns a 32-bit id into a short Base64 token and back with AES. The key and IV both come from the
 * caller's key string. The same id and key string always give the same token, which any instance
 * built from that key string can decode.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    public class BigIdCryptography : IDisposable
    {
        private Aes Encryptor;
        public BigIdCryptography(string key)
        {
            Encryptor = Aes.Create();
            var pdb = new Rfc2898DeriveBytes(key, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            // The key and IV are read from one derivation stream: the first 32 bytes become the
            // key and the next 16 the IV.
            Encryptor.Key = pdb.GetBytes(32);
            Encryptor.IV = pdb.GetBytes(16);
        }
        public string Encrypt(uint bigid)
        {
            byte[] bigidbs = BitConverter.GetBytes(bigid);
            string result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bigidbs, 0, bigidbs.Length);
                }
                // Disposing the CryptoStream first writes the padded final block. The 4 input
                // bytes pad to one 16-byte block, which encodes to 24 characters.
                result = Convert.ToBase64String(ms.ToArray());
            }
            return result;
        }
        public uint Decrypt(string cipherText)
        {
            if (String.IsNullOrEmpty(cipherText))
                return 0;
            // Turns spaces back into '+', as URL form decoding turns '+' into a space.
            cipherText = cipherText.Replace(" ", "+");
            uint result = 0;
            byte[] cipherbs = Convert.FromBase64String(cipherText);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, Encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherbs, 0, cipherbs.Length);
                }
                // Reads only the first 4 decrypted bytes; fewer than 4 makes BitConverter throw.
                result = BitConverter.ToUInt32(ms.ToArray(), 0);
            }
            return result;
        }
        
        public void Dispose()
        {
            Encryptor.Dispose();
        }
    }
}
