// The namespace one view imports; nothing in it is used.
namespace RepoDependency
{
    internal static class Marker
    {
    }
}
