using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CYMERIX.TopoMap.Core.Licensing
{
    /// <summary>
    /// The integrity tag of the package manifest and its Base64 form. The tag carries the time it
    /// was made, then an HMAC-SHA256 of the fingerprint keyed by the licence's email and machine.
    /// </summary>
    internal static class D
    {
        private const int MacLength = 32;

        /// <summary>Makes the tag of <paramref name="integrity"/> for a licence and a time.</summary>
        public static byte[] A(byte[] integrity, string email, string machine, string at)
        {
            byte[] stamp = Encoding.UTF8.GetBytes(at ?? string.Empty);
            return stamp.Concat(new byte[] { 0 }).Concat(Mac(integrity, email, machine, stamp)).ToArray();
        }

        /// <summary>True when <paramref name="tag"/> was made for this fingerprint and licence.</summary>
        public static bool A(byte[] integrity, byte[] tag, string email, string machine)
        {
            int split = Array.IndexOf(tag, (byte)0);
            if (split < 0 || tag.Length - split - 1 != MacLength) return false;
            byte[] expected = Mac(integrity, email, machine, tag.Take(split).ToArray());
            // Every byte is compared, so the time taken does not tell where a mismatch lies.
            int difference = 0;
            for (int i = 0; i < MacLength; i++) difference |= expected[i] ^ tag[split + 1 + i];
            return difference == 0;
        }

        public static string A(byte[] bytes) => Convert.ToBase64String(bytes);

        public static byte[] a(string text) => Convert.FromBase64String(text);

        private static byte[] Mac(byte[] integrity, string email, string machine, byte[] stamp)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes((email ?? string.Empty) + "\n" + (machine ?? string.Empty))))
                return hmac.ComputeHash(stamp.Concat(integrity).ToArray());
        }
    }
}
