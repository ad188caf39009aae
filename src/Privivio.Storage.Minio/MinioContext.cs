/*
 * Builds a MinIO client from connection settings held in static properties, so every instance
 * shares one endpoint, credential pair and SSL flag; set them before calling BuildClient.
 */
using Minio;

namespace Privivio.Storage.Minio
{
    public class MinioContext
    {
        public static string AccessKey { get; set; }
        public static string EndPoint { get; set; }
        public static string SecretKey { get; set; }
        public static bool Ssl { get; set; }

        public MinioClient BuildClient()
        {
            MinioClient rVal = new MinioClient();
            rVal.WithEndpoint(EndPoint);
            rVal.WithCredentials(AccessKey, SecretKey);

            if (Ssl)
                rVal.WithSSL(true);
            rVal.Build();
            return rVal;
        }
    }
}
