using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Evlavel.Tests.StandIn
{
    [TestCaseOrderer("Evlavel.Tests.StandIn.DeclarationOrderer", "Tests")]
    public class AppClientTests : IClassFixture<InstalledApp>
    {
        private readonly InstalledApp app;

        public AppClientTests(InstalledApp app)
        {
            this.app = app;
        }

        private static RawValueInfo Number(double magnitude, string unit) => new RawValueInfo { Type = "number", Magnitude = magnitude, Unit = unit };

        [Fact]
        public void EnsureAppOpenStartsTheInstalledAppThatArgsReach()
        {
            Assert.Empty(app.StartedApps());
            AppClient.EnsureAppOpen();
            var clock = Stopwatch.StartNew();
            while (app.StartedApps().Length == 0 && clock.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(50);
            Assert.Single(app.StartedApps());
            AppClient.PassArgs(new[] { "model.evl" });
            AppClient.ShowApp();
            Assert.Single(app.StartedApps());
        }

        [Fact]
        public void EvaluateAnswersWithVariablesAndThrowsOnAnError()
        {
            var vars = new Dictionary<string, object> { ["P"] = Number(2.5, "kPa") };
            var value = Assert.IsType<RawValueInfo>(AppClient.Evaluate(null, "P", vars, new List<string>()));
            Assert.Equal("2.5 kPa", value.ToString());
            Assert.Throws<InvalidOperationException>(() => AppClient.Evaluate(null, "Nothing.Here(P)", vars, null));
        }

        [Fact]
        public async Task RunSessionAnswersInOrderUntilClosed()
        {
            var session = AppClient.StartRunSession();
            var first = session.ExecuteAsync("1.5 kPa");
            var second = session.ExecuteAsync("300 K");
            Assert.Equal("1.5 kPa", (await first.WaitAsync(TimeSpan.FromSeconds(10))).ToString());
            Assert.Equal("300 K", (await second.WaitAsync(TimeSpan.FromSeconds(10))).ToString());
            session.Close();
            Assert.False(session.IsOpen);
        }
    }
}
