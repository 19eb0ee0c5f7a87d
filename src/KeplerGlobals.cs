using CitrusFramework;

/// <summary>
/// Debug switches kept across scenes. AutoPlay lets the puzzle pop pieces by itself.
/// </summary>
public class KeplerGlobals : Singleton<KeplerGlobals>
{
    public bool AutoPlay = false;
}
