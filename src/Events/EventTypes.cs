namespace Events
{
    public class SpecialEvent : Event
    {
        public SpecialEvent(string type) : base(type) { }
    }

    public class SkinMenuEvent : Event
    {
        public SkinMenuEvent(string type) : base(type) { }
    }

    public class PerfectEvent : Event
    {
        public const string NON_PERFECT_LANDING = "PerfectEvent.NON_PERFECT_LANDING";

        public PerfectEvent(string type) : base(type) { }
    }

    public class GameOverEvent : Event
    {
        public readonly int Score;

        public GameOverEvent(int score) : base("GameOverEvent")
        {
            Score = score;
        }
    }

    public class ReviveEvent : Event
    {
        public ReviveEvent() : base("ReviveEvent") { }
    }

    public class LandingValidatedEvent : Event
    {
        public readonly Gameplay.Landing Landing;

        public LandingValidatedEvent(Gameplay.Landing landing) : base("LandingValidatedEvent")
        {
            Landing = landing;
        }
    }
}
