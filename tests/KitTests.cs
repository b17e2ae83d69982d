/*
 * Tests the kit's storage, condition and settings libraries without a scene, then drives the
 * quality tabs, shop grid and tutorial finger through a loaded scene. Each KitTests instance gets
 * a random name, used both as the store name and as the folder under the temp path that becomes
 * the persistent-data folder. Restart drops the cached store so the next Get reads the saved file,
 * as a new run would. EngineHost.Reset on construction and dispose keeps one test's engine state
 * out of the next. KitSceneTests uses SceneTest's Scene, Click and frame stepping and checks what
 * the UI shows after each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HyperCasual;
using HyperCasual.Conditions;
using HyperCasual.Storages;
using HyperCasual.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Op = HyperCasual.Calculator.CompareOperation;

/// <summary>The kit's libraries without the scene: a fresh persistent folder, taken up as a new app run would.</summary>
public class KitTests : IDisposable
{
    /// <summary>
    /// 32 hex digits with no dashes, so each test writes its own store file in its own folder.
    /// </summary>
    private readonly string name = Guid.NewGuid().ToString("N");

    public KitTests()
    {
        // Reset runs before the path is set, so the new path is not cleared with the old engine
        // state.
        EngineHost.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", name);
        // Points the persistent-data folder at this test's own directory under the temp path.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        // Clears the cached static path so the next read picks up the variable just set; without
        // this a path cached by an earlier test would be reused.
        Static(typeof(UnityPersistentDataPath), "path").SetValue(null, null);
    }

    public void Dispose() => EngineHost.Reset();

    /// <summary>
    /// Looks up a private static field by name; for a name that does not exist this returns null
    /// and the following SetValue or GetValue throws.
    /// </summary>
    private static FieldInfo Static(Type type, string field) => type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>The store opened anew from its file, as on the next run.</summary>
    private KeyValueStore Restart()
    {
        ((IDictionary)Static(typeof(KeyValueStore), "stores").GetValue(null)).Remove(name);
        // With the cached instance removed from the static stores dictionary, Get has to build a
        // new store from the file, so only saved values survive.
        return KeyValueStore.Get(name);
    }

    [Fact]
    public void KeyValueStoreKeepsValuesOfSeveralTypesAcrossARestart()
    {
        var kvs = KeyValueStore.Get(name);
        kvs.Set("i", 7);
        kvs.Set("b", true);
        kvs.Set("s", "snow");
        kvs.Set("f", 1.5f);
        kvs.Set("v", new Vector3(1, 2, 3));
        kvs.Set("l", new List<string> { "a", "b" });
        kvs.Save();
        // Save writes "<name>.kvs.json" into the persistent folder.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, name + ".kvs.json")));
        // The restarted store must be a different object, so the reads below come from the file
        // and not from memory.
        var again = Restart();
        Assert.NotSame(kvs, again);
        Assert.Equal(7, again.GetInt("i"));
        Assert.True(again.GetBool("b"));
        Assert.Equal("snow", again.Get<string>("s"));
        Assert.Equal(1.5f, again.Get<float>("f"));
        Assert.Equal(new Vector3(1, 2, 3), again.Get<Vector3>("v"));
        Assert.Equal(new[] { "a", "b" }, again.Get<List<string>>("l"));
    }

    [Fact]
    public void KeyValueStoreRemovesKeysAndRemoveAllWipesTheFile()
    {
        var kvs = KeyValueStore.Get(name);
        kvs.Set("a", 1);
        kvs.Set("b", 2);
        // Remove reports true only while the key is present; the second call finds nothing to
        // remove.
        Assert.True(kvs.Remove("a"));
        Assert.False(kvs.Remove("a"));
        // A missing key reads as 0 rather than throwing.
        Assert.Equal(0, kvs.GetInt("a"));
        kvs.Save();
        // Written after Save and never saved, so the restart below must not see it.
        kvs.Set("unsaved", 3);
        kvs = Restart();
        Assert.False(kvs.HasKey("a") || kvs.HasKey("unsaved"));
        Assert.Equal(2, kvs.GetInt("b"));
        kvs.RemoveAll();
        // RemoveAll empties both the live store and the file, which a second restart confirms.
        Assert.False(kvs.HasKey("b") || Restart().HasKey("b"));
    }

    [Fact]
    public void AutoOverwriteStoreTakesTheFirstWriteThenOnlyWhatTheTypesCheckerApproves()
    {
        // The first write of a key is always taken: -5 is stored although no earlier value was
        // compared. After that the int default accepts only a larger value (3 over -5 yes, 1 over
        // 3 no), and the string default only a different one.
        var store = new AutoOverwriteValueStore(KeyValueStore.Get(name));
        Assert.True(store.Set("best", -5));
        Assert.True(store.Set("best", 3));
        Assert.False(store.Set("best", 1));
        Assert.True(store.Set("who", "a"));
        Assert.False(store.Set("who", "a"));
        Assert.True(store.Set("who", "b"));
        // No Save is called, yet accepted values are expected in the file after the restart.
        store = new AutoOverwriteValueStore(Restart());
        Assert.Equal(3, store.Get<int>("best"));
        Assert.Equal("b", store.Get<string>("who"));
    }

    [Fact]
    public void AutoOverwriteStoreUsesTheRegisteredCheckerAndThrowsWithoutOne()
    {
        var kvs = KeyValueStore.Get(name);
        var store = new AutoOverwriteValueStore(kvs);
        // A checker registered for a key replaces the type's default; here a lower value wins, as
        // for a best time.
        store.RegisterChecker("fastest", new WithFuncOverwriteChcker<int>((old, v) => v < old));
        store.Set("fastest", 30);
        Assert.True(store.Set("fastest", 20));
        Assert.False(store.Set("fastest", 25));
        // A float written to a key whose checker handles int throws instead of being compared.
        Assert.Throws<Exception>(() => store.Set("fastest", 1f));
        Assert.True(store.Remove("fastest"));
        // After Remove, 99 counts as a first write and is taken, although the checker would reject
        // 99 over 20.
        Assert.True(store.Set("fastest", 99));
        Assert.Throws<Exception>(() => store.Set("flag", true));
        Assert.False(kvs.HasKey("flag"));
        // A checker passed with the call lets a type that has no default be written.
        Assert.True(store.Set("flag", true, new WithFuncOverwriteChcker<bool>((old, v) => old != v)));
    }

    [Fact]
    public void AllAndAnyCombineConditionsDroppingNulls()
    {
        // calls counts evaluations of yes, which shows how far each combination evaluates.
        int calls = 0;
        bool flag = false;
        var yes = new WrappedCondition(() => ++calls > 0);
        var no = new WrappedCondition(() => false);
        var wrapped = new WrappedCondition(() => flag);
        // null entries are dropped; yes is evaluated twice here, bringing calls to 2.
        Assert.True(new AllCondition(yes, null, yes).IsSatisfied());
        // All stops at the first false: no fails first, so yes is not called and calls stays 2.
        Assert.False(new AllCondition(no, yes).IsSatisfied());
        Assert.Equal(2, calls);
        Assert.True(new AnyCondition(null, no, yes).IsSatisfied());
        // The wrapped lambda is read at each check and not at construction, so changing flag
        // changes the next result.
        Assert.False(new AnyCondition(no, wrapped).IsSatisfied());
        flag = true;
        Assert.True(new AnyCondition(no, wrapped).IsSatisfied());
        // With every entry dropped, All holds and an empty Any does not.
        Assert.True(new AllCondition((Condition)null).IsSatisfied());
        Assert.False(new AnyCondition().IsSatisfied());
        var open = new IntervalFromOpenCondition(UnityTimeSpan.CreateFromTotalSeconds(90), Op.LessThan);
        // 90 seconds prints as 00:01:30 after the operator's symbol, and nested conditions print
        // inside their parent's brackets.
        Assert.Equal("[AllCondition([IntervalCondition<00:01:30],[AnyCondition()])]", new AllCondition(open, null, new AnyCondition()).ToString());
    }

    [Fact]
    public void IntervalFromOpenComparesTheRunsTimeByEachOperation()
    {
        // One frame of 1 second makes the time since the run opened exactly 1 s.
        EngineHost.Frame(1f);
        var marks = "< <= == != >= >".Split(' ');
        // Each string lists the results for thresholds 0.5, 1 and 2. For "<" it is FFT: 1 < 2
        // holds, while 1 < 0.5 and 1 < 1 do not.
        var want = "FFT FTT FTF TFT TTF TFF".Split(' ');
        for (int i = 0; i < 6; i++)
        {
            // The loop index is cast to the operation, so the enum's values 0 to 5 must follow the
            // order of marks.
            Condition Open(double s) => new IntervalFromOpenCondition(UnityTimeSpan.CreateFromTotalSeconds(s), (Op)i);
            Assert.Equal("[IntervalCondition" + marks[i] + "00:00:01]", Open(1).ToString());
            Assert.Equal(want[i], string.Concat(new[] { 0.5, 1, 2 }.Select(s => Open(s).IsSatisfied() ? "T" : "F")));
        }
    }

    [Fact]
    public void IntervalFromInstallCountsFromTheFirstRunsSavedDate()
    {
        // The install date is kept in PlayerPrefs under this key as a tick count.
        const string key = "UserDataManager.InstallDate";
        var day = UnityTimeSpan.CreateFromTotalHours(24);
        var installManager = Static(typeof(HyperCasual.User.UserDataManager), "instance");
        // Clearing the singleton makes the next condition create a new manager, which reads or
        // records the date again.
        installManager.SetValue(null, null);
        Assert.True(new IntervalFromInstallCondition(day, Op.LessThan).IsSatisfied());
        // The first check on a fresh folder records a date, so the key is no longer empty.
        Assert.NotEqual("", PlayerPrefs.GetString(key));
        // Moves the saved install date 2 days back; the new manager below must read it: more than
        // 24 h, but not 72 h or more.
        PlayerPrefs.SetString(key, DateTime.UtcNow.AddDays(-2).Ticks.ToString());
        installManager.SetValue(null, null);
        Assert.True(new IntervalFromInstallCondition(day, Op.GreaterThan).IsSatisfied());
        Assert.False(new IntervalFromInstallCondition(UnityTimeSpan.CreateFromTotalHours(72), Op.GreaterThanOrEqualTo).IsSatisfied());
    }

    /// <summary>
    /// A settings type with no asset that counts its Init calls, to test creation and the once-only
    /// Init.
    /// </summary>
    public class Probe : SettingsObject<Probe>, IInitializable
    {
        public int inits;
        public void Init() => inits++;
    }

    [Fact]
    public void SettingsObjectLoadsItsAssetElseMakesOneAndInitsOnce()
    {
        // SkinManager has an asset whose first skin group's Part is "Hat"; RateManager has none,
        // yet Load still returns an object.
        Assert.True(SettingsObject<HyperCasual.User.SkinManager>.Exists());
        Assert.Equal("Hat", SettingsObject<HyperCasual.User.SkinManager>.Load().GetSkinGroups()[0].Part);
        Assert.False(SettingsObject<HyperCasual.Store.Rate.RateManager>.Exists());
        Assert.NotNull(SettingsObject<HyperCasual.Store.Rate.RateManager>.Load());
        var probe = Probe.Instance;
        // Load makes a new object on each call, while Instance keeps the first one and calls Init
        // on it once.
        Assert.NotSame(probe, Probe.Load());
        Assert.Same(probe, Probe.Instance);
        Assert.Equal(1, probe.inits);
    }
}

public class KitSceneTests : SceneTest
{
    /// <summary>
    /// One digit per tab, 1 when its "On" child is active, so "100" means the first of three tabs
    /// is on.
    /// </summary>
    private static string Ons(GameScene scene) => string.Concat(scene.QualityTabs.Select(t => t.transform.Find("On").gameObject.activeSelf ? 1 : 0));

    [Fact]
    public void QualityTabsShowOneTabOnAndTheSettingFollowsTheClick()
    {
        Click(Scene.SettingsButton);
        Assert.Equal("100", Ons(Scene));
        Click(Scene.QualityTabs[2].GetComponent<Button>());
        Assert.Equal("001", Ons(Scene));
        // The clicked tab's index becomes the render quality value.
        Assert.Equal(2, SettingManager.Instance.RPRenderQuality.Value);
        // A freshly loaded scene must show the same tab, so the setting outlives the scene.
        var next = GameScene.Load();
        EngineHost.Frame();
        Assert.Equal("001", Ons(next));
    }

    [Fact]
    public void ShopGridCellsFillTheRectAndKeepTheirAspect()
    {
        Click(Scene.ShopButton);
        var content = (RectTransform)Scene.Shop.transform.Find("Skins");
        var grid = content.GetComponent<ResizedGridLayoutGroup>();
        content.sizeDelta = new Vector2(500, 300);
        grid.padding = new RectOffset(10, 10, 5, 15);
        grid.spacing = new Vector2(10, 10);
        grid.cellSize = new Vector2(100, 50);
        EngineHost.Frame();
        // With the default flexible constraint the set cell size is kept unchanged.
        Assert.Equal(new Vector2(100, 50), grid.cellSize);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 3;
        EngineHost.Frame();
        // Width is 500 minus padding 10 + 10 minus two gaps of 10 = 460, split over 3 columns; the
        // height, 230 / 3, keeps the 2:1 aspect of the 100×50 cell.
        Assert.Equal(460f / 3, grid.cellSize.x, 3);
        Assert.Equal(230f / 3, grid.cellSize.y, 3);
        grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        grid.constraintCount = 2;
        EngineHost.Frame();
        // Height is 300 minus padding 5 + 15 minus one gap of 10 = 270, split over 2 rows = 135;
        // the width doubles it to 270 to keep 2:1.
        Assert.Equal(new Vector2(270, 135), grid.cellSize);
    }

    [Fact]
    public void TheTutorialFingerFollowsItsFigureEight()
    {
        var finger = Scene.Title.transform.Find("Tutorial/Finger");
        // 700 frames take t to 7, past 2π, so a whole loop of the curve is checked.
        for (int i = 0; i < 700; i++)
        {
            EngineHost.Frame();
            float t = Time.frameCount * 0.01f, s = Mathf.Sin(t);
            // x follows 180·sin t·|sin t| and y follows 80·sin 2t with t = frame count × 0.01;
            // together they trace the figure eight within 0.5 units.
            Assert.Equal(180 * s * Math.Abs(s), finger.localPosition.x, 0.5f);
            Assert.Equal(80 * Mathf.Sin(2 * t), finger.localPosition.y, 0.5f);
        }
    }
}
