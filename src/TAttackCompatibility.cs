/*
 * Five-level enum stored in JSON by name; declaration order fixes underlying values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonConverter(typeof(StringEnumConverter))]
public enum TAttackCompatibility
{
    Compatible,
    CompatibleWithCost,
    NeedsHitConfirm,
    NeedsHitConfirmWithCost,
    Incompatible
}
