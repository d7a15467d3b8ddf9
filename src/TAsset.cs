/*
 * Base for JSON-backed assets: subclasses override the InitializeAsset hook, and static helpers
 * write objects as indented JSON or read them from a TFile, from text loaded through TFileSystem,
 * or from raw JSON.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class TAsset
{
    public virtual void InitializeAsset(string assetName) { }
    public static string ToJson<T>(T loadable)
    {
        // Values equal to their type default (0, false, null) are left out, so reading back
        // restores constructor defaults instead: a Friction of 0 returns as 1.1.
        var config = new JsonSerializerSettings() 
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Converters = { new TConverter_Vector2() }
        };
        return JsonConvert.SerializeObject(loadable, Formatting.Indented, config);
    }

    public static T FromJson<T>(TFile file)
    {
        return JsonConvert.DeserializeObject<T>(TFileSystem.LoadText(file.Path));
    }
    
    public static T FromJson<T>(string jsonOrPath)
    {
        return JsonConvert.DeserializeObject<T>(TFileSystem.LoadText(jsonOrPath));
    }
    
    public static T FromJsonTxt<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }



}
