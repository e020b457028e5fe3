/*
 * Exercises BigIdCryptography, built from a key string and disposed after each test: 32-bit ids,
 * 64-bit ids and text must decrypt back to their input, string and number inputs must give the
 * same text, the Utils class of the same name must match it, and bad input or a plus sign read
 * back as a space must be handled.
 */
using System;

namespace Tests{
    public class CryptographyTests{
        [Fact]
        public void EncryptsBigIdForUrls(){
            using var crypto = new UMKBUtils.BigIdCryptography("secret");
            string text = crypto.Encrypt(123456789u);
            Assert.NotEqual("123456789", text);
            // For the same digits, the string overload must give exactly the text of the number
            // overload.
            Assert.Equal(text, crypto.Encrypt("123456789"));
            Assert.Equal(123456789u, crypto.Decrypt(text));
        }

        [Fact]
        public void EncryptsUInt64Id(){
            using var crypto = new UMKBUtils.BigIdCryptography("secret");
            string text = crypto.EncryptUInt64(12345678901234UL);
            Assert.Equal(text, crypto.EncryptUInt64("12345678901234"));
            Assert.Equal(12345678901234UL, crypto.DecryptUInt64(text));
        }

        [Fact]
        public void EncryptsText(){
            using var crypto = new UMKBUtils.BigIdCryptography("secret");
            string text = crypto.EncryptString("Единицы: km");
            Assert.NotEqual("Единицы: km", text);
            Assert.Equal("Единицы: km", crypto.DecryptString(text));
        }

        [Fact]
        public void OlderEncryptionGivesTheSameText(){
            using var older = new Utils.BigIdCryptography("secret");
            using var crypto = new UMKBUtils.BigIdCryptography("secret");
            string text = older.Encrypt(123456789u);
            Assert.Equal(crypto.Encrypt(123456789u), text);
            Assert.Equal(123456789u, older.Decrypt(text));
            // Utils.BigIdCryptography answers an empty text with 0, where the UMKBUtils class
            // throws on it.
            Assert.Equal(0u, older.Decrypt(""));
        }

        [Fact]
        public void EmptyKeyPassesIdsThroughAsDigits(){
            using var crypto = new UMKBUtils.BigIdCryptography("");
            Assert.Equal("42", crypto.Encrypt(42u));
            Assert.Equal("42", crypto.Encrypt("42"));
            Assert.Equal(42u, crypto.Decrypt("42"));
            Assert.Equal("42", crypto.EncryptUInt64(42UL));
            Assert.Equal(42UL, crypto.DecryptUInt64("42"));
            Assert.Throws<Exception>(() => crypto.Decrypt("x42"));
        }

        [Fact]
        public void BadArgumentsThrow(){
            using var crypto = new UMKBUtils.BigIdCryptography("secret");
            // Assert.Throws matches the exact type, so each failure here must raise
            // System.Exception itself, not a subclass.
            Assert.Throws<Exception>(() => crypto.Encrypt("abc"));
            Assert.Throws<Exception>(() => crypto.Decrypt(""));
            Assert.Throws<Exception>(() => crypto.EncryptUInt64("abc"));
            Assert.Throws<Exception>(() => crypto.DecryptUInt64(""));
            Assert.Throws<Exception>(() => crypto.DecryptString(""));
        }

        [Fact]
        public void DecryptsTextWhosePlusWasUrlDecodedToSpace(){
            using var crypto = new UMKBUtils.BigIdCryptography("secret");
            uint id = 0;
            string text;
            // Ids are tried upward until the text holds a '+', which form URL decoding turns into
            // a space; Decrypt must still recover the id.
            do text = crypto.Encrypt(++id); while(!text.Contains('+'));
            Assert.Equal(id, crypto.Decrypt(text.Replace('+', ' ')));
            // The search continues from the last id, which is widened to ulong when passed.
            do text = crypto.EncryptUInt64(++id); while(!text.Contains('+'));
            Assert.Equal(id, crypto.DecryptUInt64(text.Replace('+', ' ')));
        }
    }
}
