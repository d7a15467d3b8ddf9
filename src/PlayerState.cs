using System;
using System.Collections.Generic;

/// <summary>
/// Per-fighter match state; [Serializable] lets Unity store it, but property values are kept only
/// where a serializer reads them, so public fields behave differently from auto-properties here.
/// </summary>
[Serializable]
public class PlayerState
{

    #region Getters and Setters

    public TPlayer.TPlayerDamageState DamageState { get; set; }

    // atual animação que pretagonista se encontra
    public TAnimation CurrentAnimation { get; set; }

    // Estado de ataque do protagonista
    public TPlayer.TPlayerAttackingState AttackState { get; set; }

    // Último ataque bem-sucedido, coleta parâmetros de ataque
    public TAttackParameters LastSuccessfullAttack { get; set; }

    // Efeitos de vibração na tela
    public TShakeParameters CurrentShake { get; set; }

    // Última posição do protagonista
    public BVector2 LastPosition { get; set; }

    // Última diferença de posição do protagonista em relação a anterior (posição atual)
    private BVector2 lastDiffPosition;
    /// <summary>
    /// Plain backing field with a pass-through setter; any check or side effect on position change
    /// belongs in this setter.
    /// </summary>
    public BVector2 LastDiffPosition { 
        get => lastDiffPosition; 
        set {
            lastDiffPosition = value;
        }
    }

    // Offset que aplica ao personagem para posições relativas dependendo dos golpes (espadas, machados etc)
    public BVector2 Offset { get; set; }

    // Impulsos aplicados ao personagem
    public string AppliedImpulses { get; set; }

    #endregion

    #region Physics

    #region Movement Horizontal
    /// <summary>
    /// Velocidade horizontal atual do jogador.
    /// </summary>
    public float SpeedX { get; set; }

    /// <summary>
    /// Velocidade vertical atual do jogador.
    /// </summary>
    public float SpeedY { get; set; }

    /// <summary>
    /// Velocidade horizontal máxima do jogador.
    /// </summary>
    public float MaxSpeedX { get; set; }

    /// <summary>
    /// Velocidade vertical máxima do jogador.
    /// </summary>
    public float MaxSpeedY { get; set; }

    /// <summary>
    /// Última velocidade horizontal do jogador.
    /// </summary>
    public float LastSpeedX { get; set; }

    /// <summary>
    /// Última velocidade vertical do jogador.
    /// </summary>
    public float LastSpeedY { get; set; }

    public float Friction { get; set; }

    /// <summary>
    /// Desaceleração ao longo do tempo ao longo do eixo X
    /// </summary>
    public float Damping { get; set; }
    #endregion

    #region Movement Vertical
    /// <summary>
    /// Desaceleração ao longo do tempo ao longo do eixo Y.
    /// </summary>
    public float DampingY { get; set; }

    // Aceleração da gravidade
    public float Gravity { get; set; }

    // Gravidade em X
    public float GravityX { get; set; }
    #endregion

    #region Projectile Functions
    /// <summary>
    /// Contador de pausa do jogador.
    /// </summary>
    public int PauseCounter { get; set; }
    // Pausa dada por super ou ataque que deu KO
    public bool IsPauseSuperOrKO { get; set; }

    // Indica se o personagem está pausado 
    public bool IsPaused => PauseCounter >= 0;

    /// <summary>
    /// Tempo de viagem de um impulso.
    /// </summary>
    public int ImpulseTravelTime { get; set; }

    /// <summary>
    /// Velocidade de viagem horizontal de um impulso.
    /// </summary>
    public float ImpulseTravelSpeedX;

    /// <summary>
    /// Velocidade de viagem vertical de um impulso.
    /// </summary>
    public float ImpulseTravelSpeedY;
    #endregion

    #region Placeholder
    /// <summary>
    /// Public field in the Placeholder region, kept next to the physics values.
    /// </summary>
    public bool IsBreakable;
    #endregion
    #endregion

    /// <summary>
    /// Public field, not a property, so it is stored by field-based serialization.
    /// </summary>
    public bool islocal;

    public bool JuggleFree { get; set; }
    public float Health { get; set; }
    public float Guard { get; set; }    
    public float Dizzy { get; set; }
    public int Juggle { get; set; }
    public bool GuardBreaked { get; set; }
    public float Power { get; set; }
    public float Elemental { get; set; }

