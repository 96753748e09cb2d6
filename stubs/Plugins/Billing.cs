// Stand-in for the Android billing plug-in. It answers unpaid: the store connects, lists the added
// products that billing-catalog.json prices, reports no purchases and fails every purchase. Only a
// test's own call (CompletePurchaseInTest) may mark a product paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class BillingResult
{
    public bool isSuccess { get; set; }
    public int response { get; set; }
    public string message { get; set; }
    public GooglePurchaseTemplate purchase { get; set; }
}

public class GoogleProductTemplate
{
    public string SKU { get; set; }
    public string price { get; set; }
    public long priceAmountMicros { get; set; }
    public string priceCurrencyCode { get; set; }
    public string title { get; set; }
    public string description { get; set; }
}

public class GooglePurchaseTemplate
{
    public string orderId { get; set; }
    public string SKU { get; set; }
    public long time { get; set; }
    public string packageName { get; set; }
    public string developerPayload { get; set; }
    public string token { get; set; }
    public string signature { get; set; }
}

public class AndroidInventory
{
    public AndroidInventory()
    {
        products = new List<GoogleProductTemplate>();
        purchases = new List<GooglePurchaseTemplate>();
    }

    public List<GoogleProductTemplate> products { get; private set; }
    public List<GooglePurchaseTemplate> purchases { get; private set; }
}

public class AndroidInAppPurchaseManager
{
    private const int ItemUnavailable = 4;
    private static AndroidInAppPurchaseManager _instance;
    private readonly List<string> _skus = new List<string>();

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    private AndroidInAppPurchaseManager()
    {
        inventory = new AndroidInventory();
    }

    public static AndroidInAppPurchaseManager instance
    {
        get { return _instance ?? (_instance = new AndroidInAppPurchaseManager()); }
    }

    public AndroidInventory inventory { get; private set; }

    public void ClearProducts()
    {
        _skus.Clear();
    }

    public void addProduct(string sku)
    {
        _skus.Add(sku);
    }

    public void loadStore(string base64EncodedPublicKey)
    {
        Debug.Log("Billing: store connected");
        // The key is ignored and setup succeeds at once; the plug-in hands the key to the store.
        Raise(ActionBillingSetupFinished, new BillingResult { isSuccess = true });
    }

    /// <summary>Lists the added products that the catalog prices.</summary>
    public void retrieveProducDetails()
    {
        inventory.products.Clear();
        inventory.products.AddRange(Catalog().Where(p => _skus.Contains(p.SKU, StringComparer.OrdinalIgnoreCase)));
        Debug.Log("Billing: " + inventory.products.Count + " products, " + inventory.purchases.Count + " purchases");
        Raise(ActionRetrieveProducsFinished, new BillingResult { isSuccess = true });
    }

    public void purchase(string sku)
    {
        Debug.Log("Billing: purchase of " + sku + " refused");
        // Every purchase fails at once with response 4, and no store flow is shown.
        Raise(ActionProductPurchased, new BillingResult
        {
            isSuccess = false,
            response = ItemUnavailable,
            message = "The store takes no payment here.",
            purchase = new GooglePurchaseTemplate { SKU = sku }
        });
    }

    /// <summary>For a test only: the store reports the product bought.</summary>
    public void CompletePurchaseInTest(string sku)
    {
        var bought = new GooglePurchaseTemplate
        {
            SKU = sku,
            orderId = "test-" + sku,
            time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            packageName = "test"
        };
        inventory.purchases.Add(bought);
        Raise(ActionProductPurchased, new BillingResult { isSuccess = true, purchase = bought });
    }

    private static void Raise(Action<BillingResult> action, BillingResult result)
    {
        if (action != null)
        {
            action(result);
        }
    }

    private static IEnumerable<GoogleProductTemplate> Catalog()
    {
        using (var stream = typeof(AndroidInAppPurchaseManager).Assembly.GetManifestResourceStream("billing-catalog.json"))
        using (var reader = new StreamReader(stream))
        {
            return JsonConvert.DeserializeObject<GoogleProductTemplate[]>(reader.ReadToEnd());
        }
    }
}
