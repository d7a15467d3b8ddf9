/*
 * Effect targets stored by name in JSON: Player, Opponent or Scenario.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

[JsonConverter(typeof(StringEnumConverter))]
public enum TEffectTarget
{
    Player,
    Opponent,
    Scenario
}
