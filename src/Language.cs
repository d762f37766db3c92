public class Language
{
    public enum Nation
    {
        China,
        Malaysia,
        Africa
    }

    public static string channel = "android";
    /// <summary>
    /// The column of Localization.txt that the texts come from.
    /// </summary>
    public static string languageName = "Chinese";
    public static Nation nation = Nation.China;
}
