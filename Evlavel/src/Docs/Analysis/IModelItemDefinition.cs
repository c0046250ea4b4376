/*
 * Contract implemented by the item definition classes here: name and title, the model-case flag,
 * geometry hooks, a property table, reference type names, and implied items computed against an
 * ItemAssembly.
 */
using Evlavel.Types;
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public interface IModelItemDefinition
    {
        string Name { get; }
        ITextPlaceholder Title { get; }

        bool IsModelCase { get; }
        IValueDefinition Geometry { get; }

        object SpecialGeometry(ModelItemValue item);

        Dictionary<string, ModelProperty> Properties { get; }

        string[] ReferenceTypes { get; }

        ModelItemValue[] ImpliedItems(ItemAssembly assembly);
    }
}
