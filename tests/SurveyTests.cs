/*
 * Drives the survey scene reached from a finished level and catches its HTTP post. A loopback
 * TcpListener on a free port is set as HttpClient's default proxy, so the request arrives there
 * with its absolute URL in the request line. Answer reads that one request and replies with a
 * fixed body. One test checks the posted form and the move to the next level. The other checks
 * that a refused connection and a cancel both lead back to the game.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Assets.Scripts.Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The survey of release builds, posting through a loopback proxy; plain frames after Submit.</summary>
    public class SurveyTests : LevelTest, IDisposable
    {
        private readonly IWebProxy _proxy = HttpClient.DefaultProxy;
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public SurveyTests() : base(false)
        {
            _listener.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port);
        }

        void IDisposable.Dispose()
        {
            // The previous default proxy is put back so that later tests do not send requests to
            // this listener's port.
            HttpClient.DefaultProxy = _proxy;
            _listener.Stop();
            Dispose();
        }

        /// <summary>Answers one request as the feedback server would; gives the request.</summary>
        private async Task<string> Answer()
        {
            using (var client = await _listener.AcceptTcpClientAsync())
            {
                var stream = client.GetStream();
                var request = string.Empty;
                var buffer = new byte[4096];
                int header;
                // Reading continues until the blank line ending the headers has arrived and the
                // body has reached its Content-Length. For example, with headers ending at index
                // 100 and a length of 50, it needs 154 characters. The || short-circuit means
                // ContentLength is parsed only once the headers are complete.
                while ((header = request.IndexOf("\r\n\r\n")) < 0 || request.Length < header + 4 + ContentLength(request))
                {
                    request += Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer, 0, buffer.Length));
                }
                // The reply body "thanks" is exactly 6 bytes, matching Content-Length, and
                // "Connection: close" ends the exchange with this single answer.
                var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 6\r\nConnection: close\r\n\r\nthanks");
                await stream.WriteAsync(answer, 0, answer.Length);
                return request;
            }
        }

        private static int ContentLength(string request)
        {
            // The search ignores case, and 16 is the length of "Content-Length: ". The value runs
            // up to the next carriage return.
            var start = request.IndexOf("Content-Length: ", StringComparison.OrdinalIgnoreCase) + 16;
            return int.Parse(request.Substring(start, request.IndexOf('\r', start) - start));
        }

        [Fact]
        public void NextLeadsToTheSurveyWhichPostsAndReturns()
        {
            // Answer is started before the level is played, so the listener is already accepting
            // when the survey posts.
            var answered = Answer();
            FallOntoGoal(1, 3);
            var seconds = Level.Score.Seconds;
            Click("NextButton");
            Assert.Equal("Survey", SceneManager.GetActiveScene().name);
            Engine.Drag(Find("DifficultySlider"), new Vector2(200f, 0f));
            Engine.Drag(Find("FunSlider"), new Vector2(-200f, 0f));
            Assert.Equal("8", Text("DifficultyValue"));
            Assert.Equal("2", Text("FunValue"));
            Click("SubmitButton");
            Assert.Equal("SENDING...", Text("SubmitText"));
            Wait(0.1f);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // The scene switches back within 0.1 s without waiting for the server. The request
            // itself is checked afterwards, with a five-second timeout.
            Assert.True(answered.Wait(5000));
            Assert.Matches(@"^POST http://feedback\.example/\S*/SubmitFeedback ", answered.Result);
            // The body is form-encoded, and LevelTime is the whole seconds of the level's score.
            Assert.Contains("\r\n\r\nDifficulty=8&Fun=2&LevelNumber=3&StageNumber=1&LevelTime=" + seconds + "&DeviceId=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier) + "&Version=0.7.1", answered.Result);
            Assert.True(Logged("Server responded: thanks"));
            Assert.Equal("1-4", Level.LevelName);
            Assert.Equal("1,4", PlayerPrefs.GetString("LastLevel"));
            Assert.True(Active("GameUi"));
        }

        [Fact]
        public void AFailedPostAndCancelBothReturnToTheGame()
        {
            // With the listener stopped, the post fails. The error is logged, but the level still
            // advances to 1-4.
            _listener.Stop();
            FallOntoGoal(1, 3);
            Click("NextButton");
            Click("SubmitButton");
            Wait(0.1f);
            Assert.True(Logged("Server returned error: "));
            Assert.Equal("1-4", Level.LevelName);

            FallOntoGoal(1, 10);
            Click("NextButton");
            Click("SurveyCancelButton");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Wait(1.5f);
            Assert.Equal("1-10", Level.LevelName);
            Assert.True(Active("LevelsPage"));
        }
    }
}
