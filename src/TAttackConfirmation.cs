/*
 * Two-value result enum; JSON text must match the spelling Successfull exactly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

[JsonConverter(typeof(StringEnumConverter))]
public enum TAttackConfirmation
{
    Successfull,
    Failed,
}
