/*
 * Supplies a definition and makes its values; ItemAssembly.AddItem calls CreateValue once per
 * added item.
 */
namespace Evlavel.Docs.Analysis
{
    public interface IModelItem
    {
        IModelItemDefinition ItemDefinition { get; }
        ModelItemValue CreateValue();
    }
}
