/*
 * Writes crash reports as text files in a fixed folder under the user's personal documents folder,
 * which the static constructor creates once. Each Log call builds the report in a StringBuilder,
 * writes it to a newly named file, and returns that file's path. If the write fails, it returns
 * null instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace JALMERA.Logging.Code;

/// <summary>
/// Logger Class
/// </summary>
internal static class Logger
{
    private static readonly string LogPath;
    static Logger()
    {
        LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Elvilio.in", "JALMERA", "Logs");
        if (!Directory.Exists(LogPath)) Directory.CreateDirectory(LogPath);
    }

    internal static string Log(string action, Exception e)
    {
        var date = DateTime.Now;

        var log = new StringBuilder();
        // The header time is converted to UTC, while the file name below uses local time.
        log.AppendLine($"Error: {date.ToUniversalTime()} (UTC)");
        log.AppendLine(action);
        log.AppendLine($"{e}");

        // The name is "Crash ", then the first five characters of a new GUID, then the
        // invariant-culture local time "MM/dd/yyyy HH:mm:ss" turned into "MM-dd-yyyy HHmmss".
        // Slashes and colons are not valid in file names, and the GUID prefix separates crashes
        // that happen in the same second.
        var path = Path.Combine(LogPath, "Crash " + Guid.NewGuid().ToString().Substring(0, 5) + " " + date.ToString(CultureInfo.InvariantCulture).Replace("/", "-").Replace(":", "") + ".log");
        try
        {
            File.WriteAllText(path, log.ToString());
        }
        catch (Exception)
        {
            // Write failures are swallowed, and the caller gets null, which LoggingWindow shows as
            // no link.
            return null;
        }

        return path;
    }

    /// <summary>
    /// Works like the overload above, but also records the inner exception and the caller's session
    /// text.
    /// </summary>
    internal static string Log(string action, Exception e, string sessionInfo)
    {
        var date = DateTime.Now;

        var log = new StringBuilder();
        log.AppendLine($"Error: {date.ToUniversalTime()} (UTC)");
        log.AppendLine(action);
        log.AppendLine($"{e}");
        log.AppendLine();
        log.AppendLine($"Inner Exception:");
        log.AppendLine($"{e.InnerException}");
        log.AppendLine();
        log.AppendLine($"### SESSION INFO ###");
        log.AppendLine(sessionInfo);

        var path = Path.Combine(LogPath, "Crash " + Guid.NewGuid().ToString().Substring(0, 5) + " " + date.ToString(CultureInfo.InvariantCulture).Replace("/", "-").Replace(":", "") + ".log");
        try
        {
            File.WriteAllText(path, log.ToString());
        }
        catch (Exception)
        {
            return null;
        }

        return path;
    }
}
