/*
 * Collects model item values grouped by definition and then extracts the cases. AddItem runs first
 * for each item. ProcessCases then appends the values of every definition whose IsModelCase is
 * true to Cases.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evlavel.Docs.Analysis
{
    public class ItemAssembly
    {
        public Dictionary<IModelItemDefinition, List<ModelItemValue>> Items { get; } = new Dictionary<IModelItemDefinition, List<ModelItemValue>>();
        public Dictionary<string, List<ModelItemValue>> ItemsByName { get; } = new Dictionary<string, List<ModelItemValue>>();

        public List<ModelItemValue> Cases { get; } = new List<ModelItemValue>();

        /// <summary>
        /// Creates exactly one value per call and files it under the item's definition, starting a
        /// new list the first time that definition is seen. Items sharing one definition object
        /// land in the same list. ItemsByName is not touched here.
        /// </summary>
        public void AddItem(IModelItem item)
        {
            var value = item.CreateValue();
            if (Items.TryGetValue(item.ItemDefinition, out var o))
            {
                o.Add(value);
            }
            else
            {
                Items[item.ItemDefinition] = new List<ModelItemValue>
                {
                    value
                };
            }
        }

        public void ProcessReferences()
        {

        }

        /// <summary>
        /// Appends rather than replaces, so a second call adds the same case values to Cases again;
        /// values arrive grouped by definition in the dictionary's enumeration order.
        /// </summary>
        public void ProcessCases()
        {
            foreach (var i in Items.Where(i => i.Key.IsModelCase))
            {
                Cases.AddRange(i.Value);
            }
        }
    }
}
