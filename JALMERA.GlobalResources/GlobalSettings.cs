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

        /// <summary>
        /// The singleton, typed; reading it here runs the static constructor, and
        /// ConfigObject.Instance holds the same object.
        /// </summary>
        public static new GlobalSettings Instance
        {
            get => (GlobalSettings)ConfigObject.Instance;
            private set => ConfigObject.Instance = value;
        }
    }
}
