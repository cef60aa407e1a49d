namespace TORVEVIK.UnityToolkit.Pooling
{
    /// <summary>
    /// Told by PooledObject when its object is handed out (OnReset) and given back (OnRelease).
    /// </summary>
    public interface PooledObjectListener
    {
        void OnReset();
        void OnRelease();
    }
}
