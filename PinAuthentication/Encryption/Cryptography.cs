/*
 * Produces the Base64 text that SetPinViewModel sends as the PIN. Each call makes a fresh salt,
 * derives a 48-byte key-and-IV block from the passphrase and salt, and runs AES-256-CBC over the
 * UTF-8 plaintext. Nothing is kept between calls, so one instance can serve any number of them.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PinAuthentication.Encryption
{
    /// <summary>
    /// Encrypts as OpenSSL's `enc -aes-256-cbc -md md5` does: key and IV from the passphrase and
    /// a random salt (EVP_BytesToKey, MD5, one round), and Base64 of "Salted__" + salt + cipher.
    /// </summary>
    public class Cryptography
    {
        public string OpenSSLEncrypt(string plainText, string passphrase)
        {
            // Eight random bytes per call, so encrypting the same PIN twice gives different
            // output.
            byte[] salt = new byte[8];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            byte[] pass = Encoding.UTF8.GetBytes(passphrase);
            byte[] keyAndIv = new byte[48];
            byte[] block = new byte[0];
            using (var md5 = MD5.Create())
            {
                // Each round hashes the previous 16-byte digest, then the passphrase, then the
                // salt. Three rounds fill the 48 bytes: bytes 0–31 become the key and 32–47 the
                // IV. The loop adds block.Length after the body has replaced block, so filled goes
                // 0, 16, 32, 48.
                for (int filled = 0; filled < keyAndIv.Length; filled += block.Length)
                {
                    byte[] input = new byte[block.Length + pass.Length + salt.Length];
                    Buffer.BlockCopy(block, 0, input, 0, block.Length);
                    Buffer.BlockCopy(pass, 0, input, block.Length, pass.Length);
                    Buffer.BlockCopy(salt, 0, input, block.Length + pass.Length, salt.Length);
                    block = md5.ComputeHash(input);
                    Buffer.BlockCopy(block, 0, keyAndIv, filled, Math.Min(block.Length, keyAndIv.Length - filled));
                }
            }
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = new ArraySegment<byte>(keyAndIv, 0, 32).ToArray();
                aes.IV = new ArraySegment<byte>(keyAndIv, 32, 16).ToArray();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                // PKCS7 always adds padding, so a 4-digit PIN gives one 16-byte cipher block, 32
                // bytes in all after the 16-byte header, and 44 Base64 characters.
                byte[] output = new byte[16 + cipher.Length];
                Buffer.BlockCopy(Encoding.ASCII.GetBytes("Salted__"), 0, output, 0, 8);
                Buffer.BlockCopy(salt, 0, output, 8, 8);
                Buffer.BlockCopy(cipher, 0, output, 16, cipher.Length);
                return Convert.ToBase64String(output);
            }
        }
    }
}
