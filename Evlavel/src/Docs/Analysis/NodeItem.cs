/*
 * Defines a node item, a non-case definition whose geometry is a single point supplied by the
 * global bundle context. It has no reference types, no implied items and no special geometry, and
 * its property table starts empty for callers to fill.
 */
using Evlavel.Library.Bundling;
using Evlavel.Scripts.NativeWrappers;
using Evlavel.Types;
using System.Collections.Generic;

namespace Evlavel.Docs.Analysis
{
    public class NodeItem : IModelItemDefinition
    {
        public Dictionary<string, ModelProperty> Properties { get; } = new Dictionary<string, ModelProperty>();
        public string[] ReferenceTypes { get; } = new string[0];

        public NodeItem(string name, ITextPlaceholder title)
        {
            Name = name;
            Title = title;
        }

        public string Name { get; }

        public ITextPlaceholder Title { get; }

        public override string ToString() => Title?.ToString();

        public bool IsModelCase => false;

        /// <summary>
        /// Evaluated on every read, so each access calls Bundling.Context again; Bundling.Context
        /// must be set beforehand or this throws NullReferenceException.
        /// </summary>
        public IValueDefinition Geometry { get => Bundling.Context.GeometryWithSinglePoint(); }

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
