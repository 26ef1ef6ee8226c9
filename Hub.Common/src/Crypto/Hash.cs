/*
 * Hashes a string with the algorithm named by the type argument and returns the digest as
 * lowercase hexadecimal text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Hub.Common.Crypto;

public static class Hash {
    public static string ToHash<T>(string rawData) where T : HashAlgorithm {
        return ToHash<T>(rawData, Encoding.UTF8);
    }

    public static string ToHash<T>(string rawData, Encoding encoding) where T : HashAlgorithm {
        using T hash = (T)HashAlgorithm.Create(typeof(T).ToString())!;

        byte[] hashBytes = hash.ComputeHash(encoding.GetBytes(rawData));

        StringBuilder sb = new();
        foreach (byte t in hashBytes) {
            // Each byte becomes two lowercase hex digits, so a 32-byte digest yields 64
            // characters.
            sb.Append(t.ToString("x2"));
        }

        return sb.ToString();
    }
}
