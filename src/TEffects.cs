/*
 * Sends each non-null effect to the calling player or to that player's opponent, depending on its
 * target. Scenario-targeted effects are accepted but do nothing, and any other target value
 * throws.
 */
using System;
using System.Linq;

public static class TEffects
{
    public static void CreateEffect(TPlayer caller, TEffectParameters[] effects)
    {
        if (effects == null)
        {
            return;
        }

        var list = effects.Where(x => x != null);
        foreach (var effect in list)
        {
            switch (effect.Target)
            {
                case TEffectTarget.Player:
                    caller.ApplyEffect(effect);
                    break;
                case TEffectTarget.Opponent:
                    caller.Opponent.ApplyEffect(effect);
                    break;
                case TEffectTarget.Scenario: break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
