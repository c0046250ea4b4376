using System.Reflection;

namespace Evlavel.Scripts.NativeWrappers
{
    /// <summary>
    /// Apply to items requiring access by scripts
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ScriptAccessAttribute : System.Attribute
    {
        public ScriptAccessAttribute()
        {
        }

        /// <summary>
        /// Name stays null when the parameterless constructor is used.
        /// </summary>
        public ScriptAccessAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
