using System;
using Newtonsoft.Json;
using UnityEngine;


/// <summary>
/// Damage goes through the balancing converter, so the file may hold a balancing key instead of a
/// number.
/// </summary>
[System.Serializable]
public class TDamageParameters : TAsset
{
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float Damage { get; set; }
    public bool Kill { get; set; }
    public float PowerOnHit { get; set; }
    public float PowerGivenOnHit { get; set; }
    public float ElementalOnHit { get; set; }
    public float ElementalGivenOnHit { get; set; }
    public bool AddsDizzy { get; set; }
    public int HitCount { get; set; }               // Quantidade de golpes de combo que isso causa (A trilha de som é tocada esse número de vezes e geradas esse número de centelhas)
    [JsonConverter(typeof(TConverter_SparkParameters))] public TSparkParameters[] Sparks { get; set; }
    [JsonConverter(typeof(TConverter_SoundParameters))] public TSoundParameters[] Sounds { get; set; }

    /// <summary>
    /// Defaults apply when a field is missing from the file: one hit, and both kill and dizzy
    /// enabled.
    /// </summary>
    public TDamageParameters()
    {
        HitCount = 1;
        Kill = true;
        AddsDizzy = true;
    }
};
