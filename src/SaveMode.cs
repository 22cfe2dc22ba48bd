/// <summary>
/// Two save modes, ONLINE and OFFLINE, with ONLINE as the default value.
/// </summary>
public enum SaveMode { ONLINE, OFFLINE }
