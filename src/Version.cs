/// <summary>
/// Holds the client's version number as the compile-time constant 13.
/// </summary>
public class Version {
    public const int version = 13;
}
