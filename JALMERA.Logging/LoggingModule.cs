/*
 * A Prism module that writes each exception, whether published as LogExceptionEvent or passed to
 * its static methods, to a crash file and then shows an error dialog. A shared lock serialises the
 * file writes, and the dialog is shown outside that lock.
 */
using System;
using JALMERA.Logging.Code;
using JALMERA.Logging.Events;
using JALMERA.Logging.Views;
using Prism.Events;
using Prism.Modularity;

namespace JALMERA.Logging;

[Module(ModuleName = "JALMERA.Logging")]
public sealed class LoggingModule : IModule
{
    private readonly IEventAggregator _eventAggregator;

    public LoggingModule(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
    }

    public void Initialize()
    {
        // Events published before Initialize runs are not logged.
        _eventAggregator.GetEvent<LogExceptionEvent>().Subscribe(LogException);
    }

    /// <summary>
    /// All overloads share this lock, so two crash files are never written at the same time.
    /// </summary>
    private static readonly object Lock = new object();

    public static void LogException(Exception e)
    {
        LogException(e, true);
    }

    public static void LogException(Exception e, bool showWindow)
    {
        string path;
        lock (Lock)
        {
            // A null exception is replaced so that e.Message can be read safely when the dialog is
            // shown.
            if (e == null) e = new Exception("Unknown exception.");
            path = Logger.Log("Unhandled exception", e);
        }

        // The path is null if the write failed, and the dialog then shows no link.
        if (showWindow)
        {
            LoggingWindow.Show(e.Message, path);
        }
    }

    /// <summary>
    /// Unlike the overload above, this one always shows the dialog.
    /// </summary>
    public static void LogException(Exception e, string sessionInfo)
    {
        string path;
        lock (Lock)
        {
            if (e == null) e = new Exception("Unknown exception.");
            path = Logger.Log("Unhandled exception", e, sessionInfo);
        }

        LoggingWindow.Show(e.Message, path);
    }
}
