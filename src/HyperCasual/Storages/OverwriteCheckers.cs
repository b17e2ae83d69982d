/*
 * Each checker is one shared, stateless instance wrapping a lambda that gets the stored value
 * first and the passed value second.
 */
namespace HyperCasual.Storages
{
    /// <summary>
    /// Checkers AutoOverwriteValueStore uses per type: numbers are replaced only by greater ones,
    /// strings by different ones.
    /// </summary>
    public static class OverwriteCheckers
    {
        #region Checkers

        /// <summary>
        /// Equal values keep the stored one: with 5 stored, passing 5 gives false and 6 gives true.
        /// </summary>
        public static readonly OverwriteChecker<int> IntGreater = new WithFuncOverwriteChcker<int>((onStorage, passed) => passed > onStorage);

        public static readonly OverwriteChecker<long> LongGreater = new WithFuncOverwriteChcker<long>((onStorage, passed) => passed > onStorage);

        /// <summary>
        /// A NaN on either side makes the comparison false.
        /// </summary>
        public static readonly OverwriteChecker<float> FloatGreater = new WithFuncOverwriteChcker<float>((onStorage, passed) => passed > onStorage);

        public static readonly OverwriteChecker<double> DoubleGreater = new WithFuncOverwriteChcker<double>((onStorage, passed) => passed > onStorage);

        public static readonly OverwriteChecker<string> StringNotSame = new WithFuncOverwriteChcker<string>((onStorage, passed) => onStorage != passed);

        #endregion
    }
}
