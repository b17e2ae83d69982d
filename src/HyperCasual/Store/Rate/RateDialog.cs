using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Store.Rate
{
    /// <summary>
    /// Content for rate dialog
    /// </summary>
    public class RateDialog : MonoBehaviour
    {
        /// <summary>
        /// Gets the rate score in between <b>1</b> and <b>5</b>.
        /// </summary>
        /// <value>The rate score.</value>
        public int RateScore{ get; private set; }
        /// <summary>
        /// Minimum rate score
        /// </summary>
        private const int MinRateScore = 1;
        /// <summary>
        /// Rate score of stars
        /// </summary>
        private const int MaxRateScore = 5;
        [SerializeField]
        private Color activeColor = Color.white;
        [SerializeField]
        private Color inactiveColor = Color.black;
        /// <summary>
        /// The instance
        /// </summary>
        public static RateDialog Instance;
        [SerializeField]
        private Sprite activeSprite;
        [SerializeField]
        private Sprite inactiveSprite;
        [Space, SerializeField] private CanvasScaler canvas;
        [SerializeField] private Button background;
        [SerializeField] private Text titleLabel;

        [SerializeField] private List<RateStar> stars;

        protected bool isAvailable;
        private bool isSelecting = false;

        private void SetRateScore(int rate, bool animate = true)
        {
            // Any input is clamped to 1..5, so a star index outside the list cannot give 0 or 6.
            RateScore = Mathf.Clamp(rate, MinRateScore, MaxRateScore);

            for (var i = 0; i < stars.Count; i++)
            {
                var star = stars[i];
                // Stars fill up to the score, counting from 1; a score of 3 lights the first
                // three.
                if (i + 1 <= RateScore)
                {
                    star.Activate(activeSprite, activeColor, animate);
                }
                else
                {
                    star.Deactivate(inactiveSprite, inactiveColor);
                }
            }
        }
        private void Awake()
        {
            Instance = this;

            // Starts at one star without animating, so the dialog never opens empty.
            SetRateScore(MinRateScore, false);

            UpdateCanvasScaler();

            // Makes sure an event system exists so the stars receive pointer input.
            InputUtility.CreateEventSystem(-1);
        }

        /// <summary>
        /// Show rate dialog.
        /// </summary>
        public virtual void Show(string title)
        {
            // Handlers do nothing until Show runs.
            isAvailable = true;

            gameObject.SetActive(true);

            titleLabel.text = title;

        }

        /// <summary>
        /// Hide rate dialog.
        /// </summary>
        public virtual void Hide()
        {
            isAvailable = false;

            // Hiding destroys the dialog, so each showing needs a new instance.
            Destroy(gameObject);
        }

        private void UpdateCanvasScaler()
        {
            // Adjust canvas scaler
            if (Screen.width < Screen.height)
            {
                // Potrait
                canvas.referenceResolution = new Vector2(900, 1600);
            }
            else
            {
                // Landscape
                canvas.referenceResolution = new Vector2(1600, 900);
            }
        }

        #region Event Handler

        /// <summary>
        /// Postpones the rating and closes the dialog.
        /// </summary>
        public void PostponeToRate()
        {
            if (!isAvailable) return;

            RateManager.Instance.Postpone();

            Hide();
        }

        /// <summary>
        /// Raises the pointer enter at star events.
        /// </summary>
        public void OnPointerEnterAtStar(int index)
        {
            if (!isAvailable) return;
            // Dragging across stars changes the score only while the pointer is held down.
            if (!isSelecting) return;

            SetRateScore(index + 1);
        }

        /// <summary>
        /// Raises the pointer down at star events.
        /// </summary>
        public void OnPointerDownAtStar(int index)
        {
            if (!isAvailable) return;

            isSelecting = true;

            SetRateScore(index + 1);
        }

        /// <summary>
        /// Raises the pointer up at star events.
        /// </summary>
        public void OnPointerUpAtStar(int index)
        {
            if (!isAvailable) return;

            isSelecting = false;

            // Releasing submits the score at once, so a single tap both picks and sends it.
            RateManager.Instance.Rate(RateScore);

            Hide();
        }

        public void OnPointerExitAtStar(int index)
        {
            
        }
        #endregion
    }
}
