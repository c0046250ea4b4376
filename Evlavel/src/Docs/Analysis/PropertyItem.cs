/*
 * Builds a model item definition from a name, title, reference types and an initial set of
 * properties, indexing those properties by name. It reports itself as not a model case and returns
 * null for implied items and special geometry.
 */
using Evlavel.Types;
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public partial class PropertyItem : IModelItemDefinition
    {
        public Dictionary<string, ModelProperty> Properties { get; } = new Dictionary<string, ModelProperty>();

        /// <summary>
        /// Properties may be omitted, giving an empty dictionary; passing null explicitly for the
        /// array makes the loop throw.
        /// </summary>
        public PropertyItem(string name, ITextPlaceholder title, string[] referenceTypes, params ModelProperty[] properties)
        {
            Name = name;
            Title = title;
            ReferenceTypes = referenceTypes;
            foreach(var p in properties)
            {
                // Keyed by property name; a later duplicate name overwrites an earlier one.
                Properties[p.Name] = p;
            }
        }


        public string Name { get; }
        public ITextPlaceholder Title { get; }

        /// <summary>
        /// Yields null when Title is null.
        /// </summary>
        public override string ToString() => Title?.ToString();

        public bool IsModelCase => false;

        /// <summary>
        /// Never assigned here, so it stays null.
        /// </summary>
        public IValueDefinition Geometry { get; }

        public string[] ReferenceTypes { get; }

        /// <summary>
        /// Returns null rather than an empty array, so callers must check for null.
        /// </summary>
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
