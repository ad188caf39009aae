/*
 * An asynchronous contract for writing, reading, testing and deleting stored content by string id,
 * exposing the storage info it works against.
 */
using System.IO;
using System.Threading.Tasks;

namespace Privivio.Storage
{
    public interface IStorageManager<T> where T : IStorageInfo
    {
        Task DeleteFile(string id);

        Task<bool> IsFileExists(string id);

        Task<Stream> ReadFile(string id);

        Task ReadFile(string id, Stream outputStream);

        T StorageInfo { get; }

        /// <summary>
        /// Callers here omit length and so pass -1, including for a stream whose size cannot be
        /// known in advance.
        /// </summary>
        Task WriteFile(string id, Stream data, long length = -1);
    }
}
