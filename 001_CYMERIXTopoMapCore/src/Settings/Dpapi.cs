/*
 * Encrypts and decrypts strings with Windows DPAPI through P/Invoke into crypt32, scoped to the
 * current Windows user. Protect turns UTF-8 text into a Base64 blob, and Unprotect reverses it.
 * Both go through Transform, which pins the input and the fixed entropy bytes, calls the native
 * function, copies the output and frees the native buffer. Both sides must use the same entropy,
 * so changing it makes earlier blobs unreadable.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace CYMERIX.TopoMap.Core.Settings
{
    /// <summary>
    /// Cifrado de los secretos guardados con DPAPI, ligado al usuario de Windows.
    /// </summary>
    public static class Dpapi
    {
        /// <summary>
        /// <c>CRYPTPROTECT_UI_FORBIDDEN</c>: el cifrado jamás debe pedir interacción porque es un proceso sin interfaz de usuario.
        /// </summary>
        private const int UiForbidden = 1;

        /// <summary>
        /// Extra entropy is passed to both calls. A blob protected with different entropy bytes
        /// fails to decrypt, and Unprotect turns that failure into null.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(Strings.Default.EntropyText());

        /// <summary>
        /// Mirrors the native DATA_BLOB, a byte count followed by a pointer, so the field order
        /// must stay as it is under sequential layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DataBlob
        {
            public int Size;
            public IntPtr Data;
        }

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CryptProtectData(ref DataBlob dataIn, string description, ref DataBlob entropy, IntPtr reserved, IntPtr prompt, int flags, ref DataBlob dataOut);

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CryptUnprotectData(ref DataBlob dataIn, IntPtr description, ref DataBlob entropy, IntPtr reserved, IntPtr prompt, int flags, ref DataBlob dataOut);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr memory);

        public static string Protect(string plainText)
        {
            // Null or empty input yields null rather than an encrypted empty value, so
            // Unprotect(Protect("")) returns null.
            if (string.IsNullOrEmpty(plainText)) return null;
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(plainText), true));
        }

        public static string Unprotect(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;

            try
            {
                // Bad Base64 throws FormatException, and a DPAPI failure throws Win32Exception
                // from Transform; the catch below handles both.
                return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(base64), false));
            }
            catch (Exception e) when (e is FormatException || e is Win32Exception)
            {
// Un blob de otro perfil/máquina no se puede leer: mejor no tener secreto que tener uno
// corrupto.
                return null;
            }
        }

        private static byte[] Transform(byte[] data, bool protect)
        {
            DataBlob input = default;
            DataBlob entropy = default;
            DataBlob output = default;

            // Pinning keeps the garbage collector from moving the arrays while native code reads
            // them through these addresses.
            GCHandle dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            GCHandle entropyHandle = GCHandle.Alloc(Entropy, GCHandleType.Pinned);

            try
            {
                input.Size = data.Length;
                input.Data = dataHandle.AddrOfPinnedObject();

                entropy.Size = Entropy.Length;
                entropy.Data = entropyHandle.AddrOfPinnedObject();

                if (!(protect ? CryptProtectData(ref input, Strings.Default.ProtectDescription(), ref entropy, IntPtr.Zero, IntPtr.Zero, UiForbidden, ref output) : CryptUnprotectData(ref input, IntPtr.Zero, ref entropy, IntPtr.Zero, IntPtr.Zero, UiForbidden, ref output)))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                byte[] result = new byte[output.Size];
                Marshal.Copy(output.Data, result, 0, output.Size);
                return result;
            }
            finally
            {
                dataHandle.Free();
                entropyHandle.Free();
                // DPAPI allocates the output buffer, so it must be released with LocalFree once
                // copied. The check skips this when a failed call left the pointer zero.
                if (output.Data != IntPtr.Zero) LocalFree(output.Data);
            }
        }
    }
}
