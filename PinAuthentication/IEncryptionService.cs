namespace PinAuthentication
{
    /// <summary>
    /// Encrypt and Decrypt take the same key, and OpenSSLEncrypt and OpenSSLDecrypt take the same
    /// passphrase, so each pair must be given matching keys to round-trip a value.
    /// </summary>
    public interface IEncryptionService
    {
        // Provides Encryption
        string Encrypt(string plainValue, string key);

        // Provides Decryption
        string Decrypt(string encryptedValue, string key);

        // Hashing Algorithm
        string HashPassword(string password);

        /// <summary>
        /// Returns true when the plain password matches a hash produced by HashPassword.
        /// </summary>
        bool VerifyHashedPassword(string hashedPassword, string password);   // Match two passwords

        // Encodes Data into Base64 format
        string EncodeTo64(string key);

        // Decodes Base64 format Data
        string DecodeFrom64(string encodedData);

        //To Encrypt
        string OpenSSLEncrypt(string plainText, string passCode);

        //To Decrypt
        string OpenSSLDecrypt(string encrypted, string passphrase);

    }
}
