namespace Evlavel
{
    /// <summary>
    /// A text handed out by the bundle context; its users only read it through ToString().
    /// </summary>
    public interface ITextPlaceholder
    {
    }
}
