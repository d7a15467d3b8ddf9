using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// One state of an attack's state machine: animation, timed events, cancel windows and transitions
/// out.
/// </summary>
[System.Serializable]
public class TAttackNode : TAsset
{
    // Nome do nó. Default: Key do dicionário que contém o nó.
    public string Name { get; set; }

    // ID do nó.
    public string ID { get; set; } = "-1";

    // Mantém a animação atual da animação do personagem quando ele entra
    // em um ataque.
    public bool KeepCurrentAnimation { get; set; }

    // Identificador da animação.
    public int Animation { get; set; }

    // Índice da animação do ataque caso esteja combando com este node.
    public int AnimationInCombo { get; set; } = -1;

    // Efeitos colaterais quando esse ataque entra.
    public TAttackSideEffects SideEffects { get; set; }

    // Efeitos colaterais quando o oponente parar no hitstun/blockstun desse ataque.
    public TAttackSideEffects OpponentSideEffects { get; set; }

    // Próximo nó caso a animação acabe sem que o ataque sai do estado de AttackStartup/Active/Recovery.
    public TAttackTransition OnFinished { get; set; } = null;

    // Próximo nó caso o ataque bata no oponente ou o bloqueie.
    public TAttackTransition OnHitConfirm { get; set; }
    public TAttackTransition OnHitConnected { get; set; }

    // Próximo nó caso o esse ataque atinja o estado de BlockConfirm.
    public TAttackTransition OnBlockConfirm { get; set; }

    // Próximo nó subsequente de OnBlockConfirm caso o oponente golpeie na hora que o usuário tá bloqueando
    public TAttackTransition OnCounterConfirm { get; set; }

    // Próximo nó caso o personagem se encontre grudado no chão antes do nó acabar.
    public TAttackTransition OnGroundContact { get; set; } = null;

    // Próximo nó caso o personagem se encontre grudado na parede antes do nó acabar.
    public TAttackTransition OnWallContact { get; set; } = null;
    public TAttackTransition OnWallContact_NoDeadzone { get; set; } = null;

    // Próximo nó baseado no tempo que o personagem ficou naquele estado
    public TAttackTransition OnTime { get; set; } = null;

    // Próximo nó caso a partida tenha chegado em um fim dependendo da condição de vitória (a lista depende do status de fim do round)
    public TAttackTransition OnMatchEnded { get; set; } = null;

    // Lista do próximos nós caso algum botão seja pressionado.
    public TAttackTransition_Input[] OnInputs { get; set; } = null;

    /// <summary>
    /// Write-only shorthand that sets or replaces only the first entry of OnInputs.
    /// </summary>
    public TAttackTransition_Input OnInput
    {
        set
        {
            if (OnInputs == null)
                OnInputs = new TAttackTransition_Input[] { value };
            else
                OnInputs[0] = value;
        }
    }

    public TAttackTransition_Input[] OnReleaseInputs { get; set; } = null;

    public TAttackTransition_Input[] OnHoldInputs { get; set; } = null;

    // Duração da janela de double tap
    public int DoubleTapWindow { get; set; } = -1;

    // Transição do double tap para a frente
    public TAttackTransition OnDoubleTapForward { get; set; }
    public TAttackTransition OnDoubleTapBackwards { get; set; }

    // Transição do double tap para a baixo
    public TAttackTransition OnDoubleTapDownwards { get; set; }

    // Iníco do frame de cancelamento.
    public int FirstCancelationFrame { get; set; } = -1;

    // Fim do frame de cancelamento.
    public int LastCancelationFrame { get; set; } = -1;

    // O golpe conta como cancelamento quando está dentro da janela de cancelamento?
    public bool CountAsCancel { get; set; }

    // O personagem pode bloquear durante esta animação (se for a animação de ataque é opcional)
    public bool CanBeBlocked { get; set; } = true;

    // Define se o jogador pode bloquear o golpe logo no começo
    public int FirstDefensableFrame { get; set; } = 1;

    // Define até que frame o o jogador pode bloquear um golpe
    public int LastDefensableFrame { get; set; } = 9999;

    // Eventos disparados em frames da animação.
    public List<TAttackEvent> Events { get; set; } = new List<TAttackEvent>();

    /// <summary>
    /// Write-only parameters below are turned into frame-1 events by InitializeAsset and are not
    /// read anywhere else.
    /// </summary>
    public float PowerReceived { get; set; }

    public float PowerGiven { get; set; }

    public TImpulseParameter Impulse { private get; set; }

    public TImpulseParameter Impulse_P2 { private get; set; }

    public TImpulseParameter ClearImpulse { private get; set; }

    [JsonConverter(typeof(TConverter_SparkParameters))]
    public TSparkParameters[] Sparks { private get; set; } = null;

    [JsonConverter(typeof(TConverter_SoundParameters))]
    public TSoundParameters[] Sounds { private get; set; } = null;

    public TSoundParameters[] SoundsParams { private get; set; }

    [JsonConverter(typeof(TConverter_SoundParameters))]
    public TSoundParameters[] SoundsOptional { private get; set; }

    public string DebugMessage { get; set; } = null;

    // Caso esses attacks tenha um attachment
    public TAttackAttachment Attachment { get; set; } = null;

