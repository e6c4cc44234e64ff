/// <summary>
/// Sound effect names; each is also a clip file name under Resources/Sounds.
/// </summary>
public enum SoundType
{
    key,
    buy,
    element,
    chip,
    ups
}
