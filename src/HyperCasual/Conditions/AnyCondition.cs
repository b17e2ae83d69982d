/*
 * Combines conditions so that the result is true when at least one non-null child is satisfied.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Conditions
{
    public class AnyCondition : Condition
    {
        private List<Condition> conditions = new List<Condition>();

        public AnyCondition(params Condition[] conditions)
        {
            // Null entries are dropped. With none left, Any returns false, so the condition fails.
            this.conditions = new List<Condition>(conditions).Where(c => c != null).ToList();
        }

        public override bool IsSatisfied()
        {
            // Stops at the first satisfied child, so later children are not evaluated.
            return conditions.Any(c => c.IsSatisfied());
        }

        public override string ToString()
        {
            List<string> conditionStrings = new List<string>();

            foreach (var c in conditions)
            {
                conditionStrings.Add(c.ToString());
            }

            // Produces, for example, "[AnyCondition(A,B)]" from the children's own strings.
            return string.Format("[{0}({1})]", typeof(AnyCondition).Name, string.Join(",", conditionStrings.ToArray()));
        }
    }
}
