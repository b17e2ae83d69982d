// Stand-in for UnityEngine.Animations.PositionConstraint (Unity engine): holds its on/off state; no sources are followed.
namespace UnityEngine.Animations
{
    public class PositionConstraint : Behaviour
    {
        public bool constraintActive { get; set; }
    }
}
