/*
 * Static entry points for install-attribution and purchase events. Every method except
 * sendChargeData has an empty body, and sendChargeData only writes its currency, money and
 * quantity to GTDebug.LogError.
 */
using UnityEngine;

public class AppFlyerInterface
{
    private static bool s_Debug;
    private static GameObject s_Listener;

    public static void init()
    {
    }

    private static void initListener()
    {
    }

    public static void appStoreValidateReceipt(string productIdentifier, string price, string currency, string transactionId)
    {
    }

    public static void sendChargeData(string currency, string money, int quantity)
    {
        GTDebug.LogError( "sendChargeData!!!!! currency=" + currency+",money="+money+"quantity="+quantity);

    }

    public static void sendLogin(string id)
    {
    }

    public static void firstLogin()
    {
    }

    public static void registerAccout(string accountId)
    {
    }
}
