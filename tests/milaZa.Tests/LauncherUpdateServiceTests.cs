/*
 * Tests LauncherUpdateService against a local HttpListener. Each test gets a fresh temp folder
 * holding the launcher copy and a free loopback port for the API URL. A test calls Serve before
 * running the service, so that the version and file requests get answers. A test that skips Serve
 * leaves nothing listening on the port. Dispose closes the listener and deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using milaZa.Service;
using Xunit;

namespace milaZa.Tests
{
    public class LauncherUpdateServiceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly HttpListener listener = new HttpListener();
        private readonly string apiUrl;

        public LauncherUpdateServiceTests()
        {
            // 이 테스트 어셈블리를 런처로 둔다: 파일 버전은 SDK 기본값 1.0.0.0
            Directory.CreateDirectory(folder);
            File.Copy(typeof(LauncherUpdateServiceTests).Assembly.Location, Path.Combine(folder, "milaZaLauncher.exe"));

            // Port 0 makes the OS choose a free loopback port, and the port is released at once so
            // that HttpListener can bind it in Serve.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            apiUrl = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContext throw, which ends the background
            // loop in Serve. In a test that never called Serve, it just closes an unstarted
            // listener.
            listener.Close();
            Directory.Delete(folder, true);
        }

        // /launcher/version 에 version 과 downloadUrl 을, /launcher/file 에 file 을 응답
        private void Serve(string version, byte[] file)
        {
            listener.Prefixes.Add(apiUrl + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }

                    // Any path other than /launcher/version receives the file bytes. The
                    // downloadUrl in the version reply points back at this same listener.
                    byte[] body = context.Request.Url.AbsolutePath == "/launcher/version"
                        ? Encoding.UTF8.GetBytes($"{{\"version\":\"{version}\",\"downloadUrl\":\"{apiUrl}/launcher/file\"}}")
                        : file;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        [Fact]
        public async Task NewerVersion_DownloadsUpdateBesideLauncher()
        {
            Serve("1.0.1.0", new byte[] { 1, 2, 3 });

            var result = await new LauncherUpdateService(apiUrl, folder).CheckAndDownloadAsync();

            Assert.Equal(LauncherUpdateStatus.UpdateReady, result.Status);
            Assert.Equal("1.0.0.0", result.LocalVersion);
            Assert.Equal("1.0.1.0", result.RemoteVersion);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(folder, "milaZaLauncher.exe.update")));
        }

        [Fact]
        public async Task SameVersion_IsUpToDate()
        {
            Serve("1.0.0.0", new byte[] { 1 });

            // Equal versions mean nothing is downloaded, which is why the .update file must not
            // exist.
            var result = await new LauncherUpdateService(apiUrl, folder).CheckAndDownloadAsync();

            Assert.Equal(LauncherUpdateStatus.UpToDate, result.Status);
            Assert.False(File.Exists(Path.Combine(folder, "milaZaLauncher.exe.update")));
        }

        [Fact]
        public async Task NoServer_CheckFails()
        {
            // Serve is never called, so the request finds no listener. The service is expected to
            // report CheckFailed rather than throw.
            var result = await new LauncherUpdateService(apiUrl, folder).CheckAndDownloadAsync();

            Assert.Equal(LauncherUpdateStatus.CheckFailed, result.Status);
        }
    }
}
