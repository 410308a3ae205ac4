using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace CydeVo.Tests
{
    public class RSATests
    {
        // Login, refund and payment send their private values through Encrypt; the card service
        // must get the text back with its private key.
        [Fact]
        public void EncryptedTextDecryptsWithTheCardServiceKey()
        {
            string sent = new CydeVo.RSA().Encrypt("1,2,3");

            using var key = System.Security.Cryptography.RSA.Create();
            key.ImportFromPem(File.ReadAllText("private.pem"));
            byte[] plain = key.Decrypt(Convert.FromBase64String(sent), RSAEncryptionPadding.Pkcs1);
            Assert.Equal("1,2,3", Encoding.UTF8.GetString(plain));
        }
    }
}
