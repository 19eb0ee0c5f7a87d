namespace CitrusFramework
{
    // The owner of a state machine, handed to its states.
    public interface IFSMHost
    {
    }
}