    public bool IsHardknock { get; set; }

    // Ignora Colisão com os inimigos
    public bool IgnoreHit { get; set; }

    // Energia elemental usada no cado do Krohnen ativar o hyper para limpar a tela
    public bool IsElementalUsed { get; set; }

    // Estado do jogador (andando, rolando, defendendo, etc)
    public TPlayerState State { get; set; }

    // fila de animações a serem executadas
    public List<int> AnimationQueue { get; set; }

    // Frame da animação atual
    public int CurrentFrame { get; set; }

    // Ação executada ao fim da animação de antecipação
    public System.Action PostAnticipationAction { get; set; }

    // Indica se o personaf=gem está em block stun
    public bool IsInBlockStun { get; set; }

    /// <summary>
    /// Defaults to true for every new state; a fighter becomes hostile only if something sets it
    /// false.
    /// </summary>
    public bool IsFriendly = true;

    /// <summary>
    /// Controls number of hits the character can take before token damage.
    /// </summary>
    public int ArmorPoints { get; set; }

    // Dash type do protagonista para casos de dash dentro de combo
    public TDashType CurrentDashType { get; set; }

    // Indica se o personagem pode fazer dash para a esquerda
    public bool canDashLeft { get; set; }

    // Indica se o personagem pode fazer dash ou super dash
    public int canDashCounter { get; set; }

    // Duração máxima do dash ou super dash
    public int dashDurationCounter { get; set; }

    // Indica se o personagem pode aplicar um impulso de pulo
    public int canInpulseJumpCounter { get; set; }

    // Indica se o personagem pode se recuperar de projéteis ou super 
    public int canRecoverCounter { get; set; }

    // Indica se o personagem tem uma penalidade por guard break que o impede de se recuperar do block stun
    public int guardRecoveryCooldown { get; set; }

    #region Player Side
    public bool IsFacingLeft { get; set; }
    #endregion

    public bool ExtraFlip { get; set; }
    public bool AlreadyTakingGrapple { get; set; }
    /// <summary>
    /// Defaults to true, so hits build Dizzy unless this is turned off.
    /// </summary>
    public bool AddDizzy = true;
    /// <summary>
    /// Only this class can write History; outside code can only read it.
    /// </summary>
    public string History { get; private set; }
    public bool HitConfirmed { get; set; }
    public bool BlockConfirmed { get; set; }
    public bool CounterConfirmed { get; set; }
    public bool HasCanceled { get; set; }
    public bool TouchedTheGround { get; set; }
    public bool TouchedTheWall { get; set; }
    public int CurrentEvent { get; set; }
    public float DamageMultiplier { get; set; }
    public bool Reseted { get; set; }
    public bool LaunchedIntoAir { get; set; }

    /// <summary>
    /// Created together with the object, so it is never null on a new state; keys and values are
    /// ints and repeated keys overwrite.
    /// </summary>
    public Dictionary<int, int> DamageMoves = new Dictionary<int, int>();

    #region Machine States

    /// <summary>
    /// Each of the four machines is created up front so callers can write its fields without a null
    /// check.
    /// </summary>
    public Machine attackStateMachine = new Machine();
    public Machine damageStateMachine = new Machine();
    public Machine defenseStateMachine = new Machine();
    public Machine neutralStateMachine = new Machine();

    /// <summary>
    /// Flat record of one state machine's current choice: method name, position, ducking, jump
    /// direction, side, attack and breaker flag.
    /// </summary>
    [Serializable]
    public class Machine
    {
        public string method;
        public TPositionState positionState;
        public bool isDucking;
        public TJumpDirection direction;
        public bool left;
        public TAttackType attack;
        public bool isBreaker;
    }

    #endregion

    public PlayerState()
    {
        // Offset is set to zero twice; both assignments give the same result, so removing one
        // changes nothing.
        Offset = BVector2.Zero;
        // Position is a public field declared after the constructor; field initializers run first,
        // so this assignment stands.
        Position = BVector2.Zero;
        LastPosition = BVector2.Zero;
        // Starts at BVector2.Max rather than zero, so the first comparison against a real position
        // difference cannot look like standing still.
        LastDiffPosition = BVector2.Max;
        Offset = BVector2.Zero;
        // Zero armor means no hits are absorbed before damage applies.
        ArmorPoints = 0;
    }

    public BVector2 Position;
}
