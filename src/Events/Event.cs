namespace Events
{
    /// <summary>
    /// An event is known by its type string, which listeners are registered under.
    /// </summary>
    public class Event
    {
        public readonly string Type;

        public Event(string type)
        {
            Type = type;
        }
    }
}
