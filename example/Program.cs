/*
 * A command-line example that runs one storage operation against a MinIO bucket. It first copies
 * the connection settings from environment variables into the static MinioContext properties. Only
 * then does it build a BucketStorageInfo, whose bucket name comes from MINIO_BUCKET. It wraps that
 * in a MinioStorageManager and dispatches on the first argument, with the object id always taken
 * from the second.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Privivio.Storage.Minio.Example
{
    public class BucketStorageInfo : MinioStorageInfo
    {
        public BucketStorageInfo() : base(new MinioContext(), Environment.GetEnvironmentVariable("MINIO_BUCKET"))
        {
        }
    }

    public static class Program
    {
        // put ID FILE (- for standard input) | get ID [FILE] | exists ID | delete ID
        public static async Task Main(string[] args)
        {
            MinioContext.EndPoint = Environment.GetEnvironmentVariable("MINIO_ENDPOINT");
            MinioContext.AccessKey = Environment.GetEnvironmentVariable("MINIO_ACCESS_KEY");
            MinioContext.SecretKey = Environment.GetEnvironmentVariable("MINIO_SECRET_KEY");
            // Only the exact lowercase string "true" turns SSL on; "True", "1" or an unset
            // variable all leave it off.
            MinioContext.Ssl = Environment.GetEnvironmentVariable("MINIO_SSL") == "true";

            IStorageManager<BucketStorageInfo> storage = new MinioStorageManager<BucketStorageInfo>(new BucketStorageInfo());
            // The id is read before the switch, so running with fewer than two arguments throws
            // IndexOutOfRangeException whatever the command.
            string id = args[1];

            switch (args[0])
            {
                case "put":
                    // "-" streams standard input; because no length is passed, WriteFile receives
                    // its default of -1.
                    using (Stream data = args[2] == "-" ? Console.OpenStandardInput() : File.OpenRead(args[2]))
                        await storage.WriteFile(id, data);
                    break;
                case "get":
                    // Without a file argument the content goes to standard output; with one,
                    // File.Create makes or truncates that file and the manager writes into it.
                    if (args.Length < 3)
                    {
                        using (Stream data = await storage.ReadFile(id))
                        using (Stream output = Console.OpenStandardOutput())
                            await data.CopyToAsync(output);
                    }
                    else
                    {
                        using (Stream output = File.Create(args[2]))
                            await storage.ReadFile(id, output);
                    }
                    break;
                case "exists":
                    Console.WriteLine(await storage.IsFileExists(id));
                    break;
                case "delete":
                    await storage.DeleteFile(id);
                    // An unrecognised command matches no case and the program exits without
                    // output.
                    break;
            }
        }
    }
}
