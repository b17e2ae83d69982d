/// <summary>
/// Unlock condition kinds with fixed values; TournamentUI reports Win through these.
/// </summary>
public enum RequireUnlock {
    Coin = 0,
    Level = 1,
    KillEnemy = 2,
    Win = 3,
    CompleteTuornament = 4,
    Rank = 5
}
