/*
 * Starts the local HTTP service through its start-service.sh with an empty state folder, sends
 * every WebRequest of the test process through it as a proxy, and checks sign-in, sign-up, remote
 * settings and video upload against it. The fixture writes update.txt before the start, so the
 * service replies with those records (speech BD, translate YD) instead of its built-in ones. xUnit
 * makes one fixture per test class and disposes it afterwards, restoring the old proxy and killing
 * the service by the pid its script printed. Tests that change static engines or
 * AccountSession.Instance put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// The stand-in service (stubs/Service) started by its start-service.sh on a free port with a
    /// fresh state folder, and named as the proxy of every web request while the tests run.
    /// </summary>
    public class StandInServiceFixture : IDisposable
    {
        /// <summary>
        /// A new folder for each fixture, so accounts.txt and the video lists start empty and no
        /// earlier run's accounts change what a sign-in returns.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "weldania-account-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can give the process-wide default proxy back to the test classes that
        /// run later.
        /// </summary>
        private readonly IWebProxy _oldProxy = WebRequest.DefaultWebProxy;
        private readonly int _pid;

        public StandInServiceFixture()
        {
            Directory.CreateDirectory(Dir);
            // The remote settings the service sends: the program's own addresses, two engines
            // changed, and no MSG (it would pop up a window).
            File.WriteAllText(Path.Combine(Dir, "update.txt"), "[SPEECHRECOG]:BD[END][TRANSLATE]:YD[END][OCR]:ZYWT[END]"
                + "[SUBAPI]:http://video.service.example:83/api-sub.ashx[END][LOG]:http://stat.subtitles.example/log.ashx[END]"
                + "[GETPWD]:http://www.account.example/service.html?SERVERID=810043&language=zh[END]"
                + "[SIGNUP]:https://cat.account.example/ucenter/regist?locale=zh[END]"
                + "[ZYSPEECH]:http://video.service.example:83/SpeakRecog.ashx[END][ZYOCR]:http://video.service.example:83/recog.ashx[END]"
                + "[VIDEOLINK]:http://videolinks.subtitles.example:5000/api/[END]");
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // service can bind that port itself.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Climbs from the test assembly's folder to the folder holding the solution file,
            // because the script path is relative to that folder.
            string root = Path.GetDirectoryName(typeof(StandInServiceFixture).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "WeldaniaVideoSubtitles.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string script = Path.Combine(root, "stubs", "Service", "start-service.sh");
            var psi = new ProcessStartInfo("bash", "\"" + script + "\" " + port + " \"" + Dir + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                // The whole output is read before WaitForExit, and the script must exit with 0 and
                // print nothing but the pid, since int.Parse gets that text with only its
                // surrounding whitespace trimmed.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                _pid = int.Parse(output.Trim());
            }
            // From here on, a WebRequest with no proxy of its own sends its full URL to the
            // service, so hosts such as video.service.example are named to the proxy and not
            // looked up here.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _oldProxy;
            Process.GetProcessById(_pid).Kill();
        }
    }

    public class AccountTests : IClassFixture<StandInServiceFixture>
    {
        [Fact]
        public void SignIn_Succeeds_ThenRefusesAnotherPassword()
        {
            var session = new AccountSession();
            string error = null;
            // The test expects a first sign-in with an id the service has not seen to come back
            // online with no error.
            session.SignIn("alice", "secret", e => error = e, null);
            Assert.Null(error);
            Assert.True(session.IsOnline);
            Assert.Equal("alice", session.AccountId);

            // A second session for the same id with another password must stay offline and hand
            // the service's error text to the callback.
            var other = new AccountSession();
            other.SignIn("alice", "wrong", e => error = e, null);
            Assert.False(other.IsOnline);
            Assert.Equal("帐号或密码错误", error);

            // A password with characters that mean something in a query ('#' ends it, '+' reads as a space).
            error = null;
            // SignUp's own outcome is not checked; the sign-in below shows whether "#a+b" reached
            // the service intact in both calls.
            new AccountSession().SignUp("carol", "#a+b", "carol@mail.example", "yw", e => error = e, null);
            var carol = new AccountSession();
            carol.SignIn("carol", "#a+b", e => error = e, null);
            Assert.Null(error);
            Assert.True(carol.IsOnline);
        }

        [Fact]
        public void CheckUpdate_AppliesRemoteSettings()
        {
            try
            {
                // CheckUpdate returns before the settings are applied, so the loop polls up to 10
                // s (100 × 100 ms) for "YD", the value the fixture's update.txt sends.
                AccountSession.CheckUpdate();
                for (int i = 0; i < 100 && AccountSession.TranslateEngine != "YD"; i++) Thread.Sleep(100);
                Assert.Equal("YD", AccountSession.TranslateEngine);
                Assert.Equal("BD", AccountSession.SpeechRecogEngine);
                Assert.Equal("http://video.service.example:83/api-sub.ashx", Setting.SubApiUrl);
            }
            finally
            {
                // The engines are static; EditorAccountTests waits for "YD" to know that fresh
                // settings came, so leaving "YD" here would let that wait pass too early.
                AccountSession.TranslateEngine = AccountSession.SpeechRecogEngine = "ZYZD";
            }
        }

        [Fact]
        public void Upload_ThenGetVideosListsIt()
        {
            // Instance is static and shared by every test in the process, so the old one is
            // restored in finally.
            var old = AccountSession.Instance;
            try
            {
                var session = AccountSession.Instance = new AccountSession();
                session.SignIn("bob", "pw", null, null);
                // A path with a space shows that the path and its file name come back whole;
                // VideoFileName is expected to be the last part of VideoPath.
                var video = new VideoData { VideoId = AccountSession.CreateGuid(), Title = "clip", VideoPath = "/tmp/clip 1.mp4", CreatedAt = DateTime.Now };
                session.Upload(video);
                List<VideoData> videos = AccountSession.GetVideos();
                // The list can still be empty right after Upload, so it is fetched again every 100
                // ms for up to 5 s.
                for (int i = 0; i < 50 && videos.Count == 0; i++)
                {
                    Thread.Sleep(100);
                    videos = AccountSession.GetVideos();
                }
                Assert.Single(videos);
                Assert.Equal(video.VideoId, videos[0].VideoId);
                Assert.Equal("/tmp/clip 1.mp4", videos[0].VideoPath);
                Assert.Equal("clip 1.mp4", videos[0].VideoFileName);
            }
            finally
            {
                AccountSession.Instance = old;
            }
        }
    }
}
