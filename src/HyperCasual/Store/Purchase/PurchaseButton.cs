/*
 * Drives one UI Button for a single store product through the PurchaseManager settings singleton.
 * On Start it hooks the click handler, runs UpdateButton to pick an initial state and load store
 * text, then registers with the manager, which can switch every registered button on or off around
 * a purchase. The button is clickable only when both the state-based flag and the manager-based
 * flag are true, and SetState keeps the state, that flag and onChangeButtonState in step. Purchase
 * results move the state and are passed on through onPurchaseComplete and onPurchaseFailed.
 */
using HyperCasual.Attributes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// Button for purchasing with PurchaseManager.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class PurchaseButton : MonoBehaviour, IPurchaseButton
    {
        /// <summary>
        /// Status of button
        /// </summary>
        public enum ButtonState
        {
            /// <summary>
            /// SetState makes Initializing, Processing, Purchased and Error non-interactable; only
            /// Unpurchased lets the button be clicked.
            /// </summary>
            Initializing,
            Unpurchased,
            Processing,
            Purchased,
            Error
        }

        /// <summary>
        /// Must be non-empty and known to the catalog, or UpdateButton logs an error and puts the
        /// button in Error.
        /// </summary>
        [SerializeField, HideInInspector]
        protected string unityProductId = null;
        /// <summary>
        /// Unity IAP (Purchasing) Product ID
        /// </summary>
        public string UnityProductId
        {
            get
            {
                return unityProductId;
            }
        }

        /// <summary>
        /// Written only through SetState, so the interactable flag and onChangeButtonState always
        /// follow it.
        /// </summary>
        [SerializeField, Disable]
        private ButtonState state = ButtonState.Initializing;
        /// <summary>
        /// Current status of PurchaseButton
        /// </summary>
        /// <value>The button state.</value>
        public ButtonState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Each label is optional; UpdateUI skips any that is not assigned.
        /// </summary>
        [Header("UI (Optional)")]
        [SerializeField, Tooltip("[Optional] Displays the localized title from the app store")]
        protected Text titleLabel = null;
        [SerializeField, Tooltip("[Optional] Displays the localized description from the app store")]
        protected Text descriptionLabel = null;
        [SerializeField, Tooltip("[Optional] Displays the localized price from the app store")]
        protected Text priceLabel = null;

        /// <summary>
        /// Set by the manager through EnableButton; the manager clears it on every registered
        /// button while a purchase or restore is running.
        /// </summary>
        protected bool isAvailableByManager = true;
        /// <summary>
        /// Starts false, so the button stays disabled until SetState reaches Unpurchased.
        /// </summary>
        protected bool isAvailableByState = false;

        /// <summary>
        /// Fetched lazily on first use; RequireComponent guarantees a Button exists on the same
        /// object.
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
        private Button _button = null;

        /// <summary>
        /// Event fired when the button state changes
        /// </summary>
        [SerializeField, Tooltip("Event fired after a failed purchase of this product")]
        public OnChangeButtonState onChangeButtonState = new OnChangeButtonState();

        /// <summary>
        /// Event fired after a successful purchase of this product
        /// </summary>
        [SerializeField, Tooltip("Event fired after a successful purchase of this product")]
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        /// <summary>
        /// Event fired after a failed purchase of this product
        /// </summary>
        [SerializeField, Tooltip("Event fired after a failed purchase of this product")]
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        /// <summary>
        /// Order matters: the click handler is attached first, UpdateButton sets the starting
        /// state, and AddButton then applies the manager's current availability through
        /// EnableButton.
        /// </summary>
        private void Start()
        {
            button.onClick.AddListener(() =>
            {
                // Processing makes the button non-interactable before the request goes out, so
                // further clicks are ignored until a result arrives.
                SetState(ButtonState.Processing);

                SettingsObject<PurchaseManager>.Instance
                .Purchase(
                    unityProductId,
                    (ProductInfo p) =>
                    {
                        // Non-consumables stay Purchased and locked; a consumable goes back to
                        // Unpurchased so it can be bought again.
                        if (p.Type != ProductType.Consumable)
                        {
                            SetState(ButtonState.Purchased);
                        }
                        else
                        {
                            SetState(ButtonState.Unpurchased);
                        }

                        // Raised after the state change, so listeners already see the new State.
                        onPurchaseComplete.Invoke(p);
                    }
                    , (ProductInfo p, PurchaseManager.Error err) =>
                    {
                        // A failed purchase goes back to Unpurchased rather than Error, which
                        // leaves the button open for a retry.
                        SetState(ButtonState.Unpurchased);
                        onPurchaseFailed.Invoke(p, err);
                    }
                );
            });

            UpdateButton();
            // Registration lets the manager enable, disable and refresh this button; OnDestroy
            // undoes it.
            SettingsObject<PurchaseManager>.Instance.AddButton(this);
        }

        private void OnDestroy()
        {
            SettingsObject<PurchaseManager>.Instance.RemoveButton(this);
        }

        /// <summary>
        /// Runs from Start and again from the manager after a successful purchase or restore; it
        /// decides Purchased or Initializing at once, then the async info load moves an unbought
        /// product to Unpurchased or any product to Error.
        /// </summary>
        public void UpdateButton()
        {
            if (string.IsNullOrEmpty(unityProductId))
            {
                Debug.LogError("UnityProductId is empty.");
                SetState(ButtonState.Error);
                return;
            }

            // A null result means the id is not in the catalog; the button goes to Error and no
            // store info is requested.
            ProductInfo product = SettingsObject<PurchaseManager>.Instance.GetProductInfo(unityProductId);
            if (product == null)
            {
                Debug.LogErrorFormat("Catalog has no item with id: {0}", unityProductId);
                SetState(ButtonState.Error);
                return;
            }
            // Only a non-consumable recorded by HasProduct counts as owned; a consumable is never
            // treated as purchased.
            bool purchased = product.Type != ProductType.Consumable && SettingsObject<PurchaseManager>.Instance.HasProduct(unityProductId);

            if (purchased)
            {
                SetState(ButtonState.Purchased);
            }
            else
            {
                // Initializing keeps the button disabled until the product info has loaded.
                SetState(ButtonState.Initializing);
            }

            SettingsObject<PurchaseManager>.Instance
            .LoadProductInfo(
                unityProductId,
                (ProductInfo p) =>
                {
                    // Labels are filled in for owned and unowned products alike; only an unowned
                    // one is made clickable.
                    UpdateUI(p);

                    if (!purchased)
                    {
                        SetState(ButtonState.Unpurchased);
                    }
                }
                , (ProductInfo p, PurchaseManager.Error err) =>
                {
                    // Any load failure, even for an owned product, ends in Error.
                    SetState(ButtonState.Error);
                }
        );

        }

        /// <summary>
        /// Enables or disables the button.
        /// Used when purchase is in progress or disabled.
        /// </summary>
        /// <param name="enable">Status.</param>
        public void EnableButton(bool enable)
        {
            // Only the manager-side flag changes here; the state-side flag from SetState is kept.
            isAvailableByManager = enable;
            UpdateAvailable();
        }

        /// <summary>
        /// Sets the button state.
        /// </summary>
        /// <param name="state">State.</param>
        protected void SetState(ButtonState state)
        {
            this.state = state;

            switch (state)
            {
                case ButtonState.Initializing:
                case ButtonState.Processing:
                case ButtonState.Purchased:
                case ButtonState.Error:
                    isAvailableByState = false;
                    break;
                default:
                    isAvailableByState = true;
                    break;
            }

            // Interactability is refreshed before the event fires, so listeners see a button that
            // already matches the state.
            UpdateAvailable();
            onChangeButtonState.Invoke(state);
        }

        /// <summary>
        /// Updates the interactable of button.
        /// </summary>
        protected void UpdateAvailable()
        {
            // Both flags are required: an Unpurchased button stays disabled while the manager has
            // it switched off, and vice versa.
            button.interactable = isAvailableByState && isAvailableByManager;
        }

        /// <summary>
        /// Updates UI with product information.
        /// </summary>
        protected void UpdateUI(ProductInfo product)
        {
            // Unity's bool conversion on an Object is false for unassigned or destroyed labels, so
            // those are skipped.
            if (titleLabel)
            {
                titleLabel.text = product.LocalizedTitle;
            }
            if (descriptionLabel)
            {
                descriptionLabel.text = product.LocalizedDescription;
            }
            if (priceLabel)
            {
                priceLabel.text = product.LocalizedPriceString;
            }
        }

        /// <summary>
        /// Event fired on a successful purchase
        /// </summary>
        [System.Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<ProductInfo>
        {
        }

        /// <summary>
        /// Event fired on a failed purchase
        /// </summary>
        [System.Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<ProductInfo, PurchaseManager.Error>
        {
        }

        /// <summary>
        /// A concrete subclass of the generic UnityEvent, so the event can be serialized and wired
        /// in the Inspector.
        /// </summary>
        [System.Serializable]
        public class OnChangeButtonState : UnityEvent<ButtonState>
        {
        }
    }
}
