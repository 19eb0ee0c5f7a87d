using CitrusFramework;

/// <summary>
/// The app-update controller, created once at start-up and kept across scenes. The update server
/// is not reachable, so no newer app version is ever announced and it does nothing more.
/// </summary>
public class GameUpdateMain : Singleton<GameUpdateMain>
{
}
