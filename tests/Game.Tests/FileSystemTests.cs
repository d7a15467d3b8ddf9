using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// TFileSystem.LoadData on "Traf" files written by TLZF.Compress and on plain files, and the LZF
/// stream TLZF writes and reads.
/// </summary>
public class FileSystemTests
{
    static string TempFile(byte[] content)
    {
        string path = Path.Combine(Path.GetTempPath(), "traf-" + Guid.NewGuid() + ".json");
        File.WriteAllBytes(path, content);
        return path;
    }

    [Fact]
    public void CompressedDataFileLoadsAsJson()
    {
        const string json = "{ \"DMG_WEAK\": 40, \"DMG_STRONG\": 70, \"DMG_SPECIAL\": 90, \"DMG_SUPER\": 250 }";
        string path = TempFile(TLZF.Compress(Encoding.UTF8.GetBytes(json)));

        try
        {
            Assert.Equal("Traf", Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 4));
            Assert.Equal(json, TFileSystem.LoadText(path));

            Dictionary<string, float> values = TAsset.FromJson<Dictionary<string, float>>(path);
            Assert.Equal(250f, values["DMG_SUPER"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Theory]
    [InlineData("{\"plain\": true}")]
    [InlineData("Tra")]
    [InlineData("traf is not the magic")]
    [InlineData("")]
    public void DataWithoutTheTrafMagicLoadsAsRead(string text)
    {
        byte[] content = Encoding.UTF8.GetBytes(text);
        string path = TempFile(content);

        try
        {
            Assert.Equal(content, TFileSystem.LoadData(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Inputs that take every kind of chunk: long runs whose references overlap what they write,
    /// repeats longer than one reference, repeats farther back than the 8 KiB window, and noise
    /// that stays literal runs of 32.
    /// </summary>
    public static IEnumerable<object[]> Inputs()
    {
        var random = new Random(7);
        byte[] noise = new byte[3000];
        random.NextBytes(noise);

        yield return new object[] { "one byte repeated", Enumerable.Repeat((byte)'a', 5000).ToArray(), 100 };
        yield return new object[] { "short period", Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("abc", 1000))), 100 };
        yield return new object[] { "repeat beyond the window", noise.Concat(new byte[9000]).Concat(noise).ToArray(), 3200 * 2 + 200 };
        yield return new object[] { "noise", noise, 3000 + 3000 / 32 + 1 };
        yield return new object[] { "repeat 600 bytes back", noise.Take(600).Concat(noise.Take(600)).ToArray(), 640 };
    }

    [Theory]
    [MemberData(nameof(Inputs))]
    public void CompressedDataDecompressesToTheSameBytes(string name, byte[] data, int maxStreamLength)
    {
        byte[] file = TLZF.Compress(data);

        Assert.True(file.Length - 8 <= maxStreamLength, name + ": " + file.Length);
        Assert.Equal(data, TLZF.Decompress(file));
    }

    /// <summary>
    /// Streams in the LZF format written by hand: a literal run (control c &lt; 32 copies c + 1
    /// bytes), a short reference (length in the top 3 bits, 13-bit offset) and a long reference
    /// (top bits 7 plus a length byte) overlapping its own output.
    /// </summary>
    [Theory]
    [InlineData("02 61 62 63 20 02", "abcabc")]
    [InlineData("00 61 E0 00 00", "aaaaaaaaaa")]
    [InlineData("01 78 79 E0 03 01 00 7A", "xyxyxyxyxyxyxyz")]
    public void LzfStreamsDecompress(string stream, string expected)
    {
        byte[] body = stream.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
        byte[] file = Encoding.ASCII.GetBytes("Traf").Concat(BitConverter.GetBytes(expected.Length)).Concat(body).ToArray();

        Assert.Equal(expected, Encoding.ASCII.GetString(TLZF.Decompress(file)));
    }
}
