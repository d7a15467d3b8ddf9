/// <summary>
/// Delta-codes a byte array in place: Compress stores each byte minus its predecessor, wrapping mod
/// 256, and Decompress sums them back; for example, 10,12,11 becomes 10,2,255.
/// </summary>
public static class TDeltaEncoder
{
	public static byte[] Compress(ref byte[] data)
	{
		byte previous = 0;
		for (int i = 0; i < data.Length; i++)
		{
			byte current = data[i];
			data[i] = (byte)(current - previous);
			previous = current;
		}
		return data;
	}

	public static byte[] Decompress(ref byte[] data)
	{
		byte previous = 0;
		for (int i = 0; i < data.Length; i++)
		{
			byte current = data[i];
			data[i] = (byte)(current + previous);
			previous = data[i];
		}
		return data;
	}
}
