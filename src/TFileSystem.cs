/*
 * Loads game files from disk and records where they came from. ListFiles walks a root folder
 * lazily and tags each matching file with the top-level subfolder it lies under, or "Root" for
 * files directly in the root. LoadData reads the raw bytes and sends data that starts with the
 * four-byte tag checked there to TLZF.Decompress; LoadText and LoadImage build on it. LoadImage
 * and LoadSound can also write a sibling cache file, named by appending "x" to the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public struct TFile
{
	// properties
	private string File { get; }
	public string Source { get; }

	// properties: alias
	public string Path => File;
	public string Name => System.IO.Path.GetFileName(File);
	public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(File);
	public string Extension => System.IO.Path.GetExtension(File);

	// constructors
	public TFile(string path, string source)
	{
		File = path;
		Source = source;
	}

	// methods
	public bool IsValid()
	{
		return File != null && Source != null;
	}

	// virtual
	public override string ToString() => File;
}

public static class TFileSystem
{
	public static IEnumerable<TFile> ListFiles(string root, string extension, bool filterPacksFolder = true)
	{
		// list files on the root dir
		foreach (var file in Directory.GetFiles(root).Where(x => x.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase)))
		{
			yield return new TFile(file, "Root");
		}
		// list files on subfolders
		foreach (var subroot in Directory.EnumerateDirectories(root))
		{
			// needed for reverse ordering
			var folderstack = new Stack<string>();
			// source folder name
			var source = System.IO.Path.GetFileName(subroot);
			// push root folder
			folderstack.Push(subroot);
			// process folders
			while (folderstack.Count > 0)
			{
				// pop folder
				var currentFolder = folderstack.Pop();
				// get subfolders
				var subfolders = Directory.GetDirectories(currentFolder);
				// push subfolders
				if (subfolders.Length > 0)
				{
					// to ensure order after the reversal process
					foreach (var f in subfolders.Reverse())
						folderstack.Push(f);
				}
				// list files in the subfolder
				if (!filterPacksFolder || !currentFolder.EndsWith(TDefaults.PacksFolder))
				{
					// A folder ending in the packs folder name is skipped for its own files only;
					// its subfolders were already pushed and are still listed.
					foreach (var file in Directory.GetFiles(currentFolder).Where(x => x.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase)))
					{
						yield return new TFile(file, source);
					}
				}
			}
		}
	}

	public static byte[] LoadData(string file)
	{
		// read all bytes
		byte[] data = File.ReadAllBytes(file);
		// The whole array, tag included, goes to TLZF.Decompress; data without the tag is returned
		// as read.
		if (data.Length >= 4 && data[0] == 'T' && data[1] == 'r' && data[2] == 'a' && data[3] == 'f')
		{
			return TLZF.Decompress(data);
		}
		return data;
	}

	public static string LoadText(string file)
	{
		return Encoding.Default.GetString(LoadData(file));
	}

	public static Texture2D LoadImage(string file)
	{
		Texture2D tex = null;
		// check for cache file .pngx
		if (File.Exists(file + "x"))
		{
			// load and apply width * height
			byte[] data = File.ReadAllBytes(file + "x");
			// The cache file holds raw ARGB32 pixel bytes followed by width and height as two
			// 4-byte integers, the layout written by the else branch below.
			int width = BitConverter.ToInt32(data, data.Length - 8);
			int height = BitConverter.ToInt32(data, data.Length - 4);
			tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
			tex.LoadRawTextureData(data);
			tex.anisoLevel = 1;
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.filterMode = FilterMode.Point;
			tex.Apply();
		}
		else
		{
			// The 2x2 size is a placeholder, since Texture2D.LoadImage resizes the texture to the
			// decoded image.
			tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			tex.LoadImage(LoadData(file));
			tex.anisoLevel = 1;
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.filterMode = FilterMode.Point;
			// save as .pngx
			if (TAssets.RenderPNGs)
			{
				byte[] raw = tex.GetRawTextureData();
				using (FileStream fs = File.Create(file + "x", 2048))
				{
					using (BinaryWriter bw = new BinaryWriter(fs))
					{
						bw.Write(raw);
						bw.Write(tex.width);
						bw.Write(tex.height);
					}
				}
			}
		}
		return tex;
	}

	public static AudioClip LoadSound(string file)
	{
		WWW www = new WWW("file://" + file);
		string name = System.IO.Path.GetFileNameWithoutExtension(file);
		// Blocks the calling thread until the load finishes, yielding its time slice on each pass.
		while (!www.isDone)
		{
			Thread.Yield();
		}
		AudioClip audioClip = www.GetAudioClip();
		audioClip.name = name;
		if (TAssets.RenderOGGs)
		{
			// GetData fills the samples of all channels interleaved, which is why the buffer size
			// is samples times channels.
			float[] data = new float[audioClip.samples * audioClip.channels];
			audioClip.GetData(data, 0);
			byte[] raw = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				// Samples run from -1 to 1 and are kept as unsigned bytes: -1 as 0, 1 as 255.
				raw[i] = (byte)((data[i] + 1f) * 127.5f);
			}
			byte[] comp = TLZF.Compress(raw);
			File.WriteAllBytes(file + "x", comp);
		}
		return audioClip;
	}

	public static void DeleteEmptyDirs(string dir)
	{
		// Children are handled first, so a folder left empty after its subfolders are deleted is
		// removed too; dir itself is also deleted if it ends up empty.
		foreach (string subdir in Directory.EnumerateDirectories(dir))
			DeleteEmptyDirs(subdir);
		if (!Directory.EnumerateFileSystemEntries(dir).Any())
			Directory.Delete(dir);
	}
}
