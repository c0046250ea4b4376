/*
 * Object whose members are read and written by string name.
 */
namespace Evlavel.Values
{
    public interface IScriptObject
    {
        object this[string name] { get; set; }
    }
}
