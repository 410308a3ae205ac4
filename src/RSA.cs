using System;
using System.Security.Cryptography;
using System.Text;

namespace CydeVo
{
    /// <summary>
    /// Encrypts the values the program sends privately with the card service's public key.
    /// </summary>
    public class RSA
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>kQigWkGcYz0RYIkwnyTxvW3JzSUGsErGowJ81X3CzLZXjiOcXce8FJcsyzcrwyEss5+eOjTIYqfYUGZ83ZQDIMTK4Wqqh2Qo8JkoK5BxT6LCGxtuvnKa2PlgSbu497iMQqSkmJZhwvx0BOTJGuxSN2UfdE17hkvAst/yqtX+GBkvQH/tmk6YNQjqWFhn9GYM2jJV6GW2iQagKKNVkwh6FjKRJuLOvpIxssRNGHMvX1EFfbNfOjPEthcBkvWMXU3H2OZHhsxJ8mHnyNN1UIpaLE7ZqaTQsSItpl1Twrey/sunyuRDPhPFd8pbZXmpO0+isj++i9zLJZauBvkjubnREw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// The Base64 of the UTF-8 text, encrypted with PKCS#1 v1.5 padding.
        /// </summary>
        public string Encrypt(string text)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PublicKey);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }
    }
}
