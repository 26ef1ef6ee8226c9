/*
 * Checks Hash.ToHash with SHA256 against fixed hex digests, once with default text encoding and
 * once with a given one.
 */
using System.Security.Cryptography;
using System.Text;
using Hub.Common.Crypto;
using Xunit;

namespace Tests;

public class HashTests
{
    [Fact]
    public void ToHashGivesLowercaseHexDigestOfUtf8Text()
    {
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hash.ToHash<SHA256>("abc"));
    }

    [Fact]
    public void ToHashUsesTheGivenEncoding()
    {
        // Same text and algorithm as the first test but a different expected digest, so the
        // encoding changes the bytes hashed.
        Assert.Equal("13e228567e8249fce53337f25d7970de3bd68ab2653424c7b8f9fd05e33caedf",
            Hash.ToHash<SHA256>("abc", Encoding.Unicode));
    }
}
