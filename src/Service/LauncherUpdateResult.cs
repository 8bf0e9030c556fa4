/*
 * Outcome of CheckAndDownloadAsync; LocalVersion is null without a local launcher.
 */
namespace milaZa.Service
{
    public class LauncherUpdateResult
    {
        public LauncherUpdateStatus Status { get; set; }
        public string LocalVersion { get; set; }
        public string RemoteVersion { get; set; }
    }
}
