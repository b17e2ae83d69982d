/*
 * Restore-purchases button that stays usable only on platforms where PurchaseManager reports
 * restoring is possible. On Awake a supported button registers with the shared PurchaseManager
 * settings instance; an unsupported one applies the fallback action chosen in the inspector.
 * OnDestroy unregisters only what Awake registered. The button is interactable only when three
 * flags are all true: platform support, no restore in flight, and the manager's EnableButton
 * permission. A click clears the restoring flag and starts the restore; the flag is set back on
 * both the success and the error callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Store.Purchase
{
    [RequireComponent(typeof(Button))]
    public class RestoreButton : MonoBehaviour, IPurchaseButton
	{
        /// <summary>
        /// Applied only when the platform can't restore. None leaves the button as it is.
        /// </summary>
        public enum ActionOnNonSupported
        {
            None = 0,
            DisableButtonInteractive,
            DeactivateGameObject,
            DestroyGameObject,
        }

        private Button _button;

        /// <summary>
        /// Lazily caches the Button that RequireComponent guarantees on this object.
        /// </summary>
        protected Button button
        {
            get
            {
                if (_button == null)
                {
                    _button = GetComponent<Button>();
                }

                return _button;
            }
        }

        /// <summary>
        /// Set in Awake and stays false on unsupported platforms, so UpdateAvailable can never make
        /// the button interactable there.
        /// </summary>
        protected bool isAvailableBySupported = false;
        /// <summary>
        /// False while a restore request is pending, which blocks repeated clicks.
        /// </summary>
        protected bool isAvailableByRestoring = true;
        /// <summary>
        /// Driven by the manager through EnableButton.
        /// </summary>
        protected bool isAvailableByManager = true;

        [SerializeField] protected ActionOnNonSupported actionOnNonSupported = ActionOnNonSupported.DeactivateGameObject;
        
        protected void Awake()
        {
            isAvailableBySupported = PurchaseManager.IsPlatformToRestore();
            if (isAvailableBySupported)
            {
                SettingsObject<PurchaseManager>.Instance.AddButton(this);

                UpdateAvailable();
            }
            else
            {
                switch (actionOnNonSupported)
                {
                    case ActionOnNonSupported.DisableButtonInteractive: { button.interactable = false; break; }
                    case ActionOnNonSupported.DeactivateGameObject: { gameObject.SetActive(false); break; }
                    // OnDestroy then skips RemoveButton, because an unsupported button was never
                    // added.
                    case ActionOnNonSupported.DestroyGameObject: { Destroy(gameObject); break; }
                }
            }
        }

        protected void Start()
        {
            button.onClick.AddListener(() => {
                isAvailableByRestoring = false;
                UpdateAvailable();
                // Both callbacks re-enable the button, so a failed restore doesn't leave it stuck
                // disabled.
                SettingsObject<PurchaseManager>.Instance.RestorePurchases(() => {
                    isAvailableByRestoring = true;
                    UpdateAvailable();
                },
                (PurchaseManager.Error err) => {
                    isAvailableByRestoring = true;
                    UpdateAvailable();
                });
            });
        }

        protected void OnDestroy()
        {
            if (isAvailableBySupported)
            {
                SettingsObject<PurchaseManager>.Instance.RemoveButton(this);
            }
        }

        /// <summary>
        /// Example: supported and allowed by the manager but still restoring gives false.
        /// </summary>
        protected void UpdateAvailable()
        {
            button.interactable = isAvailableBySupported && isAvailableByRestoring && isAvailableByManager;
        }

        /// <summary>
        /// IPurchaseButton member with no work here; availability changes arrive through
        /// EnableButton instead.
        /// </summary>
        public void UpdateButton()
        {}

        public void EnableButton(bool enable)
        {
            isAvailableByManager = enable;

            UpdateAvailable();
        }
    }
}
