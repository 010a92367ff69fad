/*
 * Sells six consumable coin packs through Unity IAP and acts as the store's listener. Start sets
 * the product ids and, if no store controller exists yet, starts initialization; the store later
 * calls OnInitialized, which keeps the controller and extensions in static fields and fills the
 * six price labels. Purchases go from BuyConsumable by pack number to BuyProductID. The store then
 * reports each result to ProcessPurchase, which adds coins and sets the no-ads flag, or to
 * OnPurchaseFailed. Restoring purchases works only on Apple platforms.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class InappController : MonoBehaviour, IStoreListener {
    /// <summary>
    /// Static, so every instance shares one controller, and a later Start sees it set and skips
    /// initializing again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    private static string pack1Consumable = "com.lanbenex.hexio.pack1";
    private static string pack2Consumable = "com.lanbenex.hexio.pack2";
    private static string pack3Consumable = "com.lanbenex.hexio.pack3";
    private static string pack4Consumable = "com.lanbenex.hexio.pack4";
    private static string pack5Consumable = "com.lanbenex.hexio.pack5";
    private static string pack6Consumable = "com.lanbenex.hexio.pack6";
    private static string kProductIDNonConsumable = "com.lanbenex.hexio.noads";
    private static string kProductNameNoAds = "com.lanbenex.hexio.noads";

    public Text pack1Price;
    public Text pack2Price;
    public Text pack3Price;
    public Text pack4Price;
    public Text pack5Price;
    public Text pack6Price;

    void Start() {
        // These assignments replace the field initializers before Start calls
        // InitializePurchasing. The ids registered with the store, bought and matched in the
        // callbacks are therefore these six.
        pack1Consumable = "com.obterio.hex.pack1";
        pack2Consumable = "com.obterio.hex.pack2";
        pack3Consumable = "com.obterio.hex.pack3";
        pack4Consumable = "com.obterio.hex.pack4";
        pack5Consumable = "com.obterio.hex.pack5";
        pack6Consumable = "com.obterio.hex.pack6";
        // Initialization is asynchronous, so until OnInitialized runs this check stays true and
        // IsInitialized stays false.
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        string[] productIds = new string[] {
            pack1Consumable, pack2Consumable, pack3Consumable,
            pack4Consumable, pack5Consumable, pack6Consumable
        };
        foreach (string productId in productIds) {
            // Each product gets its own IDs object, which maps the same id under both store names.
            // Its store-specific id is therefore identical on Google Play and the Apple App Store.
            IDs storeIds = new IDs();
            storeIds.Add(productId, new string[] { "GooglePlay" });
            storeIds.Add(productId, new string[] { "AppleAppStore" });
            builder.AddProduct(productId, ProductType.Consumable, storeIds);
        }
        // The outcome comes back later through OnInitialized or OnInitializeFailed on this
        // listener.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized() {
        // Both references are set together in OnInitialized, so requiring both means that callback
        // has run.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Pack numbers run from 1 to 6. Any other number matches no case and starts no purchase.
    /// </summary>
    public void BuyConsumable(int packNumber) {
        switch (packNumber) {
            case 1: BuyProductID(pack1Consumable); break;
            case 2: BuyProductID(pack2Consumable); break;
            case 3: BuyProductID(pack3Consumable); break;
            case 4: BuyProductID(pack4Consumable); break;
            case 5: BuyProductID(pack5Consumable); break;
            case 6: BuyProductID(pack6Consumable); break;
        }
    }

    public void BuyNonConsumable() {
    }

    private void BuyProductID(string productId) {
        try {
            // Before OnInitialized has run there is no controller, so the purchase is only logged
            // and dropped.
            if (!IsInitialized()) {
                Debug.Log("BuyProductID FAIL. Not initialized.");
                return;
            }
            // WithID returns null for an id not in the built catalog. The availability check also
            // skips products the store reports as not purchasable.
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // This only starts the purchase. Coins are granted later in ProcessPurchase, or
                // OnPurchaseFailed is called.
                m_StoreController.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } catch (Exception e) {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Only iOS and macOS players can restore. Other platforms just log the current platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback result only reports whether restoring ran. Any restored purchases
            // arrive through ProcessPurchase.
            apple.RestoreTransactions(result => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Each price label must be assigned in the Inspector, because the matching branch writes
        // to it directly. Products whose id matches none of the six leave every label unchanged.
        foreach (Product product in m_StoreController.products.all) {
            string id = product.definition.id;
            // localizedPriceString is the store's formatted price in the user's currency.
            string price = product.metadata.localizedPriceString;
            if (id.Equals(pack1Consumable)) {
                pack1Price.text = price;
            } else if (id.Equals(pack2Consumable)) {
                pack2Price.text = price;
            } else if (id.Equals(pack3Consumable)) {
                pack3Price.text = price;
            } else if (id.Equals(pack4Consumable)) {
                pack4Price.text = price;
            } else if (id.Equals(pack5Consumable)) {
                pack5Price.text = price;
            } else if (id.Equals(pack6Consumable)) {
                pack6Price.text = price;
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        string productId = args.purchasedProduct.definition.id;
        int coins = 0;
        // Ordinal comparison maps the id to a coin amount. For example, pack3 gives 4200 coins,
        // and an unknown id leaves coins at 0.
        if (string.Equals(productId, pack1Consumable, StringComparison.Ordinal)) {
            coins = 600;
        } else if (string.Equals(productId, pack2Consumable, StringComparison.Ordinal)) {
            coins = 1300;
        } else if (string.Equals(productId, pack3Consumable, StringComparison.Ordinal)) {
            coins = 4200;
        } else if (string.Equals(productId, pack4Consumable, StringComparison.Ordinal)) {
            coins = 9500;
        } else if (string.Equals(productId, pack5Consumable, StringComparison.Ordinal)) {
            coins = 20000;
        } else if (string.Equals(productId, pack6Consumable, StringComparison.Ordinal)) {
            coins = 56000;
        }

        if (coins > 0) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));
            Items.coinCountPlayerHas += coins;
            // Every coin pack also sets the no-ads flag, whichever pack was bought.
            Items.IsNoAds = true;
        }
        // Complete is returned even when no coins were granted. It tells the store the purchase is
        // finished, so it is not delivered to this callback again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // The store-specific id is logged here; for these products it equals the generic id.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
