/*
 * Checks the launcher executable in the given folder against the server's version. When the
 * server's is newer, or no local launcher exists, it saves the download under the launcher name
 * plus ".update". The running launcher file is never overwritten here. CheckAndDownloadAsync does
 * not throw: failures are logged and reported as CheckFailed in the returned result.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace milaZa.Service
{
    // 런처(milaZaLauncher.exe) 버전 확인 및 새 런처 다운로드
    public class LauncherUpdateService
    {
        private const string LauncherFileName = "milaZaLauncher.exe";

        private readonly string apiUrl;
        private readonly string folder;

        /// <summary>
        /// Reads the PosApiUrl app setting and the application base folder; the second constructor
        /// accepts other values.
        /// </summary>
        public LauncherUpdateService()
            : this(ConfigurationManager.AppSettings["PosApiUrl"], AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        public LauncherUpdateService(string apiUrl, string folder)
        {
            this.apiUrl = apiUrl;
            this.folder = folder;
        }

        // milaZa.exe 옆 런처의 파일 버전, 런처가 없으면 null
        public string GetLocalVersion()
        {
            string path = Path.Combine(folder, LauncherFileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return FileVersionInfo.GetVersionInfo(path).FileVersion;
        }

        // 서버의 런처가 더 새 버전이면 milaZaLauncher.exe.update 로 받아 둔다
        public async Task<LauncherUpdateResult> CheckAndDownloadAsync()
        {
            var result = new LauncherUpdateResult { LocalVersion = GetLocalVersion() };
            try
            {
                using (var client = new HttpClient())
                {
                    // 응답: { "version": "1.0.1.0", "downloadUrl": "http://.../milaZaLauncher.exe" }
                    var json = JObject.Parse(await client.GetStringAsync(apiUrl + "/launcher/version"));
                    result.RemoteVersion = (string)json["version"];

                    if (result.LocalVersion != null && new Version(result.RemoteVersion) <= new Version(result.LocalVersion))
                    {
                        result.Status = LauncherUpdateStatus.UpToDate;
                        return result;
                    }

                    byte[] file = await client.GetByteArrayAsync((string)json["downloadUrl"]);
                    // Any earlier .update file is overwritten.
                    File.WriteAllBytes(Path.Combine(folder, LauncherFileName + ".update"), file);
                    result.Status = LauncherUpdateStatus.UpdateReady;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Instance().Log($"error in CheckAndDownloadAsync : {ex}");
                // RemoteVersion may already be filled when the failure happens later, such as
                // during the download.
                result.Status = LauncherUpdateStatus.CheckFailed;
            }
            return result;
        }
    }
}
