/*
 * Services needed by bundled code: numbers with units, unit and value-definition parsing,
 * single-point geometry, script objects, member lookup, and translatable or fixed text. Callers
 * reach the active implementation through Bundling.Context.
 */
using Evlavel.Scripts.NativeWrappers;
using Evlavel.Types;
using Evlavel.Values;

namespace Evlavel.Library.Bundling
{
    public interface IBundleContext
    {
        INumber Number(double magnitude, IUnit unit);
        IUnit Unit(string text);
        IValueDefinition ValueDefinition(string def);
        IValueDefinition GeometryWithSinglePoint();
        IScriptObject CreateScriptObject();
        object LibraryRoot { get; }
        object GetMember(object target, string member);
        ITextPlaceholder GetTextToTranslate(string preTranslatedText);
        ITextPlaceholder GetFixedText(string text);
    }
}
