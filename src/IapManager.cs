/*
 * Sets up Unity IAP once for the whole app with the products in the android array, buys them by
 * index, and on a processed purchase runs the matching item's UnityEvent and turns ads off. The
 * store controller and extension provider are static and are filled only by OnInitialized. Every
 * purchase or restore call checks IsInitialized first and only logs when Unity IAP is not ready. A
 * matching purchase posts UPDATE_IS_BUY_NO_ADS and hides the ADSManager banner, then Buy repeats
 * both after a real-time second.
 */
using System;
using NorvelixLibrary;
using NorvelixLibrary.EnumList;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;
using Boomlagoon.JSON;

public class IapManager : MonoBehaviour, IStoreListener
{
    public string publicKey;

    public static IapManager Instance { get; set; }


    /// <summary>
    /// Each Inspector entry holds a product's store id, its type, and the event fired when that
    /// product's purchase is processed.
    /// </summary>
    [Serializable]
    public struct IapItem
    {
        public string id;
        public ProductType productType;
        public UnityEvent OnPurchaseSuccess;
    }
    static bool created = false;
    public IapItem[] android;
    public IapItem[] ios;

    static IStoreController m_StoreController;          // The Unity Purchasing system.
    static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    bool isCoinCar = false;

    private void Awake()
    {
        // The first instance persists across scenes; any later copy destroys itself and returns
        // before taking Instance.
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = GetComponent<IapManager>();
    }

    void Start()
    {
        // The static controller outlives scene changes, so this only starts initialization when no
        // earlier run has finished it.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            Debug.Log("init return");
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < android.Length; i++)
        {
            // Each product is registered under its own id for Google Play only.
            builder.AddProduct(android[i].id, android[i].productType,
                new IDs {
                            { android[i].id, GooglePlay.Name },
                });
        }

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(publicKey);


        // This call is asynchronous: the result arrives later in OnInitialized or
        // OnInitializeFailed on this listener.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        Debug.Log("m_StoreExtensionProvider : " + (m_StoreController == null == false));
        Debug.Log("m_StoreExtensionProvider : " + (m_StoreExtensionProvider == null == false));
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyNOADS(int index)
    {
        // index must be a valid position in android; otherwise the array access throws before any
        // store call is made.
        BuyProductID(android[index].id);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // WithID gives null for an id not registered in InitializePurchasing, and a product
            // the store marks unavailable is refused here as well.
            if (product != null && product.availableToPurchase)
            {

                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())//초기화 안 된 상태라면
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The bool only reports whether the restore request went through; any restored
            // purchases arrive through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (result == true)
                {
                    Debug.Log("****************\t\t\tRestore Successsss\t\t\t****************");
                }
                else
                {
                    Debug.Log("****************\t\t\tRestore Failedddddd\t\t\t****************");
                }
            });






        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    #region STORE_LISTENER
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("구매 과정 입 니 다.");
        // Only the android list is searched. The first item whose id equals the purchased product
        // id, compared ordinally, gets its event invoked.
        for (int i = 0; i < android.Length; i++)
        {
            if (isMyProductIdEqualsPurchaseProductDefId(android[i].id, args))
            {
                android[i].OnPurchaseSuccess.Invoke();
                return PurchaseProcessingResult.Complete;
            }
        }
        Debug.Log("PURCHASE FAILED");

        // Complete is returned whether or not an item matched, so Unity IAP treats every delivered
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

    private bool isMyProductIdEqualsPurchaseProductDefId(string myProductId, PurchaseEventArgs args)
    {
        Debug.Log("성 공 이 전.");
        if (string.Equals(args.purchasedProduct.definition.id, myProductId, System.StringComparison.Ordinal))
        {

            Debug.Log("성 공 입 니 다.");

            // This check has side effects: a match turns ads off here, and Buy does the same again
            // one second later.
            M_EventManager.Instance.PostNotification(global::NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, this, true);
            ADSManager.Instance.HideBanner();
            StartCoroutine(Buy());


            return true;
        }

        return false;
    }

    public System.Collections.IEnumerator Buy()
    {
        // Because the wait is realtime, the second notice still arrives when Time.timeScale is
        // zero.
        yield return new WaitForSecondsRealtime(1.0f);
        M_EventManager.Instance.PostNotification(global::NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, this, true);
        ADSManager.Instance.HideBanner();

    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed : " + failureReason.ToString());
    }


    #endregion
    void OnApplicationQuit()
    {
        // Clearing the statics on quit means a fresh start must go through InitializePurchasing
        // again.
        m_StoreController = null;
        m_StoreExtensionProvider = null;
    }

}
