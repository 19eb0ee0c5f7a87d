// Stand-in for Unity's UnityEngine.SocialPlatforms: the game imports it and uses nothing from it.
namespace UnityEngine.SocialPlatforms
{
    internal static class Marker
    {
    }
}
