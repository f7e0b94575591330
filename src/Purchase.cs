using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class Purchase : MonoBehaviour, IStoreListener
{
    //package ids
    public static string kCoinPack1 = "coin_pack_1";
    public static string kCoinPack2 = "coin_pack_2";
    public static string kCoinPack3 = "coin_pack_3";
    public static string kCoinPack4 = "coin_pack_4";
    public static string kCoinPack5 = "coin_pack_5";
    public static string kCoinPack6 = "coin_pack_6";

    //package values
    private static int kCoinPack1Value = 8;
    private static int kCoinPack2Value = 50;
    private static int kCoinPack3Value = 120;
    private static int kCoinPack4Value = 250;
    private static int kCoinPack5Value = 650;
    private static int kCoinPack6Value = 1400;
    
    // Unity IAP objects 
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased:
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)
    private string[] packages = new string[] { kCoinPack1, kCoinPack2, kCoinPack3, kCoinPack4, kCoinPack5, kCoinPack6 };
    private int[] packagesValue = new int[] { kCoinPack1Value, kCoinPack2Value, kCoinPack3Value, kCoinPack4Value, kCoinPack5Value, kCoinPack6Value };
    private string[] packagesTitle = new string[]{   "Pack of Gems",
                                                     "Bundle of Gems",
                                                     "Bucket of Gems",
                                                     "Barrel of Gems",
                                                     "Cart of Gems",
                                                     "Mountain of Gems"};

    [SerializeField] private GameObject iapPrefab;
    [SerializeField] private Transform storePanel;

    static Action<bool> uu;
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }       
    }

    public void InitializePurchasing()
    {
        if (IsInitialized()) { return; }


        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kCoinPack1, ProductType.Consumable);
        builder.AddProduct(kCoinPack2, ProductType.Consumable);
        builder.AddProduct(kCoinPack3, ProductType.Consumable);
        builder.AddProduct(kCoinPack4, ProductType.Consumable);
        builder.AddProduct(kCoinPack5, ProductType.Consumable);
        builder.AddProduct(kCoinPack6, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    string logM = string.Format("Purchasing product asychronously: '{0}'", product.definition.id);
                    Debug.Log(logM);
                    MyAnalytics.LogFail(logM);
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    MyAnalytics.LogFail( "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
                MyAnalytics.LogFail("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            MyAnalytics.LogFail("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }


    // Restore purchases previously made by this customer. 
    // A product will only be restored if available if sold and of a restorable type.    
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for 
            // initialization or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            MyAnalytics.LogFail("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");


            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            MyAnalytics.LogFail("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
           
        }
    }

    private void SetupPackages() {
        for (int i = 0; i < packages.Length; i++) {
            var p = m_StoreController.products.WithID(packages[i]);
            if (p.availableToPurchase) {
                var newIap = Instantiate(iapPrefab) as GameObject;
                var iapslot = newIap.GetComponent<IAPSlot>();
                iapslot.Setup(packagesTitle[i], packagesValue[i].ToString("##,##"), p.metadata.localizedPriceString, packages[i]);
                newIap.transform.SetParent(storePanel, false);
            }
        }
    }
    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        SetupPackages();

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        MyAnalytics.LogFail("OnInitializeFailed InitializationFailureReason:" + error);
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true;

        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
        string publicKey = string.Empty;
        string productID = string.Empty;
        try {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(args.purchasedProduct.receipt);

            foreach (IPurchaseReceipt receipt in result) {

                productID = receipt.productID;
                
                DateTime date = receipt.purchaseDate;

                publicKey = receipt.transactionID;


                if (String.Equals(productID, kCoinPack1, StringComparison.Ordinal)) {
                    GameController.instance.iapContent.AddGems(packagesValue[0]);

                } else if (String.Equals(productID, kCoinPack2, StringComparison.Ordinal)) {
                    GameController.instance.iapContent.AddGems(packagesValue[1]);

                } else if (String.Equals(productID, kCoinPack3, StringComparison.Ordinal)) {
                    GameController.instance.iapContent.AddGems(packagesValue[2]);

                } else if (String.Equals(productID, kCoinPack4, StringComparison.Ordinal)) {
                    GameController.instance.iapContent.AddGems(packagesValue[3]);

                } else if (String.Equals(productID, kCoinPack5, StringComparison.Ordinal)) {
                    GameController.instance.iapContent.AddGems(packagesValue[4]);

                } else if (String.Equals(productID, kCoinPack6, StringComparison.Ordinal)) {
                    GameController.instance.iapContent.AddGems(packagesValue[5]);

                } else {
                    MyAnalytics.LogFail("FAKE PURCHASE:" + productID);
                    throw new IAPSecurityException();
                }
                
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                
                Product currentProduct = m_StoreController.products.WithID(productID);
                MyAnalytics.LogTransaction(currentProduct.metadata.isoCurrencyCode, currentProduct.metadata.localizedPriceString, productID);
            }

        }
        catch (IAPSecurityException) {
            Debug.Log("Invalid receipt");
            MyAnalytics.LogFail("Invalid Receipt");
        }
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        MyAnalytics.LogFail("OnPurchaseFailed " + product.definition.id + " FailReason: " +  failureReason);
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

     
    }
}
