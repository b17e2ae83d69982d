/*
 * Compares two TimeSpan or float values by a chosen operation and gives each operation's mark
 * string. Both Calculate overloads reduce the pair to the sign from CompareTo and pass it to
 * Compare, so each operation is decided in one place for every type.
 */
using System;

namespace HyperCasual
{
    public static class Calculator
    {
        /// <summary>
        /// How the left value compares with the right one.
        /// </summary>
        public enum CompareOperation
        {
            LessThan,
            LessThanOrEqualTo,
            EqualTo,
            NotEqualTo,
            GreaterThanOrEqualTo,
            GreaterThan
        }

        public static string ToMarkString(CompareOperation operation)
        {
            switch (operation)
            {
                case CompareOperation.LessThan: return "<";
                case CompareOperation.LessThanOrEqualTo: return "<=";
                case CompareOperation.EqualTo: return "==";
                case CompareOperation.NotEqualTo: return "!=";
                case CompareOperation.GreaterThanOrEqualTo: return ">=";
                // GreaterThan and any value outside the enum both give ">".
                default: return ">";
            }
        }

        public static bool Calculate(TimeSpan left, CompareOperation operation, TimeSpan right)
        {
            // For example, left 2 s and right 5 s: CompareTo is negative, so LessThan and
            // NotEqualTo are true.
            return Compare(left.CompareTo(right), operation);
        }

        public static bool Calculate(float left, CompareOperation operation, float right)
        {
            // Through CompareTo, NaN counts as less than any number and equal to NaN, unlike the
            // == operator.
            return Compare(left.CompareTo(right), operation);
        }

        /// <summary>
        /// order is the sign of left compared with right.
        /// </summary>
        private static bool Compare(int order, CompareOperation operation)
        {
            switch (operation)
            {
                case CompareOperation.LessThan: return order < 0;
                case CompareOperation.LessThanOrEqualTo: return order <= 0;
                case CompareOperation.EqualTo: return order == 0;
                case CompareOperation.NotEqualTo: return order != 0;
                case CompareOperation.GreaterThanOrEqualTo: return order >= 0;
                // GreaterThan and any undefined operation test order > 0.
                default: return order > 0;
            }
        }
    }
}
