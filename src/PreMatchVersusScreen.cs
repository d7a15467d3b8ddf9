/// <summary>
/// Declares a type with no members, so instances carry no text.
/// </summary>
public class PreMatchVersusScreen
{
}
