using System;
using System.Buffers.Binary;

/// <summary>
/// LZF compression for the game's "Traf" data files. A file is the four ASCII bytes "Traf", the
/// uncompressed length as a 32-bit little-endian integer, and then the LZF stream. TFileSystem
/// writes what Compress returns as it is, and LoadData hands any file starting with "Traf" to
/// Decompress.
///
/// The LZF stream is a run of chunks, each led by a control byte c:
/// - c &lt; 32: a literal run; the next c + 1 bytes are copied as they are.
/// - otherwise a back reference: length l = c &gt;&gt; 5 (when 7, the next byte is added), then
///   the low 5 bits of c and the next byte make a 13-bit offset o; l + 2 bytes are copied from
///   o + 1 bytes back in the output, byte by byte, so a reference may overlap what it writes.
/// </summary>
public static class TLZF
{
    #region Format

    private static readonly byte[] Magic = { (byte)'T', (byte)'r', (byte)'a', (byte)'f' };

    private const int HeaderLength  = 8;
    private const int MaxLiteral    = 32;
    private const int MaxOffset     = 1 << 13;
    private const int MaxReference  = 7 + 255 + 2;
    private const int HashBits      = 14;

    #endregion

    #region Compress

    /// <summary>
    /// Compresses data into a "Traf" file image. Repeats of three bytes or more within the last
    /// 8 KiB become back references; everything else is written as literal runs.
    /// </summary>
    public static byte[] Compress(byte[] data)
    {
        // At worst every 32 literals cost one control byte more.
        var output = new byte[HeaderLength + data.Length + data.Length / MaxLiteral + 1];
        Magic.CopyTo(output, 0);
        BinaryPrimitives.WriteInt32LittleEndian(output.AsSpan(4), data.Length);

        // Last position seen for each hash of three bytes.
        var table = new int[1 << HashBits];
        Array.Fill(table, -1);

        var op       = HeaderLength;
        var ip       = 0;
        var literals = 0; // pending literal bytes, ending just before ip

        while (ip + 2 < data.Length)
        {
            var hash   = Hash(data, ip);
            var match  = table[hash];
            table[hash] = ip;

            var offset = ip - match - 1;
            if (match < 0 || offset >= MaxOffset ||
                data[match] != data[ip] || data[match + 1] != data[ip + 1] || data[match + 2] != data[ip + 2])
            {
                literals++;
                ip++;
                continue;
            }

            op       = WriteLiterals(data, ip - literals, literals, output, op);
            literals = 0;

            var maxLength = Math.Min(MaxReference, data.Length - ip);
            var length    = 3;
            while (length < maxLength && data[match + length] == data[ip + length])
            {
                length++;
            }

            var encoded = length - 2;
            if (encoded < 7)
            {
                output[op++] = (byte)((encoded << 5) | (offset >> 8));
            }
            else
            {
                output[op++] = (byte)((7 << 5) | (offset >> 8));
                output[op++] = (byte)(encoded - 7);
            }
            output[op++] = (byte)offset;

            // The positions inside the match are hashed too, so later repeats can refer to them.
            for (var k = ip + 1; k < ip + length && k + 2 < data.Length; k++)
            {
                table[Hash(data, k)] = k;
            }

            ip += length;
        }

        literals += data.Length - ip;
        op        = WriteLiterals(data, data.Length - literals, literals, output, op);

        Array.Resize(ref output, op);
        return output;
    }

    private static int Hash(byte[] data, int i)
    {
        var v = (data[i] << 16) | (data[i + 1] << 8) | data[i + 2];
        return (int)(((uint)v * 2654435761u) >> (32 - HashBits));
    }

    /// <summary>
    /// Writes count bytes from start as literal runs of at most 32 bytes each.
    /// </summary>
    private static int WriteLiterals(byte[] data, int start, int count, byte[] output, int op)
    {
        while (count > 0)
        {
            var run = Math.Min(count, MaxLiteral);
            output[op++] = (byte)(run - 1);
            Buffer.BlockCopy(data, start, output, op, run);
            op    += run;
            start += run;
            count -= run;
        }
        return op;
    }

    #endregion

    #region Decompress

    /// <summary>
    /// Rebuilds the original bytes from a "Traf" file image.
    /// </summary>
    public static byte[] Decompress(byte[] data)
    {
        var output = new byte[BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(4))];

        var ip = HeaderLength;
        var op = 0;
        while (ip < data.Length)
        {
            int control = data[ip++];

            if (control < MaxLiteral)
            {
                var run = control + 1;
                Buffer.BlockCopy(data, ip, output, op, run);
                ip += run;
                op += run;
                continue;
            }

            var length = control >> 5;
            if (length == 7)
            {
                length += data[ip++];
            }
            length += 2;

            var from = op - ((control & 0x1f) << 8) - data[ip++] - 1;
            for (var k = 0; k < length; k++)
            {
                output[op++] = output[from++];
            }
        }

        return output;
    }

    #endregion
}
