/// <summary>
/// Typed helpers for an enum type: how many members it has and reading a member by name.
/// </summary>
public static class Enum<T> where T : struct, System.Enum
{
    /// <summary>
    /// The number of members; the layer and transform enums are indexed 0..Count-1.
    /// </summary>
    public static int Count { get; } = System.Enum.GetValues(typeof(T)).Length;

    /// <summary>
    /// The member with the given name, as written in the data (for example "stand_A"); an unknown
    /// name throws.
    /// </summary>
    public static T Parse(string name)
    {
        return System.Enum.Parse<T>(name.Trim());
    }
}
