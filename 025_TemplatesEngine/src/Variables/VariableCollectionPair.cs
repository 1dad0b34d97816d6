/*
 * Holds a pair of variable collections and joins them into one new list, basic data first.
 */
namespace Templates.Engine.Variables
{
    public class VariableCollectionPair
    {
        public readonly VariableCollection BasicData;
        public readonly VariableCollection Variables;

        public VariableCollectionPair(VariableCollection variables, VariableCollection basicData)
        {
            Variables = variables;
            BasicData = basicData;
        }

        public VariableCollectionPair()
        {
            Variables = new VariableCollection();
            BasicData = new VariableCollection();
        }

        public VariableCollection GetCombinedCollection()
        {
            // Both branches return a fresh collection, so adding to the result leaves BasicData
            // and Variables unchanged; names present in both are kept twice.
            if (BasicData.Count == 0 && Variables.Count == 0)
                return new VariableCollection();

            var combined = new VariableCollection(BasicData);
            combined.AddRange(Variables);
            return combined;
        }
    }
}
