/*
 * Rule-driven AI whose rules come from the character's rule set asset; this class only supplies
 * those rules to its base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class TKokiri : TRuleBasedAI
{
    public TKokiri(TPlayer player) : base("Kokiri AI", player)
    {

    }

    protected override IEnumerable<TBaseRule> EnumerateRules()
    {
        //Retorna as regras específicas do personagem em questão
        TRuleSet rulesSet = TAssets.GetCharacterRules(Player.Character);
        // The iterator body runs lazily, so the rule set is fetched when enumeration starts. Rules
        // are yielded category by category: attack, defense, movement, give space, engage, attack
        // sequence, then action sequence.
        foreach (TAttackRule toReturn in rulesSet.AttackRules)
        {
            yield return toReturn;
        }

        foreach (TDefenseRule toReturn in rulesSet.DefenseRules)
        {
            yield return toReturn;
        }

        foreach (TMovementRule toReturn in rulesSet.MovementRules)
        {
            yield return toReturn;
        }

        foreach (TGiveSpaceRule toReturn in rulesSet.GiveSpaceRules)
        {
            yield return toReturn;
        }

        foreach (TEngageRule toReturn in rulesSet.EngageRules)
        {
            yield return toReturn;
        }

        foreach (TAttackSequenceRule toReturn in rulesSet.AttackSequenceRules)
        {
            yield return toReturn;
        }

        foreach (TActionSequenceRule toReturn in rulesSet.ActionSequenceRules)
        {
            yield return toReturn;
        }
    }
}
