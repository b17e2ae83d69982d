namespace HyperCasual.Storages
{
    public enum LogLevel
    {
        Info,
        Debug
    }

    /// <summary>
    /// At Debug, stores log each value they write.
    /// </summary>
    public static class StorageLogLevel
    {
        public static LogLevel LogLevel = LogLevel.Info;
    }
}
