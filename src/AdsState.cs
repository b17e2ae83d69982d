/// <summary>
/// Ad lifecycle states with fixed values: none, created, loading, loaded, error.
/// </summary>
internal enum AdsState {
    None = 0,
    Created = 1,
    Loading = 2,
    Loaded = 3,
    Error = 4
}
