/// <summary>
/// Names the active key layout: QWERTY, AZERTY or a custom one.
/// </summary>
public enum KeySets
{
    Qwerty,
    Azerty,
    Custom
}
