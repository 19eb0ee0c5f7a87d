/*
 * Declares an empty event class that has no members.
 */
namespace CitrusFramework
{
    public class CitrusGameEvent
    {
    }
}
