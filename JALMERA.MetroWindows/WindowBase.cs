using MahApps.Metro.Controls;

namespace JALMERA.MetroWindows
{
    /// <summary>
    /// The common base of the JALMERA windows.
    /// </summary>
    public class WindowBase : MetroWindow
    {
    }
}
