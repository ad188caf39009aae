/*
 * These are xUnit integration tests that run MinioStorageManager against a live MinIO server
 * configured through environment variables. Each test round-trips a fixed five-byte payload
 * through write, read, existence check or delete. xUnit creates a new class instance for every
 * test, so each one gets its own manager and a fresh GUID id. That keeps objects from different
 * tests apart in the shared bucket.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

using Minio.Exceptions;
using Xunit;

namespace Privivio.Storage.Minio.Tests
{
    public class TestStorageInfo : MinioStorageInfo
    {
        public TestStorageInfo(string bucket) : base(new MinioContext(), bucket)
        {
        }
    }

    public class MinioStorageManagerTests
    {
        static readonly byte[] Content = { 1, 2, 3, 4, 5 };

        /// <summary>
        /// The field initializer calls Manager, which assigns the static MinioContext settings
        /// before the TestStorageInfo constructor creates its context.
        /// </summary>
        readonly MinioStorageManager<TestStorageInfo> manager = Manager(Environment.GetEnvironmentVariable("MINIO_BUCKET"));
        readonly string id = Guid.NewGuid().ToString();

        static MinioStorageManager<TestStorageInfo> Manager(string bucket)
        {
            MinioContext.EndPoint = Environment.GetEnvironmentVariable("MINIO_ENDPOINT");
            MinioContext.AccessKey = Environment.GetEnvironmentVariable("MINIO_ACCESS_KEY");
            MinioContext.SecretKey = Environment.GetEnvironmentVariable("MINIO_SECRET_KEY");
            return new MinioStorageManager<TestStorageInfo>(new TestStorageInfo(bucket));
        }

        [Fact]
        public async Task WrittenFileIsReadBack()
        {
            await manager.WriteFile(id, new MemoryStream(Content));

            using (Stream read = await manager.ReadFile(id))
                Assert.Equal(Content, ((MemoryStream)read).ToArray());
        }

        [Fact]
        public async Task StreamOfUnknownLengthIsWrittenAndReadIntoCallersStream()
        {
            MemoryStream compressed = new MemoryStream();
            // leaveOpen is true so that disposing the compressor flushes the gzip trailer without
            // closing the underlying buffer, which is then rewound for reading.
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress, true))
                gzip.Write(Content);
            compressed.Position = 0;
            // A decompressing GZipStream cannot report its length, so this exercises writing
            // content of unknown size.
            await manager.WriteFile(id, new GZipStream(compressed, CompressionMode.Decompress));

            MemoryStream output = new MemoryStream();
            await manager.ReadFile(id, output);
            Assert.Equal(Content, output.ToArray());
        }

        [Fact]
        public async Task IsFileExistsTellsWrittenFromNeverWritten()
        {
            await manager.WriteFile(id, new MemoryStream(Content));

            Assert.True(await manager.IsFileExists(id));
            // A newly generated GUID has never been written, so it must report false.
            Assert.False(await manager.IsFileExists(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task DeletedFileNoLongerExists()
        {
            await manager.WriteFile(id, new MemoryStream(Content));
            await manager.DeleteFile(id);

            Assert.False(await manager.IsFileExists(id));
        }

        [Fact]
        public async Task MissingBucketIsReported()
        {
            // Read and write on a nonexistent bucket are expected to throw
            // BucketNotFoundException, while IsFileExists reports false instead of throwing.
            MinioStorageManager<TestStorageInfo> missing = Manager("missing-bucket");

            await Assert.ThrowsAsync<BucketNotFoundException>(() => missing.ReadFile(id));
            await Assert.ThrowsAsync<BucketNotFoundException>(() => missing.WriteFile(id, new MemoryStream(Content)));
            Assert.False(await missing.IsFileExists(id));
        }
    }
}
