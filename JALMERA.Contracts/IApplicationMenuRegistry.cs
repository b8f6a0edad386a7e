using System.Windows.Input;

namespace JALMERA.Contracts
{
    /// <summary>
    /// The application menu of the program that loads a module; that program hands it in.
    /// </summary>
    public interface IApplicationMenuRegistry
    {
        void RegisterMenuItem(string name, ICommand command);
    }
}
