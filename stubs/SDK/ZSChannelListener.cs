// Stand-in for the channel SDK's purchase listener. Billing answers unpaid: nothing here, in the
// launcher or in the example reports a bought product; only a test calls productPurchaseSuccess.
using System;

public class ZSTransaction
{
}

public class ZSChannelListener
{
    public static event Action<ZSTransaction> productPurchaseSuccessEvent;

    /// <summary>
    /// The SDK's callback for a product that the store reports as bought.
    /// </summary>
    public static void productPurchaseSuccess(ZSTransaction transaction)
    {
        if (productPurchaseSuccessEvent != null)
        {
            productPurchaseSuccessEvent(transaction);
        }
    }
}
