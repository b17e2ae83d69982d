/*
 * Combines conditions so that the result is true only when every non-null child is satisfied.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Conditions
{
    public class AllCondition : Condition
    {
        private List<Condition> conditions = new List<Condition>();

        public AllCondition(params Condition[] conditions)
        {
            // Null entries are dropped. With none left, All returns true, so the condition holds.
            this.conditions = new List<Condition>(conditions).Where(c => c != null).ToList();
        }

        public override bool IsSatisfied()
        {
            // Stops at the first unsatisfied child, so later children are not evaluated.
            return conditions.All(c => c.IsSatisfied());
        }

        public override string ToString()
        {
            List<string> conditionStrings = new List<string>();

            foreach (var c in conditions)
            {
                conditionStrings.Add(c.ToString());
            }

            // Produces, for example, "[AllCondition(A,B)]" from the children's own strings.
            return string.Format("[{0}({1})]", typeof(AllCondition).Name, string.Join(",", conditionStrings.ToArray()));
        }
    }
}
