/*
 * Turns numeric ids and text into reversible Base64 tokens with AES, and back again. The
 * constructor derives one key and IV from a passphrase. Each Encrypt method turns its input into
 * bytes, pushes them through a CryptoStream into a MemoryStream and Base64-encodes the result.
 * Each matching Decrypt method runs the same pipe with the decryptor and rebuilds the value from
 * the bytes. Because the IV is fixed for a given passphrase, the same input always produces the
 * same token. With a null or empty passphrase no Aes object exists, and the methods pass values
 * through as decimal text or unchanged strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace UMKBUtils{
    public class BigIdCryptography : IDisposable{
        /// <summary>
        /// Null means passthrough mode. Every method checks it before touching the cipher, and
        /// Dispose is the only place it is released.
        /// </summary>
        private readonly Aes Encryptor;

        public BigIdCryptography(string key){
            if(string.IsNullOrEmpty(key)){
                Encryptor = null;
            }else{
                Encryptor = Aes.Create();
                using Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key, new byte[]{0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d});
                // Successive GetBytes calls read on through one derived stream: the key is the
                // first 32 bytes (AES-256) and the IV the next 16. Reordering these calls, or
                // changing the passphrase or salt, makes existing tokens undecryptable.
                Encryptor.Key = pdb.GetBytes(32);
                Encryptor.IV = pdb.GetBytes(16);
            }
        }
        public string Encrypt(uint bigid)
        {
            if(Encryptor == null) return bigid.ToString();
            // BitConverter uses the machine's byte order and Decrypt reads it back the same way,
            // so a token decodes to the same id only on machines of the same endianness.
            byte[] bytes = BitConverter.GetBytes(bigid);
            string Answer = null;
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // Disposing the CryptoStream flushes the final padded block, so msEncrypt must be
                // read only after this using block closes. The 4 bytes of a uint pad to one
                // 16-byte block, which gives a 24-character token.
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(bytes, 0, bytes.Length);
                }
                Answer = Convert.ToBase64String(msEncrypt.ToArray(), Base64FormattingOptions.None);
            }
            return Answer;
        }
        public string Encrypt(string bigid){
            // Parsing comes before the passthrough check, so a non-numeric string throws even
            // without a key. uint.TryParse accepts surrounding whitespace and a leading sign, so
            // in passthrough "+007" comes back unchanged, while with a key it encrypts as 7.
            if(uint.TryParse(bigid, out uint bId)){
                if(Encryptor == null) return bigid;
                byte[] bytes = BitConverter.GetBytes(bId);
                string Answer = null;
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(bytes, 0, bytes.Length);
                    }
                    Answer = Convert.ToBase64String(msEncrypt.ToArray(), Base64FormattingOptions.None);
                }
                return Answer;
            }else{
                throw new Exception("Error of parsing BigId");
            }
        }
        /// <summary>
        /// Returns the uint behind a token from Encrypt, or without a key simply parses the decimal
        /// text. A token from EncryptUInt64 also decrypts here, but only its first 4 bytes are
        /// read.
        /// </summary>
        public uint Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new Exception("The argument to decrypt is null ar empty");
            if(Encryptor == null){
            if(uint.TryParse(cipherText, out uint bId)){
                    return bId;
                }else{
                    throw new Exception("The argument to decrypt is invalid");
                }
            }
            // Base64 never contains spaces, so spaces are turned back into '+', the character that
            // URL form decoding turns into a space.
            cipherText = cipherText.Replace(" ", "+");
            uint Answer = 0;  
            // FromBase64String throws FormatException on malformed text. A wrong key or altered
            // token usually fails the padding check when the CryptoStream below is disposed, and
            // that throws a CryptographicException.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (MemoryStream msDecrypt = new MemoryStream()){
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, Encryptor.CreateDecryptor(), CryptoStreamMode.Write)){
                    csDecrypt.Write(cipherBytes, 0, cipherBytes.Length);
                }
                // ToUInt32 needs at least 4 decrypted bytes and throws otherwise, for example on a
                // token that EncryptString made from an empty string.
                Answer = BitConverter.ToUInt32(msDecrypt.ToArray(), 0);
            }
            return Answer;
        }

        /// <summary>
        /// Uses the same pipeline for 8-byte ids. 8 bytes still fit in one 16-byte block, so these
        /// tokens are also 24 characters and cannot be told from uint tokens by length.
        /// </summary>
        public string EncryptUInt64(ulong bigid)
        {
            if(Encryptor == null) return bigid.ToString();
            byte[] bytes = BitConverter.GetBytes(bigid);
            string Answer = null;
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(bytes, 0, bytes.Length);
                }
                Answer = Convert.ToBase64String(msEncrypt.ToArray(), Base64FormattingOptions.None);
            }
            return Answer;
        }
        public string EncryptUInt64(string bigid){
            if(ulong.TryParse(bigid, out ulong bId)){
                if(Encryptor == null) return bigid;
                byte[] bytes = BitConverter.GetBytes(bId);
                string Answer = null;
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(bytes, 0, bytes.Length);
                    }
                    Answer = Convert.ToBase64String(msEncrypt.ToArray(), Base64FormattingOptions.None);
                }
                return Answer;
            }else{
                throw new Exception("Error of parsing BigId");
            }
        }
        public ulong DecryptUInt64(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new Exception("The argument to decrypt is null ar empty");
            if(Encryptor == null){
            if(ulong.TryParse(cipherText, out ulong bId)){
                    return bId;
                }else{
                    throw new Exception("The argument to decrypt is invalid");
                }
            }
            cipherText = cipherText.Replace(" ", "+");
            ulong Answer = 0;  
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (MemoryStream msDecrypt = new MemoryStream()){
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, Encryptor.CreateDecryptor(), CryptoStreamMode.Write)){
                    csDecrypt.Write(cipherBytes, 0, cipherBytes.Length);
                }
                // A uint token gives back only 4 bytes, and ToUInt64 throws on it.
                Answer = BitConverter.ToUInt64(msDecrypt.ToArray(), 0);
            }
            return Answer;
        }

        public string EncryptString(string text){
            // In passthrough the text is returned as is, even when it is null. With a key, a null
            // text throws in GetBytes, and an empty one still produces a full padding block.
            if(Encryptor == null) return text;
            byte[] array;
            string Answer = null;
            array = System.Text.Encoding.UTF8.GetBytes(text);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(array, 0, array.Length);
                }
                Answer = Convert.ToBase64String(msEncrypt.ToArray(), Base64FormattingOptions.None);
            }
            return Answer;
        }

        public string DecryptString(string cipherText){
            // The passthrough check runs before the empty check, so without a key null and empty
            // strings come back unchanged, while with a key they throw. Spaces are not mapped back
            // to '+' here as they are in Decrypt.
            if(Encryptor == null) return cipherText;
            if (string.IsNullOrEmpty(cipherText)) throw new Exception("The argument to decrypt is null ar empty");
            byte[] array = Convert.FromBase64String(cipherText);
            string result;
            using (MemoryStream msDecrypt = new MemoryStream()){
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, Encryptor.CreateDecryptor(), CryptoStreamMode.Write)){
                    csDecrypt.Write(array, 0, array.Length);
                }
                result = System.Text.Encoding.UTF8.GetString(msDecrypt.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Releases the Aes instance held in Encryptor. Passthrough instances have nothing to
        /// release.
        /// </summary>
        public void Dispose(){
            if(Encryptor != null) Encryptor.Dispose();
        }

    }
}
