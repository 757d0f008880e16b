/*
 * Serves a remote GeoTIFF to LibTiff as a seekable stream by fetching byte ranges over HTTP.
 * TryOpen requests the first 64 KiB block, which also reads the total file size from
 * Content-Range, and returns the stream only if the server answers with a partial response.
 * Downloaded bytes are cached as 64 KiB blocks, keyed by block index, under _blocksLock. Read
 * fills missing blocks synchronously through EnsureRange, while Prefetch fetches many blocks up
 * front as merged runs, at most four requests at once. Read errors are recorded in TaskFailure and
 * reported to LibTiff as a zero-byte read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BitMiracle.LibTiff.Classic;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// TiffStream backed by HTTP range requests with block cache and prefetch of missing blocks.
    /// </summary>
    internal sealed class RemoteDemStream : TiffStream
    {
        /// <summary>
        /// A block index is the byte offset divided by this size; for example, byte 200000 falls in
        /// block 3, which covers bytes 196608–262143.
        /// </summary>
        private const int BlockSize = 64 * 1024;
        private const int PrefetchParallelism = 4;

        private readonly HttpClient _client;
        private readonly Uri _uri;
        private readonly string _userAgent;
        private readonly CancellationToken _cancellationToken;
        private readonly Dictionary<long, byte[]> _blocks = new Dictionary<long, byte[]>();
        private readonly object _blocksLock = new object();
        private long _position;
        private long _size;
        private long _contentLength;
        private Action<long> _progressCallback;
        private Exception _taskFailure;

        /// <summary>
        /// This is static and writable, so one value applies to every instance.
        /// </summary>
        internal static TimeSpan RetryDelay = TimeSpan.FromSeconds(2);

        private RemoteDemStream(HttpClient client, Uri uri, string userAgent, CancellationToken cancellationToken)
        {
            _client = client;
            _uri = uri;
            _userAgent = userAgent;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// The size stays 0 until a response starting at byte 0 reports a length, and with size 0
        /// every Read returns nothing.
        /// </summary>
        public long TotalSize { get { return _size; } private set { _size = value; } }

        public long ContentLength { get { return Interlocked.Read(ref _contentLength); } }

        public Action<long> ProgressCallback { get { return _progressCallback; } set { _progressCallback = value; } }

        public Exception TaskFailure { get { return _taskFailure; } }

        /// <summary>Probes server for range support and reads the first block. Returns null when ranges are unsupported.</summary>
        public static RemoteDemStream TryOpen(HttpClient client, Uri uri, string userAgent, CancellationToken cancellationToken)
        {
            var stream = new RemoteDemStream(client, uri, userAgent, cancellationToken);
            // The call blocks on the async fetch. requireRangeSupport turns a 200 reply into null
            // instead of an exception.
            byte[] firstBlock = stream.GetBlock(0, BlockSize - 1, expectPartial: true, requireRangeSupport: true).GetAwaiter().GetResult();
            if (firstBlock == null) return null;
            stream.StoreBlock(0, firstBlock);
            return stream;
        }

        /// <summary>Downloads the byte ranges the reader will need, BlockSize at a time, several in parallel.</summary>
        public void Prefetch(IEnumerable<KeyValuePair<long, long>> byteRanges)
        {
            var needed = new SortedSet<long>();
            lock (_blocksLock)
            {
                foreach (KeyValuePair<long, long> range in byteRanges)
                {
                    // A range is (offset, length). For example, offset 60000 with length 10000
                    // spans blocks 0 through 69999/65536 = 1; ranges with a length of zero or less
                    // are skipped.
                    if (range.Value <= 0) continue;
                    for (long block = range.Key / BlockSize; block <= (range.Key + range.Value - 1) / BlockSize; block++)
                        if (!_blocks.ContainsKey(block)) needed.Add(block);
                }
            }

            // Gap 2 lets a run bridge up to two indexes that are not needed, trading a little
            // extra download for fewer requests. For example, {1,2,5,9} gives runs (1,5) and
            // (9,9). StoreBlock keeps any copies already cached.
            List<KeyValuePair<long, long>> runs = MergeRuns(needed, gap: 2);
            using (var gate = new SemaphoreSlim(PrefetchParallelism))
                Task.WaitAll(runs.Select(run => FetchRunAsync(run, gate)).ToArray());
        }

        private async Task FetchRunAsync(KeyValuePair<long, long> run, SemaphoreSlim gate)
        {
            await gate.WaitAsync(_cancellationToken).ConfigureAwait(false);
            try
            {
                long firstByte = run.Key * BlockSize;
                // The last byte is clamped to the file size so the final block isn't
                // over-requested; with size 100000, run (1,1) asks for 65536–99999.
                long lastByte = (Math.Min(Size(null), (run.Value + 1) * BlockSize) - 1);
                byte[] bytes = await GetBlock(firstByte, lastByte, expectPartial: false).ConfigureAwait(false);
                StoreBlock(firstByte, bytes);
            }
            finally
            {
                gate.Release();
            }
        }

        public override int Read(object clientData, byte[] buffer, int offset, int count)
        {
            // Once a failure is recorded, every later read returns 0, which LibTiff sees as end of
            // data.
            if (TaskFailure != null || _position >= Size(null) || count <= 0) return 0;
            try
            {
                // The count is trimmed to the bytes left in the file, so the cast cannot exceed
                // the caller's int count.
                count = (int)Math.Min(count, Size(null) - _position);
                EnsureRange(_position, count);
                int done = 0;
                // EnsureRange has just cached every block in the span, and nothing in this class
                // removes blocks, so the dictionary lookups below succeed.
                lock (_blocksLock)
                {
                    while (done < count)
                    {
                        long position = _position + done;
                        byte[] block = _blocks[position / BlockSize];
                        int offsetInBlock = (int)(position % BlockSize);
                        // Limiting the step by block.Length covers the file's last block, which
                        // may be shorter than BlockSize.
                        int step = Math.Min(count - done, block.Length - offsetInBlock);
                        Buffer.BlockCopy(block, offsetInBlock, buffer, offset + done, step);
                        done += step;
                    }
                }
                _position += done;
                return done;
            }
            catch (Exception ex)
            {
                var aggregate = ex as AggregateException;
                // An AggregateException with exactly one inner exception is unwrapped, so
                // TaskFailure holds the underlying error.
                _taskFailure = aggregate != null && aggregate.InnerExceptions.Count == 1 ? aggregate.InnerException : ex;
                return 0;
            }
        }

        public override void Write(object clientData, byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException(Strings.Get("err.readonlystream"));
        }

        /// <summary>
        /// No bounds are checked here; a position at or past the end makes Read return 0.
        /// </summary>
        public override long Seek(object clientData, long offset, System.IO.SeekOrigin origin)
        {
            switch (origin)
            {
                case System.IO.SeekOrigin.Begin: _position = offset; break;
                case System.IO.SeekOrigin.Current: _position += offset; break;
                case System.IO.SeekOrigin.End: _position = Size(null) + offset; break;
            }
            return _position;
        }

        public override long Size(object clientData)
        {
            return _size;
        }

        public override void Close(object clientData)
        {
        }

        private void EnsureRange(long offset, int count)
        {
            var needed = new SortedSet<long>();
            lock (_blocksLock)
                for (long block = offset / BlockSize; block <= (offset + count - 1) / BlockSize; block++)
                    if (!_blocks.ContainsKey(block)) needed.Add(block);
            // Gap 0 merges only strictly consecutive missing blocks, so a read never downloads a
            // block it already has.
            foreach (KeyValuePair<long, long> run in MergeRuns(needed, gap: 0))
            {
                long firstByte = run.Key * BlockSize;
                long lastByte = (Math.Min(Size(null), (run.Value + 1) * BlockSize) - 1);
                StoreBlock(firstByte, GetBlock(firstByte, lastByte, expectPartial: false).GetAwaiter().GetResult());
            }
        }

        /// <summary>
        /// Callers pass ascending block indexes (both use a SortedSet), and the result is inclusive
        /// (first, last) pairs. With gap 0, {3,4,6} gives (3,4) and (6,6).
        /// </summary>
        internal static List<KeyValuePair<long, long>> MergeRuns(IEnumerable<long> blocks, int gap)
        {
            var runs = new List<KeyValuePair<long, long>>();
            long first = -1;
            long last = -1;
            foreach (long block in blocks)
            {
                // block - last - 1 counts the indexes skipped between the previous block and this
                // one.
                if (first >= 0 && block - last - 1 <= gap) { last = block; continue; }
                if (first >= 0) runs.Add(new KeyValuePair<long, long>(first, last));
                first = last = block;
            }
            if (first >= 0) runs.Add(new KeyValuePair<long, long>(first, last));
            return runs;
        }

        private void StoreBlock(long firstByte, byte[] bytes)
        {
            lock (_blocksLock)
            {
                // A multi-block response is split into per-block arrays, and the last array may be
                // short. A block already cached is left as it is, so overlapping runs never
                // replace existing data.
                for (int i = 0; i < bytes.Length; i += BlockSize)
                {
                    long block = (firstByte + i) / BlockSize;
                    if (_blocks.ContainsKey(block)) continue;
                    byte[] copy = new byte[Math.Min(BlockSize, bytes.Length - i)];
                    Buffer.BlockCopy(bytes, i, copy, 0, copy.Length);
                    _blocks[block] = copy;
                }
            }
        }

        private async Task<byte[]> GetBlock(long firstByte, long lastByte, bool expectPartial, bool requireRangeSupport = false)
        {
            Exception lastError = null;
            // Each fetch gets three attempts. Non-success statuses, HttpRequestException and
            // TaskCanceledException wait RetryDelay and retry; any other exception escapes at
            // once.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, _uri))
                    {
                        request.Headers.UserAgent.ParseAdd(_userAgent);
                        request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(firstByte, lastByte);
                        using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancellationToken).ConfigureAwait(false))
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                lastError = new WebException(string.Format(Strings.Get("err.urlstatus"), ShortUrl(), (int)response.StatusCode));
                                if (attempt < 2) await Task.Delay(RetryDelay, _cancellationToken).ConfigureAwait(false);
                                continue;
                            }
                            // A 200 means the server ignored the Range header and is sending the
                            // whole file. For the probe this yields null; otherwise it throws, and
                            // this WebException is not retried.
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                if (requireRangeSupport) return null;
                                throw new WebException(string.Format(Strings.Get("err.norange"), ShortUrl()));
                            }
                            byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            // Only a response starting at byte 0 sets the size, so in practice the
                            // TryOpen probe establishes TotalSize.
                            if (firstByte == 0 && response.Content.Headers.ContentRange != null && response.Content.Headers.ContentRange.HasLength)
                            {
                                Interlocked.Exchange(ref _contentLength, response.Content.Headers.ContentRange.Length.Value);
                                _size = response.Content.Headers.ContentRange.Length.Value;
                            }
                            // The callback gets the end offset of this response, not a running
                            // total. With parallel prefetch, these values can arrive out of order.
                            if (_progressCallback != null) _progressCallback(firstByte + bytes.Length);
                            return bytes;
                        }
                    }
                }
                catch (HttpRequestException ex) { lastError = ex; }
                catch (TaskCanceledException ex) { lastError = ex; }
                if (attempt < 2) await Task.Delay(RetryDelay, _cancellationToken).ConfigureAwait(false);
            }
            // After the third failed attempt, the last recorded error is thrown.
            throw lastError ?? new WebException(Strings.Get("err.download"));
        }

        private string ShortUrl()
        {
            // Only the file name of the URL path goes into error messages.
            return System.IO.Path.GetFileName(_uri.AbsolutePath);
        }
    }
}
