/*
 * Decides when to show the rate dialog and handles the player's answer. ShowRateDialog reads a
 * state string from PlayerPrefs and a JSON RateData record holding the last change time, then
 * instantiates the dialog only if the game is not already rated, a counter sits on a positive
 * multiple of five, and the right waiting interval has passed. Rate sends scores below four to a
 * feedback email and marks a refusal; four or five opens the store review page and marks the game
 * as rated. SetState is the only writer of both saved values.
 */
using System;
using UnityEngine;

namespace HyperCasual.Store.Rate
{
    public class RateManager : SettingsObject<RateManager>, IInitializable
    {
        /// <summary>
        /// Saved as its ToString name under the "rated" key, and compared as a string when read
        /// back.
        /// </summary>
        private enum RateState
        {
            Unrated,
            Rated,
            Refusal
        }
        /// <summary>
        /// Stored as JSON under RateDataKey; the time of the last state change is what the waiting
        /// intervals are measured from.
        /// </summary>
        [Serializable]
        class RateData
        {
            public RateState State;
            public int RateScore;
            public int CountToShow;
            /// <summary>
            /// JsonUtility serializes this string field; the ChangedStateDateTime property converts
            /// it to and from DateTime.
            /// </summary>
            [SerializeField]
            private string changedStateDateTime;

            public RateData()
            {
                // A record that was never changed counts from DateTime.MinValue, so any interval
                // has already elapsed.
                changedStateDateTime = DateTime.MinValue.ToString();
            }

            public DateTime ChangedStateDateTime
            {
                get => DateTime.Parse(changedStateDateTime);
                set => changedStateDateTime = value.ToString();
            }

            public bool IsAfterFromRateAction(UnityTimeSpan interval)
            {
                // Example: with a postponement saved 13 hours ago and the default 12-hour
                // interval, the span is 13 hours and the check passes.
                var span = DateTime.Now - ChangedStateDateTime;
                return span >= interval.ToTimeSpan();
            }
        }

        /// <summary>
        /// Last dialog made by GetDialog.
        /// </summary>
        [NonSerialized] private RateDialog dialog;
        [Space]
        [SerializeField] private string titleLabelText = "Like our game?";
        /// <summary>
        /// Defaults: 12 hours after a postponement and one year after a refusal; both can be
        /// changed in the Inspector.
        /// </summary>
        [SerializeField] private UnityTimeSpan intervalOnPostponed = UnityTimeSpan.CreateFromTotalHours(12);
        [SerializeField] private UnityTimeSpan intervalOnRefused = UnityTimeSpan.OneYear;

        private const string DefaultEmailAdress = "feedback@studio.example";
        private const int DefaultAppStoreId = 0;
        private const string RateDataKey = "RateData";

        [Header("iOS")]
        [SerializeField] private int appStoreId = 1234567890;

        [SerializeField] private string rateLabelText = "Rate now";
        [SerializeField] private string refuseLabelText = "No, thanks";
        [SerializeField] private string postponeLabelText = "Remind me later";

        [Header("Android")]
        [SerializeField] private string emailAdress = DefaultEmailAdress;

        bool IInitializable.IsInitialized { get { return IsInitialized; } }

        /// <summary>
        /// Only sets the flag; no saved data is read here.
        /// </summary>
        public void Init()
        {
            if (IsInitialized) return;
            IsInitialized = true;
        }

        public bool ShowRateDialog()
        {
            // A rating stops it for good; a refusal or postponement waits its interval from the
            // change kept in RateData.
            var state = PlayerPrefs.GetString("rated", RateState.Unrated.ToString());
            if (state != RateState.Rated.ToString())
            {
                var count = PlayerPrefs.GetInt("countRate",0);
                // When nothing is saved, a freshly made RateData is parsed instead, so its time is
                // DateTime.MinValue.
                var data = JsonUtility.FromJson<RateData>(PlayerPrefs.GetString(RateDataKey, JsonUtility.ToJson(new RateData())));
                // Refusal waits the refusal interval; Unrated, which Postpone also writes, waits
                // the postpone interval.
                var interval = state == RateState.Refusal.ToString() ? intervalOnRefused : intervalOnPostponed;
                // Example: a counter of 5 or 10 can show the dialog, while 0 or 7 cannot; the
                // interval check must pass as well.
                if (count > 0 && count%5==0 && data.IsAfterFromRateAction(interval))
                {
                    dialog = GetDialog();
                    dialog.Show(titleLabelText);
                    return true;
                }
                return false;
            }

            return false;
        }

        private RateDialog GetDialog()
        {
            // Clones the rate dialog prefab held by StateManager and takes its RateDialog
            // component, which is stored and returned.
            var obj = UnityEngine.Object.Instantiate(StateManager.Instance.rateDialog);
            dialog = obj.GetComponent<RateDialog>();
            return dialog;
        }

        #region Rate Actions
        /// <summary>
        /// Opens the review page.
        /// </summary>
        public void OpenReviewPage()
        {
            string url = string.Empty;

            // iOS opens the App Store page of appStoreId; elsewhere the Android market link opens
            // the store page for this app's identifier.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                url = "itms-apps://itunes.apple.com/app/id" + appStoreId;
            else
                url = "market://details?id=" + Application.identifier;

            Application.OpenURL(url);
        }

        /// <summary>
        /// Opens the mailer.
        /// </summary>
        /// <param name="subject">Subject.</param>
        /// <param name="body">Body.</param>
        public void OpenMailer(string subject, string body)
        {
            // Subject and body are escaped, so spaces and symbols reach the mail client whole.
            var url = string.Format("mailto:{0}?subject={1}&body={2}", emailAdress, Uri.EscapeDataString(subject), Uri.EscapeDataString(body));

            Application.OpenURL(url);
        }

        public void Rate(int score)
        {
            // Example: a score of 3 marks a refusal and opens a feedback email; 4 or 5 marks the
            // game rated and opens the review page.
            if (score < 4)
            {
                SetState(RateState.Refusal, score);

                // Subject is the product name followed by its version in parentheses.
                var subject = string.Format("{0}({1}) Feedback", Application.productName, Application.version);
                OpenMailer(subject, "Please tell us what you didn't like: ");
            }
            else
            {
                SetState(RateState.Rated, score);

                OpenReviewPage();
            }
        }

        public void Postpone()
        {
            // Saves Unrated with a new timestamp and score 0, so the dialog waits
            // intervalOnPostponed before it can show again.
            SetState(RateState.Unrated);
        }

        private void SetState(RateState state,int score = 0)
        {
            // The state, and in RateData the score and when it changed, for the intervals.
            PlayerPrefs.SetString("rated", state.ToString());
            // Each call replaces the whole record, so an earlier score is lost when a later state
            // is saved.
            PlayerPrefs.SetString(RateDataKey, JsonUtility.ToJson(new RateData { State = state, RateScore = score, ChangedStateDateTime = DateTime.Now }));
            PlayerPrefs.Save();
        }
        #endregion
        private void _RequestReview()
        {
        }

        /// <summary>
        /// Determines if is valid.
        /// </summary>
        /// <returns><c>true</c> if is valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // Validation fails while appStoreId is still the default or the email equals the
            // literal checked below, and it logs which one.
            if (appStoreId == DefaultAppStoreId)
            {
                Debug.LogError("You must set a vaild App ID in AppStore.");
                return false;
            }
            if (emailAdress == "demo@kit.example")
            {
                Debug.LogError("You must set a vaild Email Adress.");
                return false;
            }
            return true;
        }
    }
}
