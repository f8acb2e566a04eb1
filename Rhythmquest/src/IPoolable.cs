/// <summary>
/// A level object the pool manager hands out; PoolInit runs once its data is set.
/// </summary>
public interface IPoolable
{
    LevelGeneratorPoolManager.PrefabType PrefabType { get; }

    void PoolInit();
}
