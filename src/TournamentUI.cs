/*
 * Runs a tournament screen that offers a random locked character as the prize. The prize index is
 * saved under IndexRewardUnlock, and step results are saved as a JSON int array under tourState,
 * where 1 marks a won step. The value 10000 means no prize and hides the tournament button. A win
 * during a tournament marks the next step. When every step is 1, the character is unlocked, the
 * saved state is erased, a new prize is chosen and the screen refreshes one second later. The
 * start time saved under lastStarTime drives a countdown unless buySubcription is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentUI : MonoBehaviour {

    public GameObject[] tourStep;
    public Sprite[] state;
    public Text[] times;
    public Button[] buttons;
    public GameObject tourUI;
    public int indexRewardUnlock;
    public GameObject contain3DIcon;
    public Text textPrize;
    double totalTime;
    public static TournamentUI Instance;
    public bool lastTourament;
    /// <summary>
    /// One entry per tourStep. Awake sizes it so UpdateTournament can index it even before any
    /// saved state exists.
    /// </summary>
    int[] tourState;
    /// <summary>
    /// Set by UpdateTournament to one past the last won step; Success marks that index.
    /// </summary>
    int nextTour;
    Coroutine coroutine;
    private void Awake() {
        Instance = this;
        tourState = new int[tourStep.Length];
    }
    // Start is called before the first frame update
    void Start() {
        // 10000 is the default when nothing is saved. A saved prize that has since been unlocked
        // is replaced.
        indexRewardUnlock = PlayerPrefs.GetInt("IndexRewardUnlock", 10000);
        if (indexRewardUnlock == 10000)
            SetRewardHero();
        else
        if (CharacterUnlocking.Instance.characterUnlocks[indexRewardUnlock].Unlocked) {
            indexRewardUnlock = 10000;
            SetRewardHero();
        }
        if (indexRewardUnlock != 10000) {
            MakeHeroReward();
        }
        UpdateTournament();
        
    }
    /// <summary>
    /// Collects every locked index and picks one; Range with int bounds excludes the maximum. For
    /// example, locked indices {2, 5} give Range(0, 2), which picks 2 or 5. Old icon children are
    /// destroyed first, so only one model is shown.
    /// </summary>
    private void SetRewardHero() {
        List<int> listIndexHero = new List<int>();
        for (int i = 0; i < CharacterUnlocking.Instance.characterUnlocks.Count; i++) {
            if (!CharacterUnlocking.Instance.characterUnlocks[i].Unlocked)
                listIndexHero.Add(i);
        }
        foreach (Transform child in contain3DIcon.transform) {
            Destroy(child.gameObject);
        }
        if (listIndexHero.Count > 0) {
            indexRewardUnlock = listIndexHero[UnityEngine.Random.Range(0, listIndexHero.Count)];
            Instantiate(CharacterUnlocking.Instance.characterUnlocks[indexRewardUnlock].FBX, contain3DIcon.transform);
            textPrize.text = "PRIZE: " + CharacterUnlocking.Instance.characterUnlocks[indexRewardUnlock].Name;
            PlayerPrefs.SetInt("IndexRewardUnlock", indexRewardUnlock);
            PlayerPrefs.Save();
        } else {
            // Every character is owned: no prize, so no tournament.
            indexRewardUnlock = 10000;
        }
    }
    private void MakeHeroReward() {
        foreach (Transform child in contain3DIcon.transform) {
            Destroy(child.gameObject);
        }
        Instantiate(CharacterUnlocking.Instance.characterUnlocks[indexRewardUnlock].FBX, contain3DIcon.transform);
        textPrize.text = "PRIZE: " + CharacterUnlocking.Instance.characterUnlocks[indexRewardUnlock].Name;
    }
    public void Success()
    {
        // The win always counts toward unlock conditions, but tournament progress changes only
        // while lastTourament is set.
        CharacterUnlocking.Instance.UpdateUnlockingState(RequireUnlock.Win);
        if (!lastTourament) return;
        if (nextTour < tourState.Length) {
            tourState[nextTour] = 1;
            SaveTouramentState();
        }
        // "0" parses to a start time in year 1, so the remaining time comes out negative and the
        // countdown shows Ready straight away.
        PlayerPrefs.SetString("lastStarTime", "0");
        PlayerPrefs.Save();
        UpdateTournament();
    }
    /// <summary>
    /// Erases all step progress, but only during a tournament.
    /// </summary>
    public void BackBeginer() {
        if (!lastTourament) return;
        PlayerPrefs.DeleteKey("tourState");
        PlayerPrefs.Save();
        tourState = new int[tourStep.Length];
        UpdateTournament();
    }

    public void StartTourament() {
        StateManager.Instance.ShiftTo(StateManager.Matching);
        tourUI.SetActive(false);
        lastTourament = true;
        // Saved as a DateTime binary string so UpdateTournament can work out how long ago the
        // tournament started.
        PlayerPrefs.SetString("lastStarTime", DateTime.Now.ToBinary().ToString());
        PlayerPrefs.Save();
        UpdateTournament();
    }
    public void RestartTourament() {
        // The tournament starts only when the callback's first argument is true.
        ADSController.Instance.RequestRewardBasedVideo(true, (st, sr) => {
            if (st) {
                StartTourament();
            }
        });
    }
    public void UpdateTournament() {
        if (indexRewardUnlock == 10000) {
            buttons[2].gameObject.SetActive(false);
            return;
        }
        nextTour = 0;
        string lastTime = PlayerPrefs.GetString("lastStarTime", "0");
        long lastTimeBinary = 0;
        // 18000 seconds is five hours. A start 3600 seconds ago leaves 18000 − 3600 = 14400
        // seconds; a missing or unparsable value leaves 0.
        if (Int64.TryParse(lastTime, out lastTimeBinary)) {
            DateTime oldDate = DateTime.FromBinary(lastTimeBinary);
            TimeSpan difference = DateTime.Now - oldDate;
            totalTime = 18000 - difference.TotalSeconds;
        } else
            totalTime = 0;
        // When buySubcription is set, the countdown is skipped and both labels show Ready.
        if (PlayerPrefs.GetInt("buySubcription", 0) == 0) {
            if (coroutine != null)
                StopCoroutine(coroutine);
            coroutine = StartCoroutine(UpdateTime());
        }else {
            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(false);
            times[0].text = "Ready";
            times[1].text = "Ready";
        }
        // Hidden here and shown again by the loop if any step is not 1, so after the loop it is
        // active only while the tournament is unfinished.
        buttons[2].gameObject.SetActive(false);
        string stateTourament = PlayerPrefs.GetString("tourState", string.Empty);
        if (stateTourament != string.Empty) {
            // Replaces the array from Awake. Its length must match tourStep, because the loop
            // reads tourState[i] for every step.
            tourState = JsonHelper.FromJson<int>(stateTourament);
        }
        else {
            SaveTouramentState();
        }
        for (int i =0; i< tourStep.Length; i++) {
           
            if (tourState[i] == 1) {
                tourStep[i].transform.Find("Image").GetComponent<Image>().sprite = state[0];
                // For states {1, 1, 0}, nextTour ends at 2.
                nextTour = i + 1;
            } else {
                tourStep[i].transform.Find("Image").GetComponent<Image>().sprite = state[1];
                buttons[2].gameObject.SetActive(true);
            }
        }
        // All steps are won: the prize is granted and everything is reset.
        if (!buttons[2].gameObject.activeSelf) {
            if (!CharacterUnlocking.Instance.characterUnlocks[indexRewardUnlock].Unlocked)
                CharacterUnlocking.Instance.UnlockCharacter(indexRewardUnlock);
            print("reward tournament");
            tourUI.SetActive(false);
            PlayerPrefs.DeleteKey("lastStarTime");
            PlayerPrefs.DeleteKey("tourState");
            PlayerPrefs.Save();
            SetRewardHero();
            tourState = new int[tourStep.Length];
            // The refresh runs after one second with the new prize. If no locked character
            // remains, SetRewardHero left 10000 and the refresh hides the button.
            Invoke("UpdateTournament", 1);
            lastTourament = false;
        }

    }
    /// <summary>
    /// Counts down once per second. Remove keeps the first eight characters, so 14400 seconds
    /// formats as "04:00:00".
    /// </summary>
    IEnumerator UpdateTime() {
        buttons[0].gameObject.SetActive(false);
        buttons[1].gameObject.SetActive(true);
        while (totalTime > 0) {
            TimeSpan t = TimeSpan.FromSeconds(totalTime);
            string time = t.ToString();
            times[0].text = "Next: " + time.Remove(8, time.Length - 8);
            times[1].text =  time.Remove(8, time.Length - 8);
            if (totalTime > 0)
                totalTime -= 1;
            else
                totalTime = 0;
            yield return new WaitForSeconds(1);
        }
        buttons[0].gameObject.SetActive(true);
        buttons[1].gameObject.SetActive(false);
        times[0].text = "Ready";
        times[1].text = "Ready";
    }
    void SaveTouramentState() {
        
        // An empty array is never saved.
        if (tourState.Length > 0) {
            PlayerPrefs.SetString("tourState", JsonHelper.ToJson(tourState));
            PlayerPrefs.Save();
        }
    }

}
