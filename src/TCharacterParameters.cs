using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Per-character tuning. InitializeAsset must run once after loading, because the nested impulse
/// and flying values are scaled to per-second units there.
/// </summary>
[System.Serializable]
public class TCharacterParameters : TAsset
{
    // Info recolhida e usada pelo CS (em sua maioria)
    public string Name { get; set; }        // Nome do personagem
    public string Gender { get; set; }      // Ignorado no Game Mas usado no CharSelect
    public string FullName { get; set; }    // Ignorado no Game Mas usado no CharSelect
    public string Class { get; set; }       // Ignorado no Game Mas usado no CharSelect
    public int MaxHealth { get; set; }      // Vida [máxima/inicial]
    public int MaxDizzy { get; set; }       // Dizzy [máximo/inicial]
    public int MaxPower { get; set; }       // Especial [máximo/inicial]
    public int MaxElemental { get; set; }   // Elemental [máximo/inicial]
    public int MaxGuard { get; set; }       // Guarda máxima
    public float DizzyRegen { get; set; }   // Taxa de regeneração de Dizzy em hit/s

    public int CharacterUIID { get; set; }  // Cena do index da interface de seleção de personagem que ele mora

    public int Height { get; set; }         // Não usado pelo jogo, só pra CS posicionar o personagem na altura certa

    // De onde o CharSelect puxa o index das animações da prévia de atuação e da prévia de paleta. 
    public int[] PreviewCharSelectedAnimations { get; set; }
    // 1: Uma animação qualquer
    public int[] PreviewPaletteSelectedAnimations { get; set; }
    // 1: Idle, Run/Walk, Ataque Especial

    // Modificadores aplicados durante o jogo
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float DamageTakenModifier { get; set; }
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float PowerGivenModifier { get; set; } // Modificador aplicado quando o especial é carregado por outro meio
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float PowerFillRateModifier { get; set; } // Modificador aplicado quando esse personagem carrega especial
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float PowerDrainRateModifier { get; set; } // Modificador aplicado quando esse personagem perde  especial
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float GuardDrainRateModifier_Normals { get; set; } // Modificador aplicado quando esse personagem perde guarda de uma normal
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float GuardDrainRateModifier_AlfasBetas { get; set; } // Modificador aplicado quando esse personagem perde guarda de uma beta
    [JsonConverter(typeof(TConverter_BalancingFloat))] public float GuardDrainRateModifier_Supers { get; set; } // Modificador aplicado quando esse personagem perde guarda de uma super

    // Impulsos
    public TImpulseParameter IdleImpulse { get; set; }
    public TImpulseParameter WalkForwardImpulse { get; set; }
    public TImpulseParameter WalkBackwardImpulse { get; set; }
    public TImpulseParameter DashWeakBackwardImpulse { get; set; }
    public TImpulseParameter DashStrongBackwardImpulse { get; set; }
    public TImpulseParameter DashWeakForwardImpulse { get; set; }
    public TImpulseParameter RunImpulse { get; set; }

    public TImpulseParameter JumpForwardDashingWeakImpulse { get; set; }
    public TImpulseParameter JumpForwardDashingStrongImpulse { get; set; }
    public TImpulseParameter JumpForwardDashingImpulseImpulse { get; set; }
    public TImpulseParameter JumpForwardWeakImpulse { get; set; }
    public TImpulseParameter JumpForwardStrongImpulse { get; set; }
    public TImpulseParameter JumpForwardImpulse { get; set; }
    public TImpulseParameter JumpWeakImpulse { get; set; }
    public TImpulseParameter JumpStrongImpulse { get; set; }
    public TImpulseParameter JumpImpulse { get; set; }
    public TImpulseParameter JumpBackwardWeakImpulse { get; set; }
    public TImpulseParameter JumpBackwardStrongImpulse { get; set; }
    public TImpulseParameter JumpBackwardImpulse { get; set; }
    public TImpulseParameter JumpBackwardDashingWeakImpulse { get; set; }
    public TImpulseParameter JumpBackwardDashingStrongImpulse { get; set; }
    public TImpulseParameter JumpBackwardDashingImpulseImpulse { get; set; }
    public TImpulseParameter WallJumpWeakImpulse { get; set; }
    public TImpulseParameter WallJumpStrongImpulse { get; set; }
    public TImpulseParameter WallJumpImpulseImpulse { get; set; }

    public TImpulseParameter LandingForwardImpulse { get; set; }
    public TImpulseParameter LandingImpulse { get; set; }
    public TImpulseParameter LandingBackwardImpulse { get; set; }

    public TImpulseParameter KnockbackImpulse { get; set; }


    public TImpulseParameter BlockAlertImpulse { get; set; }
    public TImpulseParameter GroundContactImpulse { get; set; }
    public TImpulseParameter GroundStrongContactImpulse { get; set; }
    public TImpulseParameter WallContactImpulse { get; set; }
    public TImpulseParameter GroundRecoveryImpulse { get; set; }
    public TImpulseParameter WallRecoveryImpulse { get; set; }

    public TImpulseParameter PreGroundAttackImpulse { get; set; }
    public TImpulseParameter PreAirAttackImpulse { get; set; }
    public TImpulseParameter PreFlyAttackImpulse { get; set; }


    public TFlyingParameters FlyingParameters { get; set; }
    public TCrawlParameters CrawlParameters { get; set; }


    // É guardado num dicionário
    public Dictionary<TAttackType, TAttackParameters> AttackParameters { get; set; }

    // Itera todos os ataques conhecidos por esse personagem
    public IEnumerable<TAttackParameters> EnumerateAttacks()
    {
        foreach (var x in AttackParameters.Select((x) => x.Value))
            yield return x;
    }

    // Acha informações de um ataque
    public TAttackParameters GetAttackParameters(TAttackType attackType)
    {
        this.Assert((attackType != TAttackType.Undefined), "Tentando buscar os parâmetros dum ataque nulo");

        if (AttackParameters.ContainsKey(attackType)) return AttackParameters[attackType];

        this.LogError($"O '{Name}' não tem o ataque '{attackType}'! Confira se o fallback está certo");
        return null;
    }

    /// <summary>
    /// base.InitializeAsset is not called here, and Name is not set from assetName.
    /// </summary>
    public override void InitializeAsset(string assetName)
    {
        FlyingParameters?.InitializeAsset(assetName);
        CrawlParameters?.InitializeAsset(assetName);

        // Auto initializers. Usa o nome das propriedades. Se for nulo, pula 
        foreach (var property in this.GetAllPropertiesOfType<TImpulseParameter>())
            this.GetValueTyped<TImpulseParameter>(property)?.InitializeAsset(property.Name);

        // Inicializa os ataques com o nome do asset
        foreach (var attack in EnumerateAttacks())
            attack.InitializeAsset(assetName);
    }

    public override string ToString()
    {
        return $"{Name} parameters";
    }
}
