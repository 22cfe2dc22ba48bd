/// <summary>
/// SaveData's data kinds; matches save STATS after each local kill or death.
/// </summary>
public enum SaveType { STATS, WEPDATA, CHARDATA }
