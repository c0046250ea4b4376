namespace Evlavel.Scripts
{
    /// <summary>
    /// Marks a class whose script-accessible members the app offers as a module.
    /// </summary>
    public interface IModule
    {
    }
}
