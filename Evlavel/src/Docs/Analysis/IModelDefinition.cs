/*
 * Describes a model through item definitions and categories, both keyed by string, and an
 * evaluation pass over case values.
 */
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public interface IModelDefinition
    {
        Dictionary<string, IModelItemDefinition> ItemTypes { get; }

        Dictionary<string, string> Categories { get; }

        void Evaluate(IEnumerable<ModelItemValue> cases);
    }
}
