namespace HyperCasual.Conditions
{
    /// <summary>
    /// A condition checked when asked, the base of the All, Any, Wrapped and Interval conditions.
    /// </summary>
    public abstract class Condition
    {
        public abstract bool IsSatisfied();
    }
}
