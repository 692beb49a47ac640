namespace Gameplay
{
    /// <summary>
    /// A landing on the ground: its angle to the ground surface in degrees and the share of speed it lost.
    /// </summary>
    public class Landing
    {
        private readonly float _angle;
        private readonly float _speedLoss;
        private bool _isPerfect;

        public Landing(float angle, float speedLoss)
        {
            _angle = angle;
            _speedLoss = speedLoss;
        }

        public void ComputePerfectLanding(float maxAngle, float maxSpeedLoss)
        {
            _isPerfect = _angle <= maxAngle && _speedLoss <= maxSpeedLoss;
        }

        public bool IsPerfect()
        {
            return _isPerfect;
        }
    }
}
