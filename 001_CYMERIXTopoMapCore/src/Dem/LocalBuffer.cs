using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using BitMiracle.LibTiff.Classic;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// TiffStream over a whole tile downloaded into memory, for servers whose tiles are read in
    /// full rather than by byte ranges (<see cref="RemoteDemStream"/>).
    /// </summary>
    internal sealed class LocalBuffer : TiffStream
    {
        private readonly byte[] _data;
        private long _position;
        private Action<long> _progress;

        private LocalBuffer(byte[] data, Exception error)
        {
            _data = data;
            Error = error;
        }

        /// <summary>
        /// Why the download stopped early; the bytes received until then are still readable.
        /// </summary>
        public Exception Error { get; }

        public long Length => _data.Length;

        /// <summary>
        /// Downloads the tile at <paramref name="uri"/>. Returns null for a tile the server does
        /// not have (404); another failed status throws.
        /// </summary>
        public static LocalBuffer Fetch(HttpClient http, Uri uri, string name, CancellationToken cancellationToken)
        {
            using (HttpResponseMessage response = http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).GetAwaiter().GetResult())
            {
                if (response.StatusCode == HttpStatusCode.NotFound) return null;
                if (!response.IsSuccessStatusCode)
                    throw new OpenTopographyException(OpenTopographyErrorKind.ServerError,
                        name + ": HTTP " + (int)response.StatusCode + " " + Path.GetFileName(uri.AbsolutePath), (int)response.StatusCode, null);

                var received = new MemoryStream();
                Exception error = null;
                try
                {
                    using (Stream body = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                    {
                        var chunk = new byte[81920];
                        int count;
                        while ((count = body.ReadAsync(chunk, 0, chunk.Length, cancellationToken).GetAwaiter().GetResult()) > 0)
                            received.Write(chunk, 0, count);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is HttpRequestException || ex is OperationCanceledException)
                {
                    error = ex;
                }
                return new LocalBuffer(received.ToArray(), error);
            }
        }

        /// <summary>Receives the count of bytes the reader has consumed so far.</summary>
        public void SetProgressHandler(Action<long> progress) => _progress = progress;

        /// <summary>The whole file is in memory already, so the reader's ranges need no fetching.</summary>
        public void PrefetchRanges(IReadOnlyList<KeyValuePair<long, long>> ranges)
        {
        }

        public override int Read(object clientData, byte[] buffer, int offset, int count)
        {
            int done = (int)Math.Max(0, Math.Min(count, _data.Length - _position));
            if (done > 0) Buffer.BlockCopy(_data, (int)_position, buffer, offset, done);
            _position += done;
            _progress?.Invoke(_position);
            return done;
        }

        public override void Write(object clientData, byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException(Strings.Get("err.readonlystream"));
        }

        public override long Seek(object clientData, long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin: _position = offset; break;
                case SeekOrigin.Current: _position += offset; break;
                case SeekOrigin.End: _position = _data.Length + offset; break;
            }
            return _position;
        }

        public override long Size(object clientData) => _data.Length;

        public override void Close(object clientData)
        {
        }
    }
}
