/*
 * Stores, reads, checks and deletes objects in the one MinIO bucket that a MinioStorageInfo names,
 * using each id as the object name. Each operation builds a fresh client from the shared
 * MinioContext settings and disposes it when done. Reads, writes and existence checks first
 * confirm the bucket exists and throw BucketNotFoundException if it does not; DeleteFile skips
 * that check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Minio;
using Minio.Exceptions;
using Minio.DataModel.Args;
using Minio.DataModel;
using System.IO;

namespace Privivio.Storage.Minio
{
    public class MinioStorageManager<T> : IStorageManager<T> where T : MinioStorageInfo
    {
        public MinioStorageManager(T storageInfo)
        {
            StorageInfo = storageInfo;
        }

        /// <summary>
        /// Removes the object without checking the bucket first; any client error reaches the
        /// caller.
        /// </summary>
        public async Task DeleteFile(string id)
        {
            RemoveObjectArgs removeObjectArgs = new RemoveObjectArgs();
            removeObjectArgs.WithBucket(StorageInfo.Bucket);
            removeObjectArgs.WithObject(id);
            using (MinioClient client = StorageInfo.MinioContext.BuildClient())
                await client.RemoveObjectAsync(removeObjectArgs);
        }

        /// <summary>
        /// Downloads the object and discards its stream; any exception, whether from a missing
        /// bucket or object or a connection failure, becomes false.
        /// </summary>
        public async Task<bool> IsFileExists(string id)
        {
            try
            {
                using (MinioClient client = StorageInfo.MinioContext.BuildClient())
                {
                    await CheckIfBucketExist(StorageInfo, client);

                    GetObjectArgs getObjectArgs = new GetObjectArgs();
                    getObjectArgs.WithBucket(StorageInfo.Bucket);
                    getObjectArgs.WithObject(id);
                    getObjectArgs.WithCallbackStream(s => s.Dispose());
                    await client.GetObjectAsync(getObjectArgs);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Buffers the whole object in memory and rewinds to position 0 so the caller reads from
        /// the start; the caller owns the returned stream.
        /// </summary>
        public async Task<Stream> ReadFile(string id)
        {
            MemoryStream rVal = new MemoryStream();
            await ReadFile(id, rVal);
            rVal.Position = 0;

            return rVal;
        }

        /// <summary>
        /// Copies the object into outputStream, leaving it open and positioned after the written
        /// bytes; a missing bucket throws before any download.
        /// </summary>
        public async Task ReadFile(string id, Stream outputStream)
        { 
            using (MinioClient client = StorageInfo.MinioContext.BuildClient())
            {
                await CheckIfBucketExist(StorageInfo, client);

                GetObjectArgs getObjectArgs = new GetObjectArgs();
                getObjectArgs.WithBucket(StorageInfo.Bucket);
                getObjectArgs.WithObject(id);
                getObjectArgs.WithCallbackStream(s =>
                {
                    s.CopyTo(outputStream);
                    s.Dispose();
                });
                await client.GetObjectAsync(getObjectArgs);
            }
        }

        public T StorageInfo { get; }

        public async Task WriteFile(string id, Stream data, long length = -1)
        {
            Stream workingStream = data;

            // A negative length means unknown, while a non-negative one is trusted as given.
            // Unknown lengths come from data.Length, or, when the stream cannot report it, from
            // buffering everything into memory; e.g. a non-seekable 5-byte stream is copied,
            // rewound and uploaded with length 5.
            if (length < 0)
            {
                try
                {
                    length = data.Length;
                }
                catch (NotSupportedException)
                {
                    workingStream = new MemoryStream();
                    await data.CopyToAsync(workingStream);
                    // The copy leaves the position at the end, so without this rewind the upload
                    // would read no bytes.
                    workingStream.Position = 0;
                    length = workingStream.Length;
                }
            }

            using (MinioClient client = StorageInfo.MinioContext.BuildClient())
            {
                await CheckIfBucketExist(StorageInfo, client);

                PutObjectArgs putObjectArgs = new PutObjectArgs();
                putObjectArgs.WithBucket(StorageInfo.Bucket);
                putObjectArgs.WithObject(id);
                putObjectArgs.WithStreamData(workingStream);
                putObjectArgs.WithObjectSize(length);
                putObjectArgs.WithContentType("application/octet-stream");

                await client.PutObjectAsync(putObjectArgs);
            }
        }

        /// <summary>
        /// Throws BucketNotFoundException when BucketExistsAsync reports the bucket absent; errors
        /// from the existence call itself propagate unchanged.
        /// </summary>
        static async Task CheckIfBucketExist(MinioStorageInfo storageInfo, MinioClient client)
        {
            BucketExistsArgs bucketExistsArgs = new BucketExistsArgs();
            bucketExistsArgs.WithBucket(storageInfo.Bucket);
            if (!await client.BucketExistsAsync(bucketExistsArgs))
            {
                throw new BucketNotFoundException(storageInfo.Bucket, "Bucket not found.");
            }
        }
    }
}