    // Caso esse nó é o nó de ataque, adiciona uma margem de segurança na distância do MatchCheck para evitar problemas
    public int SafeMarginX { get; set; }
    public int SafeMarginY { get; set; }

    // Lista de ataques que podem continuar a chain do nó
    public TAttackType[] CancelableWith_HitConfirm { get; set; } = new TAttackType[0];
    public TAttackType[] CancelableWith_NoHitConfirm { get; set; } = new TAttackType[0];
    public TAttackType[] CancelableWith_HitConfirmWithCost { get; set; } = new TAttackType[0];
    public TAttackType[] CancelableWith_NoHitConfirmWithCost { get; set; } = new TAttackType[0];

    /// <summary>
    /// Lists are checked from most to least permissive, and the first match wins. TAttackType.All
    /// counts only as the first element of a list.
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

        return TAttackCompatibility.Incompatible;
    }

    /// <summary>
    /// Order matters: shorthand fields become events, multi-frame events are expanded, events are
    /// sorted, and only then each event converts its frame to 0-based.
    /// </summary>
    public override void InitializeAsset(string assetName)
    {
        base.InitializeAsset(assetName);
        Name = assetName;

        // Every TAttackTransition property is initialized by reflection, named after the property,
        // and null ones are skipped.
        foreach (var reference in this.GetAllPropertiesOfType<TAttackTransition>())
        {
            reference.GetValueTyped<TAttackTransition>(this)?.InitializeAsset(reference.Name);
        }

        if (OnInputs != null)
            foreach (var input in OnInputs)
            {
                input.InitializeAsset("OnInput: " + input.Input + (input.InputSource == TPlayerType.Opponent ? " (Opponent)" : ""));
            }

        if (OnReleaseInputs != null)
            foreach (var input in OnReleaseInputs)
            {
                input?.InitializeAsset("OnReleaseInput: " + input.Input + (input.InputSource == TPlayerType.Opponent ? " (Opponent)" : ""));
            }

        if (OnHoldInputs != null)
            foreach (var input in OnHoldInputs)
            {
                input?.InitializeAsset("OnHoldInput: " + input.Input + (input.InputSource == TPlayerType.Opponent ? " (Opponent)" : ""));
            }

        if (Impulse != null)
            Events.Add(new TAttackEvent { Type = TAttackEventType.Impulse, Frame = 1, Impulse = Impulse });
        if (Impulse_P2 != null)
            Events.Add(new TAttackEvent { Type = TAttackEventType.Impulse_P2, Frame = 1, Impulse = Impulse_P2 });
        if (ClearImpulse != null)
            Events.Add(new TAttackEvent { Type = TAttackEventType.ClearImpulse, Frame = 1, Impulse = ClearImpulse });

        if (Sparks != null)
            Events.Add(new TAttackEvent { Type = TAttackEventType.Sparks, Frame = 1, Sparks = Sparks });
        if (Sounds != null)
            Events.Add(new TAttackEvent { Type = TAttackEventType.Sound, Frame = 1, Sounds = Sounds, SoundsParams = SoundsParams });

        // Optional sounds play on half of the occasions.
        if (SoundsOptional != null)
            Events.Add(new TAttackEvent { Type = TAttackEventType.Sound, Frame = 1, Random = .5f, Sounds = SoundsOptional });

        // Iterates backwards because expanded events are appended to the end; those are never
        // revisited, since they have no Frames.
        for (int i = Events.Count - 1; i >= 0; i--)
        {
            var attackEvent = Events[i];
            if (attackEvent.Frames != null)
            {
                Events.Remove(attackEvent);
                Events.AddRange(attackEvent.SpawnSubevents());
            }
        }

        // List.Sort is unstable. On equal frames the later comparers return 1 for pause events,
        // pushing them after other events on that frame. The comparison is inconsistent, so the
        // result is not guaranteed.
        Events.Sort((x, y) =>
        {
            return x.Frame.CompareTo(y.Frame);
        });
        Events.Sort((x, y) =>
        {
            return (x.Frame != y.Frame || (x.Type != TAttackEventType.CharacterPause && x.Type != TAttackEventType.CharacterPause_P2 && x.Type != TAttackEventType.CharactersPause)) ? x.Frame.CompareTo(y.Frame) : 1;
        });
        Events.Sort((x, y) =>
        {
            return (x.Frame != y.Frame || (x.Type != TAttackEventType.CharacterPause && x.Type != TAttackEventType.CharacterPause_P2 && x.Type != TAttackEventType.CharactersPause)) ? x.Frame.CompareTo(y.Frame) : 1;
        });

        foreach (TAttackEvent attackEvent in Events)
        {
            attackEvent.InitializeAsset(Name);
        }
    }

    /// <summary>
    /// -1 on either bound leaves that side open. With both at -1 every frame is cancelable.
    /// </summary>
    public bool IsFrameCancelable(int frame)
    {
        return (FirstCancelationFrame <= frame || FirstCancelationFrame == -1) && (frame <= LastCancelationFrame || LastCancelationFrame == -1);
    }

    /// <summary>
    /// Both bounds are inclusive. The defaults 1..9999 cover any practical frame while CanBeBlocked
    /// is true.
    /// </summary>
    public bool IsDefensable(int frame)
    {
        return CanBeBlocked && FirstDefensableFrame <= frame && frame <= LastDefensableFrame;
    }

    public override string ToString()
    {
        return Name;
    }
}
