/*
 * Lists one character's rules by kind. Each array defaults to empty, so a missing JSON key means
 * no rules. InitializeAsset has every action-sequence rule parse its actions.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

using static UnityEngine.Mathf;

[System.Serializable]
public class TRuleSet : TAsset
{
    public string Character { get; set; } = "";

    public TAttackRule[] AttackRules { get; set; } = new TAttackRule[0];
    public TDefenseRule[] DefenseRules { get; set; } = new TDefenseRule[0];
    public TMovementRule[] MovementRules { get; set; } = new TMovementRule[0];
    public TGiveSpaceRule[] GiveSpaceRules { get; set; } = new TGiveSpaceRule[0];
    public TEngageRule[] EngageRules { get; set; } = new TEngageRule[0];
    public TAttackSequenceRule[] AttackSequenceRules { get; set; } = new TAttackSequenceRule[0];

    public TActionSequenceRule[] ActionSequenceRules { get; set; } = new TActionSequenceRule[0];

    public override void InitializeAsset(string assetName)
    {
        base.InitializeAsset(assetName);
        // A JSON null replaces the empty default with null, so this guard keeps the loop from
        // throwing.
        if (ActionSequenceRules == null) return;
        foreach (var item in ActionSequenceRules)
        {
            item.ParseActions();
        }
    }
}
