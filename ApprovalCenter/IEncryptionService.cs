/*
 * Groups keyed string encryption and decryption, password hashing and verification, Base64
 * encoding and decoding, and a second encrypt/decrypt pair taking a pass code or passphrase.
 */
namespace ApprovalCenter
{
    public interface IEncryptionService
    {
        string Encrypt(string plainValue, string key);

        string Decrypt(string encryptedValue, string key);

        string HashPassword(string password);

        /// <summary>
        /// The stored hash is the first argument and the plain password the second; swapping them
        /// compares the wrong values.
        /// </summary>
        bool VerifyHashedPassword(string hashedPassword,
            string password);

        string EncodeTo64(string key);

        string DecodeFrom64(string encodedData);
        
        string OpenSSLEncrypt(string plainText, string passCode);

        string OpenSSLDecrypt(string encrypted, string passphrase);
    }
}
