// Stand-in for Unity's Space: whether a rotation is about the object's own axes or the world's.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
