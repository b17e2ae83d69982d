using System;
using HyperCasual;
using UniRx;
using UnityEngine;

/// <summary>
/// The game's states. A state streams OnStart when shifted to, OnUpdate and OnFixedUpdate every frame and fixed step
/// while it is current, and OnEnd when it is left. Title is entered on the first frame, once every object of the
/// scene has started. Each new StateManager makes fresh streams, so a loaded scene starts with no old subscribers.
/// </summary>
public class StateManager : SingletonMonoBehaviour<StateManager>
{
    /// <summary>
    /// One state and its streams.
    /// </summary>
    public class State
    {
        public readonly string Name;
        internal readonly Subject<Unit> start = new Subject<Unit>();
        internal readonly Subject<Unit> update = new Subject<Unit>();
        internal readonly Subject<Unit> fixedUpdate = new Subject<Unit>();
        internal readonly Subject<Unit> end = new Subject<Unit>();

        public State(string name)
        {
            Name = name;
        }

        public IObservable<Unit> OnStart => start;
        public IObservable<Unit> OnUpdate => update;
        public IObservable<Unit> OnFixedUpdate => fixedUpdate;
        public IObservable<Unit> OnEnd => end;
    }

    public static State Title, Matching, CountDown, Game, LosePlayer, Success, Result, RouletteUI, Back, SettingUI, SkinUI;
    private static State[] states;

    /// <summary>
    /// The rate dialog prefab RateManager instantiates.
    /// </summary>
    public GameObject rateDialog;

    /// <summary>
    /// The title's panel, shown only while the Title state runs.
    /// </summary>
    public GameObject title;

    private State current;

    static StateManager()
    {
        MakeStates();
    }

    protected override void AwakeValidly()
    {
        MakeStates();
        Title.OnStart.Subscribe(_ => { title.SetActive(true); });
        Title.OnEnd.Subscribe(_ => { title.SetActive(false); });
    }

    private static void MakeStates()
    {
        states = new[]
        {
            Title = new State("Title"), Matching = new State("Matching"), CountDown = new State("CountDown"),
            Game = new State("Game"), LosePlayer = new State("LosePlayer"), Success = new State("Success"),
            Result = new State("Result"), RouletteUI = new State("RouletteUI"), Back = new State("Back"),
            SettingUI = new State("SettingUI"), SkinUI = new State("SkinUI"),
        };
    }

    private void Update()
    {
        // Updates run after every Start of the frame, so the first one is where the title begins.
        if (current == null) ShiftTo(Title);
        current.update.OnNext(Unit.Default);
    }

    private void FixedUpdate()
    {
        current?.fixedUpdate.OnNext(Unit.Default);
    }

    public void ShiftTo(State next)
    {
        current?.end.OnNext(Unit.Default);
        current = next;
        next.start.OnNext(Unit.Default);
    }

    /// <summary>
    /// For the scene's buttons: shifts to the state of that name ("Matching", "SettingUI", "SkinUI", "Title"...).
    /// </summary>
    public void ShiftTo(string stateName)
    {
        ShiftTo(Array.Find(states, s => s.Name == stateName));
    }

    public bool NowStateIs(State state)
    {
        return current == state;
    }
}
