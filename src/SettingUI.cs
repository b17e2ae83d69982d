/*
 * Controls the settings screen. It starts hidden and is shown and hidden by the SettingUI state's
 * start and end events; the back button switches to the Title state. The quality tabs and
 * vibration button are wired to SettingManager's reactive settings, while the audio toggle is kept
 * separately in PlayerPrefs.
 */
using System;
using HyperCasual;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour
{
    [SerializeField]
    private Button BackButton = default;
    [SerializeField]
    private EffectButtonToggle VibrationButton = default;
    [SerializeField]
    private ButtonTabController QualityTab = default;
    [SerializeField]
    private Toggle buttonAudio;

    private void Start()
    {
        gameObject.SetActive(false);

        StateManager.SettingUI.OnStart.Subscribe(_ => { gameObject.SetActive(true); });
        StateManager.SettingUI.OnEnd  .Subscribe(_ => { gameObject.SetActive(false); });
        BackButton  .onClick.AddListener(()   => { StateManager.Instance.ShiftTo(StateManager.Title); });

        QualityTab.Init(SettingManager.Instance.RPRenderQuality);
        VibrationButton.onClick.AddListener(() => { SettingManager.Instance.RPEnableVibration.Value = !SettingManager.Instance.RPEnableVibration.Value; });
        // Subscribe emits the current value immediately, so the button shows the saved state from
        // the start as well as after each click.
        SettingManager.Instance.RPEnableVibration.Subscribe(on => { VibrationButton.ChangeContents(on); });

        // AudioGame holds 1 for on and 0 for off; a missing key means on.
        int isAudio = PlayerPrefs.GetInt("AudioGame", 1);
        buttonAudio.isOn = isAudio == 1 ? true : false;
        // Applies the saved choice at startup, before any toggle change.
        AudioListener.pause = !buttonAudio.isOn;
    }

    /// <summary>
    /// Toggle handler that pauses or resumes all audio and saves the choice immediately.
    /// </summary>
    public void ButtonAudioClick(bool isOn) {
        AudioListener.pause = !isOn;
        int audioGame = 0;
        if (isOn) {
            audioGame = 1;
        }
        PlayerPrefs.SetInt("AudioGame", audioGame);
        PlayerPrefs.Save();
    }
}
