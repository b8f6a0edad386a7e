using JALMERA.Config;

namespace JALMERA.GlobalResources
{
    public sealed class GlobalSettings : ConfigObject
    {
        /// <summary>
        /// The static constructor assigns Instance before any static member of this class is first
        /// used, so code that touches GlobalSettings sees a set singleton.
        /// </summary>
        static GlobalSettings() => Instance = new GlobalSettings();
    }
}
