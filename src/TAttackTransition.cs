using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

[System.Serializable]
public class TAttackTransition : TAsset
{
    // AttackType, TransitionAnimation e TransitionImpulse servem pra indicar que o ataque começou, melhor jeito de saber sempre
    public TAttackType Attack = TAttackType.None;
    public int TransitionAnimation = -1;
    public TImpulseParameter TransitionImpulse = null;

    public string Name { get; set; }               // Nome da transição
    public string Goto { get; set; } = null;       // Nome da ação pra qual você vai transicionar (Assumindo que essa não é terminal)
    public int Frame { get; set; } = -1;            // Não usado, Frame em que essa transição acontece, usado externamente
    public int FirstEnabledFrame { get; set; } = 1; // Primeiro frame em que a transição pode acontecer
    public int LastEnabledFrame { get; set; } = 9999;  // Último frame em que a transição pode acontecer
    public int FirstEnabledFrame2 { get; set; } = -1;  // Primeiro frame alternativo em que a transição pode acontecer
    public int LastEnabledFrame2 { get; set; } = -1;   // Último frame alternativo em que a transição pode acontecer
    public bool WaitUntilTheAnimationEnds { get; set; } = false; // Não usado

    /// <summary>
    /// Enables the transition only on the given frame: the window is [value - 1, value), so a value
    /// of 10 makes it fire only on frame 9, since IsEnabled treats LastEnabledFrame as exclusive.
    /// </summary>
    public int WaitForFrame { set { FirstEnabledFrame = value - 1; LastEnabledFrame = value; } } // Habilita a transição só no frame indicado

    public float DamageMultiplier { get; set; } // multiplicador de dano que a hitbox ativa durante essa transição atribui para essa ação (Ou o ataque todo se só tiver uma transição? Acho que sim)
    public float Power { get; set; } = 0;   // Ganho de especial ao bater nesta hitbox
    public float Elemental { get; set; } = 0; // Ganho de elemental ao bater nesta hitbox


    public bool Counterable { get; set; } = true;  // Se roubos podem quebrar esse ataque
    public int CounterStart { get; set; }    // Quando que pode ser roubado a partir de
    public int CounterEnd { get; set; }      // Até quando que dá para ser roubado
    public bool NeedsHitConfirm { get; set; } = false; // Não acontece caso colida com um escudo oponente

    public TAttackTransition()
    {
        Counterable = true;
        Power = 0;
        Elemental = 0;
        Attack = TAttackType.None;
        TransitionAnimation = -1;
        TransitionImpulse = null;
    }

    public override void InitializeAsset(string assetName)
    {
        base.InitializeAsset(assetName);

        Name = assetName;

        TransitionImpulse?.InitializeAsset(assetName + " - TransitionImpulse");
    }

    /// <summary>
    /// Goto names that end the action rather than jump to another one; IsTerminal compares exact,
    /// case-sensitive strings.
    /// </summary>
    static readonly string[] terminals = new[]
    {
        "End", "EndAsIs",
        "EndLanding", "EndStanding", "EndDucking", "EndFlying", "EndCrawling",
        "EndDashingForward", "EndDashingBackwards"
    };

    /// <summary>
    /// A null Goto is never terminal.
    /// </summary>
    public bool IsTerminal => terminals.Contains(Goto);
    /// <summary>
    /// Both windows are half-open, first inclusive and last exclusive; with the defaults the main
    /// window is frames 1 to 9998 and the alternative window (-1, -1) is always empty.
    /// </summary>
    public bool IsEnabled(int frame, bool hitIsConfirmed)
    {
        // && binds tighter than ||, so this reads as (window 1) or (window 2).
        bool inWindow = FirstEnabledFrame <= frame && frame < LastEnabledFrame || FirstEnabledFrame2 <= frame && frame < LastEnabledFrame2;
        // Transitions that need a hit confirm stay closed until the hit lands; the others ignore
        // the flag.
        bool confirmed = !NeedsHitConfirm || hitIsConfirmed;
        return inWindow && confirmed;
    }
    public override string ToString()
    {
        return $"Goto {Goto}";
    }
};

[System.Serializable]
public class TAttackTransition_Input : TAttackTransition
{
    [JsonIgnore]
    List<string> inputs; // Cache de quando Inputs é chamado

    public TPlayerType InputSource { get; set; } = TPlayerType.Player; // Controle que deve ser apertado para ativar essa transição. Player = qualquer um
    public string Input { get; set; } = null;  // Botão que deve ser pressionado para ativar essa transição
    public string Input2 { get; set; } = null;
    public string Input3 { get; set; } = null;
    public string Input4 { get; set; } = null;
    public string Input5 { get; set; } = null;
    public string Input6 { get; set; } = null;
    public string Input7 { get; set; } = null;
    public int InputFrames { get; set; } = 1;

    /// <summary>
    /// Built on first access and cached, so changing Input..Input7 after that has no effect on this
    /// list.
    /// </summary>
    [JsonIgnore]
    public List<string> Inputs
    {
        get
        {
            if (inputs == null)
            {
                inputs = new List<string>();

                // Input is added even when null, so the list always has at least one entry; the
                // others are skipped when null.
                inputs.Add(Input);
                if (Input2 != null) inputs.Add(Input2);
                if (Input3 != null) inputs.Add(Input3);
                if (Input4 != null) inputs.Add(Input4);
                if (Input5 != null) inputs.Add(Input5);
                if (Input6 != null) inputs.Add(Input6);
                if (Input7 != null) inputs.Add(Input7);
            }
            return inputs;
        }
    }

    public int ReleaseFrames { get; set; } // Nunca deveria ser < InputFrames

    public TAttackTransition_Input()
    {
        InputSource = TPlayerType.Player;
        Input = null;
        Input2 = null;
        Input3 = null;
        Input4 = null;
        Input5 = null;
        Input6 = null;
        Input7 = null;
        InputFrames = 1;
    }

    public TAttackTransition_Input(string input)
    {
        InputSource = TPlayerType.Player;
        Input = input;
        Input2 = null;
        Input3 = null;
        Input4 = null;
        Input5 = null;
        Input6 = null;
        Input7 = null;
        InputFrames = 1;
    }
}
