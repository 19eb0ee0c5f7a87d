/*
 * Derives from CitrusGameEvent without adding members, giving events a WelnetoFramework base type.
 */
using CitrusFramework;

namespace WelnetoFramework
{
    public class WelnetoGameEvent : CitrusGameEvent
    {
    }
}
