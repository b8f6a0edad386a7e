namespace JALMERA.Launcher.Code
{
    public enum State
    {
        /// <summary>
        /// An update is possible, and the user may skip it.
        /// </summary>
        Possible,
        Required,
        Download,
    }
}
