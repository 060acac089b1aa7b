/*
 * Plain C# singleton, not a component, that keeps an in-memory product catalog and runs purchases
 * through InlandSdkTools. Initialize builds the catalog once. BuyProductID looks up a product,
 * records the callback as the pending purchase and asks the native side to pay. Results come back
 * through InlandSdkTools into OnPurchaseSuccess or OnPurchaseFailed, and recovered unconsumed
 * orders arrive through CheckPayCallBack. Success and recovery both go to AddGoodsByProductID,
 * which reports the payment, adds the price to the stored total, raises eventUpdateAllMonetary
 * (GameADManager listens to update the banner) and clears the pending state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Product
{
    public string productId;
    public string productType;
    public string productName;
    public string productDesc;
    public float price;
    public int num;
}

public class PurchaserManager
{
    private static PurchaserManager m_instance;

    /// <summary>
    /// PlayerPrefs key that AddMonetary writes to.
    /// </summary>
    private string key_allMonetary = "key_allMonetary";//累计支付

    /// <summary>
    /// Null until Initialize or GetAllProduct runs; GetProductsByID and UseRedemptionSuccess index
    /// it directly, so one of those must run first.
    /// </summary>
    private Product[] StoreProduct;
    public static PurchaserManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PurchaserManager();
            }
            return m_instance;
        }
    }

    public Product[] GetAllProduct()
    {
        // If this is called before Initialize, the catalog stays empty, because Initialize then
        // sees a non-null array and returns early.
        if (StoreProduct == null)
        {
            Debug.Log("需要修改的地方");
            StoreProduct = new Product[0];
        }
        return StoreProduct;
    }

    public Product GetProductsByID(string storeid)
    {
        // Linear search with ordinal string equality; returns the first match, or null when there
        // is none.
        for (int i = 0; i < StoreProduct.Length; i++)
        {
            if (StoreProduct[i].productId == storeid)
            {
                return StoreProduct[i];
            }
        }
        return null;
    }
    // Build the product catalog manually,
    public  void Initialize()
    {
        if (IsInitialized())
            return;
        List<Product> productList = new List<Product>();
        //添加自选商品
        productList.Add(IniProduct("1", "增值服务", "去广告", "永久去除被动广告", 6f, 1));

        // The catalog has one entry: id "1", price 6, num 1.
        StoreProduct = productList.ToArray();
    }

    //新增商品配置
    private Product IniProduct(string productId, string productType, string productName, string productDesc, float price,
        int num)
    {
        return new Product()
        {
            price = price,
            productDesc = productDesc,
            productId = productId,
            productName = productName,
            productType = productType,
            num = num
        };
    }

    // Returns whether the Purchaser instance has been initialized.
    private bool IsInitialized()
    {
        return StoreProduct != null;
    }

    /// <summary>
    /// Pending-purchase marker; while it is non-null, BuyProductID refuses new purchases. A null
    /// callback leaves it null, so it does not block anything.
    /// </summary>
    private Action<Product> BuyCallBack;

    /// <summary>
    /// 内购支付
    /// </summary>
    /// <param name="storeid"></param>
    /// <param name="callBack"></param>
    /// <returns></returns>
    public bool BuyProductID(string storeid, Action<Product> callBack = null)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier.
            Product product = GetProductsByID(storeid);

            // If the look up found a product and no purchase is pending ... 
            if (product != null && BuyCallBack == null)
            {
                // For example, BuyProductID("1", cb) stores cb, and a second call before a result
                // arrives returns false.
                BuyCallBack = callBack;
                InlandSdkTools.instance.BuyProduct(product);
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.productName));
                // ... buy the product. Expect a response either through OnPurchaseSuccess or OnPurchaseFailed asynchronously.
                return true;
            }
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                return false;
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
            return false;
        }
    }

    public void OnPurchaseSuccess(string productId)
    {
        Debug.Log("购买成功回调" + productId);
        AddGoodsByProductID(productId);
    }

    public void OnPurchaseFailed(string msg)
    {
        Debug.Log("购买失败回调" + msg);
        // A failure clears the pending marker so a new purchase can start.
        if (BuyCallBack != null)
        {
            BuyCallBack = null;
        }
    }

    public void CheckPayCallBack(string productId)
    {
        Debug.LogError("这里处理掉单情况");
        //添加商品 发放奖励
        AddGoodsByProductID(productId);
    }

    public static event Action eventUpdateAllMonetary;
    public static float NOAD_MONETARY
    {
        get
        {
            // Read from the native side on every access.
            return InlandSdkTools.instance.GetNoAdAmount();
        }
    }

    private void AddGoodsByProductID(string productId)
    {
        // An empty id is rejected here; null passes on to the lookup, which finds no match.
        if(productId == String.Empty)
        {
            Debug.LogError("这里提示错误的商品信息");
            return;
        }
        Debug.LogError("这里处理本地消费记录  以及友盟支付信息上传统计");
        Product findproduct = GetProductsByID(productId);
        if (findproduct == null)
        {
            Debug.LogError("这里提示错误的商品信息");
            return;
        }
        // Reports price, id, a count of 1, and num as the coin value to the SDK analytics.
        InlandSdkTools.instance.Pay(findproduct.price, findproduct.productId, 1, findproduct.num);
        AddMonetary(findproduct.price);
        BuyCallBack = null;
    }

    public float GetAllMonetary()
    {
        return InlandSdkTools.instance.GetPayAmount();
    }

    private void AddMonetary(float value)
    {
        // The base is the native total, not the value stored in PlayerPrefs; for example, a native
        // total of 6 plus a price of 6 stores 12.
        float monetary = GetAllMonetary();
        PlayerPrefs.SetFloat(key_allMonetary, monetary + value);
        if (eventUpdateAllMonetary != null)
            eventUpdateAllMonetary();
    }

    public void UseRedemptionCode(string code)
    {
        // The result arrives later through UseRedemptionSuccess or UseRedemptionFailed, relayed by
        // InlandSdkTools.
        InlandSdkTools.instance.UseCDKEY(code);
    }

    /// <summary>
    /// 兑换码兑换成功处理
    /// </summary>
    /// <param name="productId">商品ID</param>
    public void UseRedemptionSuccess(string productId)
    {
        Debug.Log("CDKEY兑换成功" + productId);
        // The loop stops at the first product whose id matches.
        for (int i = 0; i < StoreProduct.Length; i++)
        {
            if (productId == StoreProduct[i].productId)
            {
                int num = StoreProduct[i].num;
                Debug.LogError("这里需要飞金币");
                break;
            }
        }
    }

    /// <summary>
    /// 兑换码失败
    /// </summary>
    /// <param name="msg">失败原因</param>
    public void UseRedemptionFailed(string msg)
    {
        Debug.Log("CDKEY兑换失败:" + msg);
        Debug.LogError("这里需要提示");
    }
}
