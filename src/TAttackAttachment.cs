/*
 * Holds an attachment's opponent animation IDs. OpponentAnimation reads and writes the first slot,
 * creating a one-element array when none exists yet.
 */
using Newtonsoft.Json;

[System.Serializable]
public class TAttackAttachment : TAsset
{
    public int[] OpponentAnimations { get; set; }

    public int OpponentAnimation
    {
        get
        {
            return OpponentAnimations[0];
        }
        set
        {
            if (OpponentAnimations == null)
                OpponentAnimations = new int[1] { value };
            else
                OpponentAnimations[0] = value;
        }
    }

    public TAttachmentMaster Master { get; set; }
}
