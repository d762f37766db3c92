public class ScreenResolution
{
    /// <summary>
    /// The update panel's scale for this screen.
    /// </summary>
    public static float setResolution()
    {
        return GTUIManagerBase.GetBGScale();
    }
}
