/*
 * Defines the model-case item definition. IsModelCase is true, so ItemAssembly.ProcessCases copies
 * every value grouped under an instance of this class into Cases. Name, title and reference types
 * are fixed at construction, and callers fill the property table, which starts empty. Geometry,
 * implied items and special geometry are all null.
 */
using Evlavel.Types;
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public class CaseItem : IModelItemDefinition
    {
        public Dictionary<string, ModelProperty> Properties { get; } = new Dictionary<string, ModelProperty>();

        public CaseItem(string name, ITextPlaceholder title, string[] referenceTypes)
        {
            Name = name;
            Title = title;
            ReferenceTypes = referenceTypes;
        }


        public string Name { get; }
        public ITextPlaceholder Title { get; }

        public override string ToString() => Title?.ToString();

        public bool IsModelCase => true;

        public IValueDefinition Geometry => null;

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
