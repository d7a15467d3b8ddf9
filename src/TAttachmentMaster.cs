/*
 * Three-value enum that JSON stores by member name, not number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonConverter(typeof(StringEnumConverter))]
public enum TAttachmentMaster
{
    Release,
    Player,
    Opponent
}
