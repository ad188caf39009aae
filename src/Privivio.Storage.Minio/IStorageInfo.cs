/*
 * An empty marker interface that bounds the storage-info type parameter of IStorageManager.
 */
namespace Privivio.Storage
{
    public interface IStorageInfo
    {
    }
}
