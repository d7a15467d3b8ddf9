/// <summary>
/// The languages offered on the language screen, in the order of its entries (English first).
/// Each name equals the EnglishName of its locale, so ToString() is the key TAssets.SetCurrentLocale
/// looks the locale up by.
/// </summary>
public enum Languages
{
    English,
    Portuguese
}
