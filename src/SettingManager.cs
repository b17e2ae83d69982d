/*
 * Holds game-wide settings. Vibration and render quality live in ReactiveProperty fields backed by
 * the key-value store named SnowballSetting. Awake loads them, and every later change is saved and
 * applied at once: vibration to VibrationsManager, quality to Unity's QualitySettings. The
 * remaining flags and the interstitial seconds are read-only values with inspector or code
 * defaults.
 */
using DG.Tweening;
using HyperCasual;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ゲーム全体の設定
/// </summary>
public class SettingManager : SingletonMonoBehaviour<SettingManager> {
    private static class Keys {
        public static string   vibration = "Exp";
        public static string renderQuality = "Rank";
    }

    public ReactiveProperty<bool> RPEnableVibration  = new ReactiveProperty<bool>(true);
    public ReactiveProperty<int>  RPRenderQuality    = new ReactiveProperty<int>();

    private HyperCasual.Storages.KeyValueStore store;

    private void Awake() {
        store = HyperCasual.Storages.KeyValueStore.Get("SnowballSetting");

        // A missing key means vibration on and quality level 0; stored values are used as they
        // are.
        RPEnableVibration.Value = !store.HasKey(Keys.vibration) || store.GetBool(Keys.vibration);
        RPRenderQuality  .Value = !store.HasKey(Keys.renderQuality) ? 0 : store.GetInt(Keys.renderQuality);
        // Values are loaded before subscribing. A UniRx ReactiveProperty emits its current value
        // on Subscribe, so both handlers also run once right here, writing the loaded values back
        // and applying the stored quality level at startup.
        RPEnableVibration.Subscribe(state => {
            store.Set(Keys.vibration, state);
            store.Save();
            // If VibrationsManager does not exist yet, the flag is only stored.
            if (VibrationsManager.Instance) {
                VibrationsManager.Instance.usingVibarte = state;
            }
        });
        RPRenderQuality  .Subscribe(quality => {
            store.Set(Keys.renderQuality, quality);
            store.Save();
            QualitySettings.SetQualityLevel(quality);
        });
    }

    [ContextMenu("DeleteSettingData")]
    public void DeleteSetting() => HyperCasual.Storages.KeyValueStore.Get("SnowballSetting").RemoveAll();


    private bool isFetchedRemoteConfigFirst = false;

    public bool enableSnowballBounce = false;
    public bool enableBreakField     = false;
    public bool EnableSnowballBounce => enableSnowballBounce;
    public bool EnableBreakField     => enableBreakField;

    private        bool enablePrevLifeSaverReward   = true;
    public  bool EnablePrevLifeSaverReward => enablePrevLifeSaverReward;

    private        bool enableCollectName = true;
    public  bool EnableCollectName => enableCollectName;

    private        bool enableMatchingUI      = true;
    public  bool EnableMatchingUI      => enableMatchingUI;

    private        bool enableKillCameraResult = true;
    public  bool EnableKillCameraResult => enableKillCameraResult;

    private        int  intersticialSec       = 30;
    /// <summary>
    /// Kept as an int and exposed as a float; defaults to 30.
    /// </summary>
    public  float IntersticialSec       => intersticialSec;

    public static void LogFirebaseInstanceID() {
    }
}
