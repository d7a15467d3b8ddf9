/*
 * Describes what an attack does on an animation frame, such as an impulse, sparks, sounds, damage,
 * shake or effect, with its settings read from JSON. One event can cover several frames through
 * Frames or a From–To range. SpawnSubevents expands such an event into single-frame copies.
 * InitializeAsset then shifts Frame to zero-based and initializes the nested parameter objects
 * under readable labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

[System.Serializable]
public class TAttackEvent : TAsset
{
    public string Node { get; set; }
    public TAttackEventType Type { get; set; }

    public int Frame { get; set; }

    public int[] Frames { get; set; }

    public int From { get; set; }
    public int To { get; set; }

    public int StartingFrame { get { return Frame; } set { Frame = value; } }

    public int[] AnimationBound { get; set; }

    public string Description { get; set; }
    public string Message { get; set; }
    public TImpulseParameter Impulse { get; set; }

    [JsonConverter(typeof(TConverter_SparkParameters))]
    public TSparkParameters[] Sparks { get; set; }

    public TSparksParametersOverride SparksOverride { get; set; }

    [JsonConverter(typeof(TConverter_SoundParameters))]
    public TSoundParameters[] Sounds { get; set; }

    public TSoundParameters[] SoundsParams { get; set; }

    public TDamageParameters Damage { get; set; }
    public int Pause { get; set; }
    public TShakeParameters Shake { get; set; }

    [JsonConverter(typeof(TConverter_EffectParameters))]
    public TEffectParameters[] Effect { get; set; }

    public float Random { get; set; }

    public float X { get; set; }
    public float Y { get; set; }

    public TAttackEvent()
    {
        Type = TAttackEventType.Ignore;
        // -1 means no frame is set, and InitializeAsset clamps it to 0. From and To at -1 likewise
        // mean no range.
        Frame = -1;
        Frames = null;
        Description = "";
        Message = null;
        Impulse = null;
        Sparks = null;
        SparksOverride = null;
        Sounds = null;
        Damage = null;
        Random = 1f;
        Shake = null;
        Effect = null;
        From = -1;
        To = -1;
    }

    public override void InitializeAsset(string assetName)
    {
        // Frame is read as 1-based, so 1 becomes 0 and the default -1 also becomes 0. The labels
        // add 1 back to show the 1-based number.
        Frame = Mathf.Max(0, Frame - 1);
        Impulse?.InitializeAsset(string.Format("{0} {1} event (Frame {2})", Node, nameof(Impulse), Frame + 1));
        Damage?.InitializeAsset(string.Format("{0} {1} event (Frame {2})", Node, nameof(Damage), Frame + 1));
        Shake?.InitializeAsset(string.Format("{0} {1} event (Frame {2})", Node, nameof(Shake), Frame + 1));
        SparksOverride?.InitializeAsset(string.Format("{0} {1} event (Frame {2})", Node, nameof(SparksOverride), Frame + 1));
    }

    /// <summary>
    /// The copy shares the same parameter object references. It sets Frames to null and leaves From
    /// and To at -1, so a copy is never expanded again.
    /// </summary>
    TAttackEvent SpawnSubevent()
    {
        return new TAttackEvent()
        {
            Type = Type,
            Frame = Frame,
            Frames = null,
            Description = Description,
            Message = Message,
            Impulse = Impulse,
            Sparks = Sparks,
            Sounds = Sounds,
            SoundsParams = SoundsParams,
            SparksOverride = SparksOverride,
            Damage = Damage,
            Pause = Pause,
            Shake = Shake,
            X = X,
            Y = Y,
            Effect = Effect,
            Random = Random,
            AnimationBound = AnimationBound,
        };
    }

    public IEnumerable<TAttackEvent> SpawnSubevents()
    {
        // Because this method is an iterator, this check runs on first enumeration, not when the
        // method is called.
        this.Assert(Frames != null, "Tentando criar subeventos de um evento que não possui subeventos");

        foreach (var frame in Frames)
        {
            TAttackEvent e = SpawnSubevent();
            e.Frame = frame;
            yield return e;
        }

        // The range is inclusive and comes after the listed Frames. For example, Frames {3, 5}
        // with From 8 and To 10 gives frames 3, 5, 8, 9, 10.
        if (From != -1 && To != -1)
        {
            for (int i = From; i <= To; i++)
            {
                TAttackEvent e = SpawnSubevent();
                e.Frame = i;
                yield return e;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("{0} - {1}", Frame, Type);
    }
}
