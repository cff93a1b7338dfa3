/*
 * Pins SignatureHandler.GetSignature to a known value for a fixed set of arguments. It also checks
 * that empty-string arguments are skipped and leave the signature unchanged.
 */
using Clients.Method.Handlers;
using Xunit;

namespace Clients.Tests
{
    public class SignatureHandlerTests
    {
        // base64 от шестнадцатеричной записи MD5 строки "1100643test"
        private const string Expected = "YmU4ZmMyNjhkNjA5NmQ3Zjk2YTFhOWEwM2I1MGJhZWU=";

        [Fact]
        public void GetSignature_EncodesMd5HexOfJoinedValues()
        {
            Assert.Equal(Expected, SignatureHandler.GetSignature(1, 100, 643, "test"));
        }

        [Fact]
        public void GetSignature_LeavesOutEmptyValues()
        {
            Assert.Equal(Expected, SignatureHandler.GetSignature(1, string.Empty, 100, 643, "", "test"));
        }
    }
}
