using System;
using System.Collections.Generic;
using HyperCasual;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One playable character: its model prefab and what unlocks it.
/// </summary>
[Serializable]
public class CharacterUnlock
{
    public string Name;
    /// <summary>
    /// Model prefab; its root holds a Model.
    /// </summary>
    public GameObject FBX;
    public RequireUnlock requireUnlock;
    public int Amount;

    /// <summary>
    /// Kept in PlayerPrefs by name. A character whose Amount is 0 is unlocked from the start.
    /// </summary>
    public bool Unlocked
    {
        get { return PlayerPrefs.GetInt("unlocked_" + Name, Amount == 0 ? 1 : 0) == 1; }
        set { PlayerPrefs.SetInt("unlocked_" + Name, value ? 1 : 0); PlayerPrefs.Save(); }
    }
}

/// <summary>
/// The characters, their unlocking and the selection; fills the character screen (SkinUI state)
/// with one ItemSkin card per character.
/// </summary>
public class CharacterUnlocking : SingletonMonoBehaviour<CharacterUnlocking>
{
    public List<CharacterUnlock> characterUnlocks = new List<CharacterUnlock>();
    /// <summary>
    /// Index into characterUnlocks, kept in PlayerPrefs "selectedCharacter".
    /// </summary>
    public int selectedCharacter;

    [SerializeField] private GameObject screen;
    [SerializeField] private Transform cardParent;
    [SerializeField] private ItemSkin cardPrefab;
    [SerializeField] private Button backButton;

    private readonly List<ItemSkin> cards = new List<ItemSkin>();

    protected override void AwakeValidly()
    {
        selectedCharacter = Mathf.Clamp(PlayerPrefs.GetInt("selectedCharacter", 0), 0, characterUnlocks.Count - 1);
    }

    private void Start()
    {
        screen.SetActive(false);
        StateManager.SkinUI.OnStart.Subscribe(_ =>
        {
            screen.SetActive(true);
            UpdateCards();
        });
        StateManager.SkinUI.OnEnd.Subscribe(_ => { screen.SetActive(false); });
        backButton.onClick.AddListener(() => { StateManager.Instance.ShiftTo(StateManager.Title); });
    }

    /// <summary>
    /// Makes the missing cards, then refills every card in place; only while the screen is shown.
    /// </summary>
    private void UpdateCards()
    {
        if (!screen.activeSelf) return;
        while (cards.Count < characterUnlocks.Count)
        {
            cards.Add(Instantiate(cardPrefab, cardParent));
        }
        for (var i = 0; i < cards.Count; i++)
        {
            cards[i].UpdateData(i);
        }
    }

    /// <summary>
    /// Saves the pick and puts the character on the player and the title viewer.
    /// </summary>
    public void SelectCharacter(int index)
    {
        selectedCharacter = index;
        PlayerPrefs.SetInt("selectedCharacter", index);
        PlayerPrefs.Save();

        var skinManager = SkinManager.Instance;
        var skin = skinManager.GetSelectedSkin();
        skinManager.ChangeSkin(skin, skinManager.GetSelectedColor(skin.GetColor()));
        UpdateCards();
    }

    public void UnlockCharacter(int index)
    {
        characterUnlocks[index].Unlocked = true;
        UpdateCards();
    }

    /// <summary>
    /// Unlocks each locked character of the type whose Amount the value reaches. A negative value
    /// reads the count the game keeps: "killEnemy" kills, "winTime" wins, or the current rank.
    /// Coin characters are bought and the tournament's prize is unlocked by TournamentUI, so
    /// neither unlocks here; nor does Level, which the card shows as locked.
    /// </summary>
    public void UpdateUnlockingState(RequireUnlock type, int value = -1)
    {
        if (type == RequireUnlock.Coin || type == RequireUnlock.CompleteTuornament || type == RequireUnlock.Level) return;
        if (value < 0)
        {
            switch (type)
            {
                case RequireUnlock.KillEnemy: value = PlayerPrefs.GetInt("killEnemy", 0); break;
                case RequireUnlock.Win: value = PlayerPrefs.GetInt("winTime", 0); break;
                default: value = ScoreManager.Instance.Rank; break;
            }
        }

        for (var i = 0; i < characterUnlocks.Count; i++)
        {
            var c = characterUnlocks[i];
            if (c.requireUnlock == type && !c.Unlocked && value >= c.Amount)
            {
                UnlockCharacter(i);
            }
        }
    }
}
