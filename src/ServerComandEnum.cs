/// <summary>
/// Two command kinds, one for healing and one for damage.
/// </summary>
public enum ServerComandEnum
    {
        Heal, 
        Damage

    };
