/*
 * Abstract base pairing a MinioContext with a bucket name, both fixed at construction;
 * MinioStorageManager reads them for every object operation.
 */
using Minio;

namespace Privivio.Storage.Minio
{
    public abstract class MinioStorageInfo : IStorageInfo
    {
        protected MinioStorageInfo(MinioContext minioContext, string bucket)
        {
            MinioContext = minioContext;
            Bucket = bucket;
        }

        public virtual string Bucket { get; }

        public virtual MinioContext MinioContext { get; }
    }
}
