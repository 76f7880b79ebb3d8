/*
 * Handles completed in-app purchases. Buying remove_ads calls UnlockManager.Instance.RemoveAds,
 * and any exception thrown while handling makes the method return false instead of true.
 */
using Belravio;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPCallback : UnityIAPCallback
{
    public bool OnPurchasedProcess(IAPProduct product, PurchaseEventArgs e)
    {
        try
        {
            switch (product)
            {
                case IAPProduct.remove_ads:

                    {
                        Debug.Log("IAPCAllback.OnPurchasedProcess");
                        UnlockManager.Instance.RemoveAds();
                        break;
                    }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
}
