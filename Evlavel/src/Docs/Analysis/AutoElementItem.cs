/*
 * Describes an item definition that never counts as a model case; its text form is its title's
 * text, or null when the title is null.
 */
using Evlavel.Types;

namespace Evlavel.Docs.Analysis
{
    public partial class AutoElementItem : IModelItemDefinition
    {
        public AutoElementItem(string name, ITextPlaceholder title, string[] referenceTypes)
        {
        }

        public string Name { get; }
        public ITextPlaceholder Title { get; }

        public override string ToString() => Title?.ToString();

        public bool IsModelCase => false;
    }
}
