using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// One attack definition: its cost, inputs, start conditions, cancel rules and node state machine.
/// </summary>
[System.Serializable]
public class TAttackParameters : TAsset
{
    public int Priority;

    // Dano base do ataque
    [JsonConverter(typeof(TConverter_BalancingFloat))]
    public float Power;

    // Dano do elemental desse ataque
    public int Elemental;
    
    // Dano base do cancelamento
    [JsonConverter(typeof(TConverter_BalancingFloat))]
    public float CancelationPower;

    // Dano do elemental do cancelamento
    public int CancelationElemental;

    // Nome lógico do ataque.
    public string Name { get; set; } = "";

    // Identificador do ataque.
    public TAttackType AttackType { get; set; } = TAttackType.Undefined;

    // Estado(s) a partir do(s) qual(is) o ataque pode ser iniciado.
    public TPositionState PositionState { get; set; } = TPositionState.Ground;
    public TPositionState PositionState2 { get; set; } = TPositionState.Undefined;

    // Se este ataque precisa que o personagem esteja na parede para acontecer.
    public bool RequiresWall { get; set; } = false;

    public bool isCanceled;

    /// <summary>
    /// Classification relies on the declared order of TAttackType. The bounds are exclusive, so
    /// NeutralAttacks, GrappleAttacks and SpellAttacks themselves fall through to Super, as do values outside the
    /// ranges.
    /// </summary>
    public TDamageType DamageType
    {
        get
        {
            if (AttackType > TAttackType.NeutralAttacks && AttackType < TAttackType.GrappleAttacks)
                return TDamageType.Normal;
            else if (AttackType > TAttackType.GrappleAttacks && AttackType < TAttackType.SpellAttacks)
                return TDamageType.Grapple;
            else if (AttackType > TAttackType.SpellAttacks && AttackType < TAttackType.SuperAttacks)
                return TDamageType.Special;
            return TDamageType.Super;
        }
    }
    public bool IsNormal { get { return DamageType == TDamageType.Normal; } }
    
    public bool IsGrapple { get { return DamageType == TDamageType.Grapple; } }
    
    public bool IsAirGrapple { get { return DamageType == TDamageType.Grapple && PositionState == TPositionState.Air; } }
    
    public bool IsNormalOrGrapple { get { return IsNormal || IsGrapple; } }

    public bool IsSpecial { get { return DamageType == TDamageType.Special; } }

    public bool IsSuper { get { return DamageType == TDamageType.Super; } }

    // Inputs possíveis para iniciar/continuar o ataque.
    public string Input { get; set; }
    public string Input2 { get; set; }
    public string Input3 { get; set; }
    public string Input4 { get; set; }
    public string Input5 { get; set; }
    public string Input6 { get; set; }
    public string Input7 { get; set; }    

    // Número de frames de tolerância entre a apertada do botão e a efetiva execução do ataque.
    public int InputFrames { get; set; } = 1;

    // O ataque só acontence se o player estiver próximo do oponente
    public bool IsClose { get; set; } = false; 
    /// <summary>
    /// Maximum distance to the opponent for IsClose attacks, in the units of DistanceToOpponnent.
    /// </summary>
    private int IsCloseDist = 37;

    public TAttackType[] CancelableWith_HitConfirm { get; set; } = new TAttackType[0];
    public TAttackType[] CancelableWith_NoHitConfirm { get; set; } = new TAttackType[0];
    public TAttackType[] CancelableWith_HitConfirmWithCost { get; set; } = new TAttackType[0];
    public TAttackType[] CancelableWith_NoHitConfirmWithCost { get; set; } = new TAttackType[0];

    public int BufferDuration { get; set; } = 4;

    public bool UseDarkerBackground { get; set; }

    // Pausa que pode acontecer no início do startup caso o golpe seja cancelado.
    public int StartupPauseDuration { get; set; } = 0;

    public bool UsePreAttackImpulse { get; set; } = true;

    // Se o personagem que usou esse ataque precisa estar como afetado pela gravidade.
    public bool RequiresGravity { get; set; } = false;

    // A velocidade de knockback desse ataque  é invertida?
    public bool HasReverseKnockback { get; set; } = true;

    // Esse ataque vai dar o efeito ui do elemental no HUD
    public bool UseElemental { get; set; } = false;

    public TImpulseParameter PreCancelationImpulse { get; set; } = null;

    // Primeiro nó da FSM do ataque.
    public TAttackNode InitialNode { get; set; } = null;

    // Nós da FSM do ataque.
    public Dictionary<string, TAttackNode> Nodes { get; set; } = new Dictionary<string, TAttackNode>();

    // Este ataque é contra-atacável?
    public bool Counterable { get; set; } = false;

    // Início do intervalo de frames onde este contra-ataque pode acontecer.
    public int CounterStart { get; set; } = -1;

    // Fim do intervalo de frames onde este contra-ataque pode acontecer.
    public int CounterEnd { get; set; } = -1;

    public TAttackParameters() : base()
    {
    }

