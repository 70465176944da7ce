/*
 * Declares named pools, registered with a folder path and a copy count, from which GameObjects are
 * taken out by an int type and put back.
 */
namespace SOLLETRO.Utils
{
    public interface IPoolManager
    {
        Pool RegisterPool(string poolName, string folderPath, int numberOfCopies);
        UnityEngine.GameObject TakeOutFrom(string poolName, int objectType);
        void AddObjectInPool(string poolName, UnityEngine.GameObject poolObj);
        Pool GetPool(string poolName);
        bool IsPoolActive(string key);
    }
}
