namespace JALMERA.Config
{
    /// <summary>
    /// Base of a settings singleton; the derived class sets Instance.
    /// </summary>
    public abstract class ConfigObject
    {
        public static ConfigObject Instance { get; protected set; }
    }
}
