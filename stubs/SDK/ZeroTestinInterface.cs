// Stand-in for the crash-report SDK (ZeroTestinInterface): reports nothing.
public class ZeroTestinInterface
{
    public static void Init(string appKey, string channel, string userInfo)
    {
    }
}
