/*
 * Serializable dash kinds, written to JSON by name; None is zero.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.CompilerServices;

[Serializable, JsonConverter(typeof(StringEnumConverter))]
public enum TDashType
{
    None,
    Weak,
    Strong,
    Running
}
