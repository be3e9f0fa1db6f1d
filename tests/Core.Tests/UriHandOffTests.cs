using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Uri;
using Xunit;

namespace Core.Tests
{
    public class UriHandOffTests
    {
        private class ListLog : ILoggingManager
        {
            public readonly List<string> Exceptions = new List<string>();
            public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp) { }
            public void LogMessage(LogLevel severity, string source, string message) { }
            public void LogException(string source, string message, Exception ex) => Exceptions.Add(message);
        }

        private class App : AlrovelUriHandlerApp
        {
            public App(ILoggingManager log) : base(log) { }
            public override void ProcessAlrovelUriParameters() { }
        }

        // The schemes as AlrovelUri lists them: the current one last, the older (v3) one first.
        private static readonly string[] Schemes =
            ((AlrovelUri)FormatterServices.GetUninitializedObject(typeof(AlrovelUri))).SupportedAlrovelSchemes.ToArray();

        [Fact]
        public void LauncherHandsUriToRunningAppOverNamedPipe()
        {
            var log = new ListLog();
            var app = new App(log);
            var received = new ManualResetEventSlim();
            app.PipeStreamListener.ArgsReceived += (sender, args) =>
            {
                app.SetAlrovelUri(args[0]);
                received.Set();
            };
            var appName = "CoreTests" + Guid.NewGuid().ToString("N");
            app.PipeStreamListener.Start(appName);

            new PipeStreamSender(log).Send(Schemes.Last() + "://host/" + UriHandlerCommandsConst.Connect + "?PIN=123456&ORGNAME=My%20School", appName);

            Assert.True(received.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(UriHandlerCommandsConst.Connect, app.AlrovelUri.Command);
            Assert.Equal("123456", app.AlrovelUri.GetParameterValue(UriHandlerParametersConst.UriParameterPin));
            Assert.Equal("My School", app.AlrovelUri.GetParameterValue(UriHandlerParametersConst.UriParameterOrgName));
            Assert.Empty(log.Exceptions);
        }

        [Fact]
        public void AHandOffThatBreaksOffDoesNotStopTheNextOne()
        {
            var log = new ListLog();
            var app = new App(log);
            var received = new ManualResetEventSlim();
            app.PipeStreamListener.ArgsReceived += (sender, args) => received.Set();
            var appName = "CoreTests" + Guid.NewGuid().ToString("N");
            app.PipeStreamListener.Start(appName);

            // A launcher that connects and goes away before writing.
            using (var pipe = new NamedPipeClientStream(".", "LauncherPipeStream" + appName, PipeDirection.Out))
                pipe.Connect();
            // Under Mono a hand-off that comes while the pipe is opened again can be lost, so the
            // launcher tries until one arrives.
            Task.Run(() =>
            {
                while (!received.IsSet)
                    new PipeStreamSender(log).Send(Schemes.Last() + "://host/" + UriHandlerCommandsConst.Connect + "?PIN=1", appName);
            });

            Assert.True(received.Wait(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void OnlyTheCurrentSchemeIsTakenUnlessTheOlderOneIsAccepted()
        {
            var log = new ListLog();
            var app = new App(log);

            app.SetAlrovelUri("http://host/CONNECT?PIN=1");
            Assert.Null(app.AlrovelUri);
            Assert.Single(log.Exceptions);

            app.SetAlrovelUri(Schemes.First() + "://host/CONNECT?PIN=1");
            Assert.Null(app.AlrovelUri);

            app.SetAlrovelUri(Schemes.First() + "://host/CONNECT?PIN=1", acceptsAlrovelV3Scheme: true);
            Assert.Equal("1", app.AlrovelUri.GetParameterValue(UriHandlerParametersConst.UriParameterPin));
        }
    }
}
