/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 chars, wrapping on overflow; null returns
/// 0.
/// </summary>
internal sealed class HashUtils
{
    internal static uint ComputeStringHash(string s)
    {
        uint hash = 0;
        if (s != null)
        {
            hash = 2166136261U;
            for (int i = 0; i < s.Length; i++)
            {
                hash = (s[i] ^ hash) * 16777619U;
            }
        }
        return hash;
    }
}
