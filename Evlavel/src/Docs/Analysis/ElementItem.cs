/*
 * Defines a plain element item definition with a name, title and reference types fixed at
 * construction, plus a property table that callers fill and that starts empty. Unlike CaseItem it
 * reports IsModelCase as false, so ItemAssembly.ProcessCases skips its values. Geometry, implied
 * items and special geometry are all null.
 */
using Evlavel.Types;
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public partial class ElementItem : IModelItemDefinition
    {
        public Dictionary<string, ModelProperty> Properties { get; } = new Dictionary<string, ModelProperty>();

        public ElementItem(string name, ITextPlaceholder title, string[] referenceTypes)
        {
            Name = name;
            Title = title;
            ReferenceTypes = referenceTypes;
        }


        public string Name { get; }
        public ITextPlaceholder Title { get; }

        public override string ToString() => Title?.ToString();

        public bool IsModelCase => false;

        public IValueDefinition Geometry { get { return null; } }

        public string[] ReferenceTypes { get; }

        public ModelItemValue[] ImpliedItems(ItemAssembly assembly)
        {
            return null;
        }

        public object SpecialGeometry(ModelItemValue item)
        {
            return null;
        }
    }
}
