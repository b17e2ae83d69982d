namespace HyperCasual.Storages
{
    /// <summary>
    /// The folder where stores keep their files.
    /// </summary>
    public interface DataPath
    {
        string Path { get; }
    }
}
