using System;
using System.IO;
using HyperCasual.Storages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the game keep statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene with fresh saved data (its own PlayerPrefs folder, emptied key-value stores)
/// and runs its first frame, which enters the title.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private static readonly string[] Stores = { "SnowballSetting", "SkinManagerSetting", "DefaultKVS", "UserSkinSelection" };

    protected readonly GameScene Scene;

    protected SceneTest()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        foreach (var store in Stores) KeyValueStore.Get(store).RemoveAll();
        Scene = GameScene.Load();
        EngineHost.Frame();
    }

    protected static void Click(Button button) => button.OnPointerClick(null);

    protected static bool Now(StateManager.State state) => StateManager.Instance.NowStateIs(state);

    public void Dispose() => EngineHost.Reset();
}
