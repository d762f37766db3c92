/*
 * Keeps one process-wide listener that appends each successful purchase reported by
 * ZSChannelListener to transaction_list. create replaces any existing instance after unsubscribing
 * it, and release unsubscribes and clears it. getInstance reports an error and returns null if
 * create has not run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GTAppListener
{
    private static GTAppListener _instance;

    public List<ZSTransaction> transaction_list = new List<ZSTransaction>();
    
    public static GTAppListener getInstance()
    {
        if (_instance == null)
        {
            GTDebug.LogError("GTAppListener::getInstance instans is null!");
        }
        return _instance;
    }
    
	public static void create()
    {
        if (_instance != null)
        {
            release();
        }
        _instance = new GTAppListener();
    }
    
    public static void release()
    {
        if (_instance != null)
        {
            _instance.destroy ();
            _instance = null;
        }
    }
    
	public GTAppListener()
    {
        // The subscription lasts until destroy is called, so an instance that is never destroyed
        // keeps receiving events.
        ZSChannelListener.productPurchaseSuccessEvent += onProductPurchaseSuccess;
    }
	
    public void destroy()
    {
        ZSChannelListener.productPurchaseSuccessEvent -= onProductPurchaseSuccess;
    }
    
    private void onProductPurchaseSuccess(ZSTransaction transaction)
    {
        transaction_list.Add(transaction);
    }
}
