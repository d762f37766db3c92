using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that collects transactions from ZSChannelListener's purchase success event into
/// transaction_list.
/// </summary>
public class GTAppListener
{
    private static GTAppListener _getInstance;

    public List<ZSTransaction> transaction_list = new List<ZSTransaction>();
    
    /// <summary>
    /// Returns null and logs an error until create() has been called.
    /// </summary>
    public static GTAppListener getInstance()
    {
        if (_getInstance == null)
        {
            GTDebug.LogError("GTAppListener::getInstance instans is null!");
        }
        return _getInstance;
    }
    
	public static void create()
    {
        if (_getInstance != null)
        {
            // Releases the old instance first so it unsubscribes and no purchase is recorded
            // twice.
            release();
        }
        _getInstance = new GTAppListener();
    }
    
    public static void release()
    {
        if (_getInstance != null)
        {
            _getInstance.destroy ();
            _getInstance = null;
        }
    }
    
	public GTAppListener()
    {
        ZSChannelListener.productPurchaseSuccessEvent += productPurchaseAwaitingConfirmationEvent;
    }
	
    public void destroy()
    {
        // Must run before dropping the instance, or the static event keeps it alive and still
        // adding transactions.
        ZSChannelListener.productPurchaseSuccessEvent -= productPurchaseAwaitingConfirmationEvent;
    }
    
    private void productPurchaseAwaitingConfirmationEvent(ZSTransaction transaction)
    {
        transaction_list.Add(transaction);
    }
}
