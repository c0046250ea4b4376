namespace Evlavel.Types
{
    /// <summary>
    /// Describes the values a model property or geometry takes; built by the bundle context.
    /// </summary>
    public interface IValueDefinition
    {
    }
}
