/*
 * Holds a character's crawl impulses. InitializeAsset initializes each non-null TImpulseParameter
 * property with its property name, which becomes its Name only when the JSON gave none.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

using static UnityEngine.Mathf;

[System.Serializable]
public class TCrawlParameters : TAsset
{
    public TImpulseParameter RaiseImpulse { get; set; }
    public TImpulseParameter ForwardImpulse { get; set; }
    public TImpulseParameter BackwardImpulse { get; set; }
    public TImpulseParameter ForwardDashImpulse { get; set; }
    public TImpulseParameter BackwardDashImpulse { get; set; }

    public override void InitializeAsset(string assetName)
    {
        base.InitializeAsset(assetName);

        foreach (var property in this.GetAllPropertiesOfType<TImpulseParameter>())
            this.GetValueTyped<TImpulseParameter>(property)?.InitializeAsset(property.Name);
    }
}