    /// <summary>
    /// Same precedence as TAttackNode.IsCompatible. As a fallback, a normal attack can always be
    /// cancelled into a special or super, but only on hit confirm.
    /// </summary>
    public TAttackCompatibility IsCompatible(TAttackParameters attack)
    {
        if (CancelableWith_NoHitConfirm.Contains(attack.AttackType) || 
            (CancelableWith_NoHitConfirm.Length > 0 && CancelableWith_NoHitConfirm[0] == TAttackType.All))
            return TAttackCompatibility.Compatible;

        if (CancelableWith_NoHitConfirmWithCost.Contains(attack.AttackType) ||
            (CancelableWith_NoHitConfirmWithCost.Length > 0 && CancelableWith_NoHitConfirmWithCost[0] == TAttackType.All))
            return TAttackCompatibility.CompatibleWithCost;

        if (CancelableWith_HitConfirm.Contains(attack.AttackType) ||
            (CancelableWith_HitConfirm.Length > 0 && CancelableWith_HitConfirm[0] == TAttackType.All))
            return TAttackCompatibility.NeedsHitConfirm;

        if (CancelableWith_HitConfirmWithCost.Contains(attack.AttackType) ||
            (CancelableWith_HitConfirmWithCost.Length > 0 && CancelableWith_HitConfirmWithCost[0] == TAttackType.All))
            return TAttackCompatibility.NeedsHitConfirmWithCost;

        if (IsNormal)
        {
            if (attack.IsSpecial || attack.IsSuper)
                return TAttackCompatibility.NeedsHitConfirm;
        }

        return TAttackCompatibility.Incompatible;

    }

    public override void InitializeAsset(string assetName)
    {
        base.InitializeAsset(assetName);
        this.Assert(Input != null, "O ataque deve ter algum input");
        this.Assert((AttackType != TAttackType.None) && (AttackType != TAttackType.Undefined), "O ataque está com um tipo inválido");
        this.Assert(PositionState != TPositionState.Undefined, "O estado de posição deste ataque não foi definido");
        this.Assert(InitialNode != null, "O ataque deve ter um nó inicial");

        // An empty asset name falls back to the attack type's name.
        Name = (assetName == "") ? AttackType.ToString() : Name;

        PreCancelationImpulse?.InitializeAsset("PreCancelationImpulse");
        InitialNode?.InitializeAsset("InitialNode");

        // Zero means unset, so cancelling costs the same as a normal start.
        if(CancelationPower == 0)
            CancelationPower = Power;

        if (CancelationElemental == 0)
            CancelationElemental = Elemental;

        // Nodes are initialized with their dictionary key as their name. Their cancel lists
        // default to empty arrays, so the parent's lists are copied only when the JSON explicitly
        // set a node list to null.
        foreach (var node in Nodes)
        {
            node.Value.InitializeAsset(node.Key);
            if (node.Value.CancelableWith_HitConfirm == null)
                node.Value.CancelableWith_HitConfirm = CancelableWith_HitConfirm;
            if (node.Value.CancelableWith_NoHitConfirm == null)
                node.Value.CancelableWith_NoHitConfirm = CancelableWith_NoHitConfirm;
            if (node.Value.CancelableWith_HitConfirmWithCost == null)
                node.Value.CancelableWith_HitConfirmWithCost = CancelableWith_HitConfirmWithCost;
            if (node.Value.CancelableWith_NoHitConfirmWithCost == null)
                node.Value.CancelableWith_NoHitConfirmWithCost = CancelableWith_NoHitConfirmWithCost;
        }
    }

    /// <summary>
    /// Full check before starting an attack. Power and elemental are both judged against the
    /// current cancel cost. Elemental attacks also need the elemental unused and health at most
    /// 600.
    /// </summary>
    public bool HasPrerequisites(TPlayer player)
    {
        if (!player.CanAttack(this))
            return false;

        if (PositionState == TPositionState.BlockConfirm)
        {
            if (player.IsOnTheAir() || player.CurrentState.Guard <= 0)
            {
                return false;
            }
        }

        if (PositionState == TPositionState.Ducking && !player.IsDucking)
        {
            return false;
        }

        //Ataques só acontecem na distância certa do inimigo
        if (IsClose && player.DistanceToOpponnent > IsCloseDist)
            return false;

        // The secondary state Stand rules out starting this attack while ducking.
        if (PositionState2 == TPositionState.Stand && player.IsDucking)
            return false;

        if (player.HasEnoughPower(Power, player.CurrentCancelationCost) && player.HasEnoughElemental(Elemental, player.CurrentCancelationCost))
        {
            if (!UseElemental || (!player.CurrentState.IsElementalUsed && player.CurrentState.Health <= 600f))
            {
                if ((RequiresWall && player.IsOnTheWall()) || !RequiresWall)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Input-driven variant with fewer checks: no ducking, stance, elemental or gravity rules. The
    /// keys argument is not used.
    /// </summary>
    public TAttackConfirmation HasPrerequisites(TPlayer player, TInputKeys keys)
    {
        if (!player.CanAttack(this))
            return TAttackConfirmation.Failed;

        if (PositionState == TPositionState.BlockConfirm)
        {
            if (player.IsOnTheAir() || player.CurrentState.Guard <= 0)
            {
                return TAttackConfirmation.Failed;
            }
        }

        if (IsClose && player.DistanceToOpponnent > IsCloseDist)
            return TAttackConfirmation.Failed;

        if (player.HasEnoughPower(Power, player.CurrentCancelationCost))
        {
            if ((RequiresWall && player.IsOnTheWall()) || !RequiresWall)
                return TAttackConfirmation.Successfull;
        }

        return TAttackConfirmation.Failed;
    }

    public override string ToString()
    {
        return Name + " (" + AttackType.ToString() + ")";
    }
}
