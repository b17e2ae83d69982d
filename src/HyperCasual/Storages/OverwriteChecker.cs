namespace HyperCasual.Storages
{
    public interface OverwriteChecker<T>
    {
        /// <summary>
        /// True when passed should replace the value onStorage.
        /// </summary>
        bool NeedOverwrite(T onStorage, T passed);
    }
}
