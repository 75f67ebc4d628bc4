/// <summary>
/// Spell kinds that DrawSpellOnPlayer turns into a target list and an effect prefab.
/// </summary>
public enum ClientComandEnum
    {
        HealMyself,
        HealRandomOpponent, 
        HealOpponent, 
        TakeDamage,
        DoRandomOpponentDamage, 
        DoOpponentDamage, 
        DoDamageAllOpponents, 
        


    };
