using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PinAuthentication;
using PinAuthentication.Encryption;
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The rules under the PIN service calls: URL building, JSON and the encryption.</summary>
    public class PinRulesTests
    {
        [Fact]
        public void QueryStringEscapesPairsAndJoinsThemWithAmpersands()
        {
            var query = PinAuthentication.WebServiceMethods.ToQueryString(new Dictionary<string, string> { { "a", "1" }, { "b c", "x y&z" } });
            Assert.Equal("?a=1&b%20c=x%20y%26z", query);
            Assert.Null(PinAuthentication.WebServiceMethods.ToQueryString(new Dictionary<string, string> { { "a", null } }));
        }

        [Fact]
        public void UrlStringFillsEscapedPlaceholdersAndLeavesUnknownOnes()
        {
            var url = PinAuthentication.WebServiceMethods.ToURLString("/User/{id}/{other}", new Dictionary<string, string> { { "id", "a b" } });
            Assert.Equal("/User/a%20b/{other}", url);
        }

        [Fact]
        public void JsonParserLeavesNullsOutAndTurnsBadJsonIntoDefault()
        {
            Assert.Equal("{\"UniqueID\":\"u1\"}", JSONParser.SerialiseObject(new PinAuthentication.Model.ServiceModel.SetPinReq { UniqueID = "u1" }));
            Assert.Null(JSONParser.DeserialiseObject<PinAuthentication.Model.ServiceModel.LoginResp>("{not json"));
            var resp = JSONParser.DeserialiseObject<PinAuthentication.Model.ServiceModel.LoginResp>("{\"IsValidPin\":true,\"Token\":\"t\"}");
            Assert.True(resp.IsValidPin);
            Assert.Equal("t", resp.Token);
        }

        [Fact]
        public void OpenSslEncryptReadsBackWithTheSamePassphraseAndIsSaltedEachTime()
        {
            var crypto = new Cryptography();
            var first = crypto.OpenSSLEncrypt("1234", "secret");
            var second = crypto.OpenSSLEncrypt("1234", "secret");
            Assert.NotEqual(first, second);
            Assert.Equal("1234", OpenSslDecrypt(first, "secret"));
            Assert.Equal("1234", OpenSslDecrypt(second, "secret"));
            Assert.ThrowsAny<CryptographicException>(() => OpenSslDecrypt(first, "other"));
        }

        /// <summary>OpenSSL `enc -d -aes-256-cbc -md md5`: EVP_BytesToKey with MD5, one round.</summary>
        static string OpenSslDecrypt(string base64, string passphrase)
        {
            var data = Convert.FromBase64String(base64);
            Assert.Equal("Salted__", Encoding.ASCII.GetString(data, 0, 8));
            var salt = data.Skip(8).Take(8).ToArray();
            var derived = new List<byte>();
            var block = new byte[0];
            while (derived.Count < 48)
            {
                block = MD5.HashData(block.Concat(Encoding.UTF8.GetBytes(passphrase)).Concat(salt).ToArray());
                derived.AddRange(block);
            }
            using var aes = Aes.Create();
            aes.Key = derived.Take(32).ToArray();
            aes.IV = derived.Skip(32).Take(16).ToArray();
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.Skip(16).ToArray(), aes.IV));
        }
    }
}
