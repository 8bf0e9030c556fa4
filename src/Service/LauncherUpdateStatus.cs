/*
 * Possible outcomes of CheckAndDownloadAsync: launcher current, new file saved, or error.
 */
namespace milaZa.Service
{
    public enum LauncherUpdateStatus
    {
        UpToDate,
        UpdateReady,
        CheckFailed
    }
}
