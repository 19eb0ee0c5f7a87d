// Stand-in for the JsonFx library: the game imports JsonFx.Json and uses nothing from it.
namespace JsonFx.Json
{
    internal static class Marker
    {
    }
}
