/*
 * Unit tests call the PIN library's helpers directly, without the phone: query and URL building,
 * JSON, the OpenSSL-style encryption, the e-mail check and the REST client. The encryption is
 * checked with a local decryption of OpenSSL's salted format, so the check does not go through the
 * library to read its own output. Only the REST client test needs a World, and it points the
 * library at that server through an environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using PinAuthentication;
using PinAuthentication.Encryption;
using PinAuthentication.Model.ServiceModel;
using PinAuthentication.Models;
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The rules under the PIN service calls: URL building, JSON and the encryption.</summary>
    public class PinRulesTests
    {
        [Fact]
        public void QueryStringEscapesPairsAndJoinsThemWithAmpersands()
        {
            // Spaces become %20 and & becomes %26 in keys and values alike. The pairs are joined
            // with & after a leading ?.
            var query = PinAuthentication.WebServiceMethods.ToQueryString(new Dictionary<string, string> { { "a", "1" }, { "b c", "x y&z" } });
            Assert.Equal("?a=1&b%20c=x%20y%26z", query);
            // One null value makes the whole result null rather than a partial query.
            Assert.Null(PinAuthentication.WebServiceMethods.ToQueryString(new Dictionary<string, string> { { "a", null } }));
        }

        [Fact]
        public void UrlStringFillsEscapedPlaceholdersAndLeavesUnknownOnes()
        {
            // The placeholder that has an entry is replaced by its escaped value, and {other},
            // which has none, stays literal.
            var url = PinAuthentication.WebServiceMethods.ToURLString("/User/{id}/{other}", new Dictionary<string, string> { { "id", "a b" } });
            Assert.Equal("/User/a%20b/{other}", url);
        }

        [Fact]
        public void JsonParserLeavesNullsOutAndTurnsBadJsonIntoDefault()
        {
            // Only UniqueID is set, and the null properties are left out of the JSON.
            Assert.Equal("{\"UniqueID\":\"u1\"}", JSONParser.SerialiseObject(new PinAuthentication.Model.ServiceModel.SetPinReq { UniqueID = "u1" }));
            // Malformed JSON yields null instead of an exception.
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
            // Each encryption uses a fresh random salt, so the same text and passphrase give
            // different outputs that both decrypt.
            Assert.NotEqual(first, second);
            Assert.Equal("1234", OpenSslDecrypt(first, "secret"));
            Assert.Equal("1234", OpenSslDecrypt(second, "secret"));
            // A different passphrase derives a different key and IV, so decryption fails its
            // padding check.
            Assert.ThrowsAny<CryptographicException>(() => OpenSslDecrypt(first, "other"));
        }

        [Fact]
        public void EmailCheckTakesAPlusAndLongTopLevelDomains()
        {
            // The view model gets nulls for its other two arguments, and the test calls only its
            // e-mail check.
            var register = new PinAuthentication.Views.RegisterViewModel("Registration", null, null);
            // A plus in the local part and a four-letter top-level domain pass, and an address
            // without @ fails.
            Assert.True(register.IsValidEmail("asha.rao+approvals@example.com"));
            Assert.True(register.IsValidEmail("asha.rao@example.info"));
            Assert.False(register.IsValidEmail("asha.rao"));
        }

        /// <summary>The PIN service's client used as WebServiceMethods uses it (a 30-second
        /// Timeout), twice per overload on one instance, against the replacement server. The
        /// server's address is read once per process; no other test here reads it.</summary>
        [Fact]
        public async System.Threading.Tasks.Task RestApiClientServesRepeatedCallsOnOneInstance()
        {
            using var world = new World();
            // This is set before the client's first use, so the one read in this process sees this
            // World's address.
            Environment.SetEnvironmentVariable("APPROVALCENTER_SERVER", world.Address);
            var client = new PinAuthentication.RestApiClient { Timeout = TimeSpan.FromSeconds(30) };
            var crypto = new Cryptography();
            var request = new PinAuthentication.RequestInfo
            {
                Endpoint = "/RegisterAndVerifyDevice",
                HttpMethod = PinAuthentication.HttpMethod.POST,
                RequestBody = JSONParser.SerialiseObject(new DeviceVerificationReq { DeviceID = crypto.OpenSSLEncrypt("rules-phone", PinDataModel.PublicKey), DevicePlatform = crypto.OpenSSLEncrypt("Android", PinDataModel.PublicKey) })
            };
            string id = (await client.GetServiceResponse<DeviceVerificationResp>(request)).UniqueID;
            // Registering the same device again returns the same UniqueID. The repeated call on
            // one instance must succeed and agree.
            Assert.Equal(id, (await client.GetServiceResponse<DeviceVerificationResp>(request))?.UniqueID);
            // After two sends, the subscription key header appears once, so it is not added again
            // on each call.
            Assert.Single(client.RequestResponse.RequestMessage.Headers.GetValues("Ocp-Apim-Subscription-Key"));
            // The string overload returns the raw reply, which contains the ID.
            Assert.Contains(id, await client.GetServiceResponse(request));
            Assert.Contains(id, await client.GetServiceResponse(request));
            // With the server gone, a call fails instead of reading the last reply again.
            string address = world.Address;
            world.StopServer();
            Assert.Null(await client.GetServiceResponse<DeviceVerificationResp>(request));
            world.StartServer(address);
            // The form overload sends its pairs whatever RequestBody holds; the server takes JSON only.
            var form = await client.GetServiceResponse<LoginResp>(new PinAuthentication.RequestInfo { Endpoint = "/SignIN", HttpMethod = PinAuthentication.HttpMethod.POST }, new Dictionary<string, string> { { "UniqueID", id } });
            // The server answers the form post with 415, and the typed overload still returns an
            // object carrying that status.
            Assert.Equal(HttpStatusCode.UnsupportedMediaType, form?.HttpStatusCode);
            // A download whose stream fails gives no bytes to write.
            Assert.ThrowsAny<InvalidDataException>(() => PinAuthentication.RestApiClient.ReadFully(new GZipStream(new MemoryStream(new byte[64]), CompressionMode.Decompress)));
        }

        /// <summary>OpenSSL `enc -d -aes-256-cbc -md md5`: EVP_BytesToKey with MD5, one round.</summary>
        static string OpenSslDecrypt(string base64, string passphrase)
        {
            var data = Convert.FromBase64String(base64);
            // Layout: the eight-byte ASCII marker, eight salt bytes, then the ciphertext from byte
            // 16.
            Assert.Equal("Salted__", Encoding.ASCII.GetString(data, 0, 8));
            var salt = data.Skip(8).Take(8).ToArray();
            var derived = new List<byte>();
            var block = new byte[0];
            // Each MD5 block hashes the previous block, the passphrase and the salt. Three 16-byte
            // blocks give 48 bytes, of which the first 32 are the key and the last 16 the IV.
            while (derived.Count < 48)
            {
                block = MD5.HashData(block.Concat(Encoding.UTF8.GetBytes(passphrase)).Concat(salt).ToArray());
                derived.AddRange(block);
            }
            using var aes = Aes.Create();
            aes.Key = derived.Take(32).ToArray();
            aes.IV = derived.Skip(32).Take(16).ToArray();
            // DecryptCbc strips the PKCS7 padding before the UTF-8 decoding.
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.Skip(16).ToArray(), aes.IV));
        }
    }
}
