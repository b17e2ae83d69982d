using HyperCasual;

/// <summary>
/// Holds whether vibration is used; SettingManager pushes the saved setting here.
/// </summary>
public class VibrationsManager : SingletonMonoBehaviour<VibrationsManager>
{
    public bool usingVibarte = true;
}
