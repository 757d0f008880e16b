/*
 * Round-trips an update manifest through UpdateFeed.Sign and Read with a freshly made P-256 key
 * pair. It then checks that Read refuses a manifest with one changed byte, a feed checked against
 * the built-in key, a manifest for another product and one whose version does not parse. It also
 * checks that Sign itself refuses such a version. Envelope builds the JSON feed directly, so
 * manifests that Sign would reject can still be signed and passed to Read.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using CYMERIX.TopoMap.Core.Updates;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class UpdateFeedTests
    {
        [Fact]
        public void SignedManifestReadsBackAndAnAlteredOrForeignOneIsRefused()
        {
            ECParameters key;
            using (ECDsa ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256))
                key = ecdsa.ExportParameters(true);
            // The public point X and Y and the private scalar D are passed as base64 strings, the
            // form Sign and Read take.
            string x = Convert.ToBase64String(key.Q.X), y = Convert.ToBase64String(key.Q.Y), d = Convert.ToBase64String(key.D);
            UpdateManifest Manifest(string product, string version) => new UpdateManifest
            {
                Product = product, Version = version, Url = UpdateFeed.BaseUrl + "TopoMap-" + version + ".zip", Sha256 = "ab12", Size = 1234, Notes = new[] { "Faster contours" },
            };
            // A feed signed over the manifest bytes as given, bypassing Sign's own checks.
            string Envelope(byte[] bytes, byte[] signature) =>
                "{\"manifest\":\"" + Convert.ToBase64String(bytes) + "\",\"signature\":\"" + Convert.ToBase64String(signature) + "\"}";

            string feed = UpdateFeed.Sign(Manifest("TopoMap", "2.3.4"), x, y, d);
            UpdateManifest read = UpdateFeed.Read(feed, x, y);

            Assert.Equal(("TopoMap", "2.3.4", UpdateFeed.BaseUrl + "TopoMap-2.3.4.zip", "ab12", 1234L), (read.Product, read.Version, read.Url, read.Sha256, read.Size));
            Assert.Equal(new[] { "Faster contours" }, read.Notes);
            // "2.3.4" counts as newer than "2.3".
            Assert.True(UpdateFeed.IsNewer(read.Version, "2.3"));

            // The same manifest, signed over its raw bytes, must read back to the same version as
            // the feed from Sign.
            byte[] bytes = UpdateFeed.ToBytes(Manifest("TopoMap", "2.3.4"));
            byte[] signature = ManifestSignature.Sign(bytes, x, y, d);
            Assert.Equal(read.Version, UpdateFeed.Read(Envelope(bytes, signature), x, y).Version);
            byte[] changed = (byte[])bytes.Clone();
            // Offset 4 reaches the last character of "2.3.4", so the signature no longer matches
            // the bytes.
            changed[Encoding.UTF8.GetString(bytes).IndexOf("2.3.4", StringComparison.Ordinal) + 4]++; // version 2.3.5
            Assert.Throws<UpdateException>(() => UpdateFeed.Read(Envelope(changed, signature), x, y));
            Assert.Throws<UpdateException>(() => UpdateFeed.Read(feed)); // not the product's own key

            // A correctly signed manifest for another product is still refused.
            Assert.Throws<UpdateException>(() => UpdateFeed.Read(UpdateFeed.Sign(Manifest("OtherApp", "2.3.4"), x, y, d), x, y));
            byte[] badVersion = UpdateFeed.ToBytes(Manifest("TopoMap", "2.x"));
            Assert.Throws<UpdateException>(() => UpdateFeed.Read(Envelope(badVersion, ManifestSignature.Sign(badVersion, x, y, d)), x, y));
            Assert.Throws<ArgumentException>(() => UpdateFeed.Sign(Manifest("TopoMap", "2.x"), x, y, d));
        }
    }
}
