namespace JALMERA.Launcher.Code
{
    /// <summary>
    /// The step the main window shows next; Loading shows only the progress ring.
    /// </summary>
    public enum NextAnimation
    {
        Loading,
        LoadingToUpdate,
        LoadingToPossible,
        LoadingToProgress,
        PossibleToProgress,
        DownloadToError,
        ProgressToSuccess,
    }
}
