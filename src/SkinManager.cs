/*
 * Controls player skins. It spawns character models from CharacterUnlocking's unlock list, colours
 * them from the Colors palette, hands them to PlayerStateController and plays a shrink-and-grow
 * swap in the title viewer. The chosen colour is kept in the store named SkinManagerSetting, while
 * skin selection itself goes to HyperCasual.User.SkinManager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using HyperCasual.Storages;
using HyperCasual.User;
using UnityEngine;

/// <summary>
/// 着せ替え制御
/// </summary>
public class SkinManager : SingletonMonoBehaviour<SkinManager> {

    /// <summary>
    /// Lazy, so the store is opened only on the first colour read or write.
    /// </summary>
    private System.Lazy<KeyValueStore> kvs = new System.Lazy<KeyValueStore>(() => KeyValueStore.Get("SkinManagerSetting"));

    [SerializeField]
    public PlayerStateController PlayerState;

    [SerializeField]
    private Transform TitleSkinViewer;

    public Color[] Colors;

    private void Start() {
        var skin = GetSelectedSkin();
        // The model's own colour is used when no colour has been saved.
        ChangeSkin(skin, GetSelectedColor(skin.GetColor()));
    }

    public Model GetRandomSkin(int rank = -1) {
        // Kept as is when rank is -1, which allows any unlock.
        int randomIndex = Random.Range(0, CharacterUnlocking.Instance.characterUnlocks.Count);
        if(rank != -1)
        {
            List<int> index = new List<int>();
            for(int i = 0; i < CharacterUnlocking.Instance.characterUnlocks.Count; i++)
            {
                var c = CharacterUnlocking.Instance.characterUnlocks[i];
                // Keeps unlocks that need no rank, plus rank unlocks whose Amount is at most rank:
                // with rank 5, an unlock needing 3 qualifies and one needing 6 does not.
                if(c.requireUnlock != RequireUnlock.Rank || ( (c.requireUnlock == RequireUnlock.Rank) && c.Amount <= rank))
                {
                    index.Add(i);
                }
            }

            randomIndex = index[Random.Range(0, index.Count)];
        }

        // Random skins always take palette entry 5.
        return GetSkin(randomIndex, 5);
    }
    public Model GetSkin(int skinIndex, int colorIndex) {
        var skin = Instantiate(CharacterUnlocking.Instance.characterUnlocks[skinIndex].FBX.GetComponent<Model>());
        skin.SetColor(Colors[colorIndex]);
        return skin;
    }
    public Model GetSelectedSkin() {
        var skin = Instantiate(CharacterUnlocking.Instance.characterUnlocks[CharacterUnlocking.Instance.selectedCharacter].FBX.GetComponent<Model>());
        return skin;
    }

    public Color GetColorByIndex(int idx) {
        // Wraps around the palette: with 4 colours, index 6 gives entry 2.
        return Colors[idx % Colors.Length];
    }

    public Color GetSelectedColor(Color defColor) {
        return kvs.Value.HasKey("selectedColor") ? kvs.Value.Get<Color>("selectedColor") : defColor;
    }

    public void SelectSkin(Skin skin, Color color) {
        HyperCasual.User.SkinManager.Instance.SelectSkin(skin);
        kvs.Value.Set("selectedColor", color);
        kvs.Value.Save();
    }
    public void ChangeSkin(Model model, Color color) {
        model.SetColor(color);
        // The player receives this very model instance; the title viewer gets a copy inside the
        // coroutine.
        PlayerState.ChangeSkin(model);

        StartCoroutine(SkinChangeAnimation(model));
    }
    IEnumerator SkinChangeAnimation(Model model) {
        // An existing title model is shrunk to zero over 0.3 s and then destroyed. With an empty
        // viewer the same delay is kept, so the new model always appears after 0.3 s.
        if (TitleSkinViewer.childCount != 0) {
            TitleSkinViewer.transform.DOScaleY(0, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleX(0, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleZ(0, 0.3f).SetEase(Ease.InCubic);
            yield return new WaitForSeconds(0.3f);

            // Only the first child is destroyed.
            Destroy(TitleSkinViewer.GetChild(0).gameObject);
        } else {
            yield return new WaitForSeconds(0.3f);
        }

        // The copy is parented to the viewer, which is then tweened back to scale 1: Y with an
        // elastic bounce over 1.3 s, X and Z over 0.7 s.
        var titleModel = Instantiate(model, TitleSkinViewer, false);
        TitleSkinViewer.transform.DOScaleY(1, 1.3f).SetEase(Ease.OutElastic);
        TitleSkinViewer.transform.DOScaleX(1, 0.7f).SetEase(Ease.OutQuint);
        TitleSkinViewer.transform.DOScaleZ(1, 0.7f).SetEase(Ease.OutQuint);
        // The coroutine ends after 0.4 s, while the grow tweens are still running.
        yield return new WaitForSeconds(0.4f);
    }
}
