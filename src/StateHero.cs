/// <summary>
/// Hero states with fixed values: stand, run, attack, hit, die.
/// </summary>
public enum StateHero {
    stand = 0,
    run = 1,
    attack = 2,
    hit = 3,
    die = 4
}
