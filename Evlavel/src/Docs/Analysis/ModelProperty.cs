/*
 * Describes one property of a model item as an identifier, a display title and a value definition,
 * all fixed at construction; ToString shows the title.
 */
using Evlavel.Types;

namespace Evlavel.Docs.Analysis
{
    public sealed class ModelProperty
    {
        public ModelProperty(string name, string title, IValueDefinition valueDef)
        {
            this.Name = name;
            this.Title = title;
            this.ValueDefinition = valueDef;
        }
        public string Name { get; }
        public string Title { get; }
        public IValueDefinition ValueDefinition { get; }

        public override string ToString() => Title;
    }
}
