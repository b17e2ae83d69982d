namespace HyperCasual
{
    /// <summary>
    /// An object set up once by Init, as SettingsObject does on first access.
    /// </summary>
    public interface IInitializable
    {
        bool IsInitialized { get; }

        void Init();
    }
}
