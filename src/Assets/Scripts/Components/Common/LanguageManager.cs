/// <summary>
/// Holds the current language code, shared statically, starting as "fr".
/// </summary>
public class LanguageManager
{
    public static string CurrentLanguage { get; set; } = "fr";
}
