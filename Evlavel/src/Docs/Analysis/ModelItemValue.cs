/*
 * Holds one instance of a model item, tied to the definition it was created from; that definition
 * is set once in the constructor and never changes.
 */
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public class ModelItemValue
    {
        public ModelItemValue(IModelItemDefinition definition)
        {
            this.Definition = definition;
        }

        public IModelItemDefinition Definition { get; }
        public ModelItemValue[] Children { get; }
        public Dictionary<ModelItemValue, double> References { get; }
        public ModelItemValue[] ReferencedBy { get; }

        public object[] Groups { get; }
    }
}
