/*
 * Tests AppClient against an app that the InstalledApp fixture installs for the whole class.
 * AppClient is expected to start that app, pass it arguments, evaluate expressions through it
 * (including plug-in modules) and run scripts in a session. The tests share one app process and
 * depend on running in the order they are written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Evlavel.Tests.StandIn
{
    /// <summary>
    /// The first test expects no app running and starts one, the middle tests use that process, and
    /// the last test kills it, so reordering the tests would break them.
    /// </summary>
    [TestCaseOrderer("Evlavel.Tests.StandIn.DeclarationOrderer", "Tests")]
    public class AppClientTests : IClassFixture<InstalledApp>
    {
        /// <summary>
        /// StartedApps only counts processes whose executable lies under this fixture's temporary
        /// install directory.
        /// </summary>
        private readonly InstalledApp app;

        public AppClientTests(InstalledApp app)
        {
            this.app = app;
        }

        /// <summary>
        /// Builds a numeric value for an expression variable, for example Number(101.325, "kPa")
        /// for P.
        /// </summary>
        private static RawValueInfo Number(double magnitude, string unit) => new RawValueInfo { Type = "number", Magnitude = magnitude, Unit = unit };

        [Fact]
        public void EnsureAppOpenStartsTheInstalledAppThatArgsReach()
        {
            Assert.Empty(app.StartedApps());
            AppClient.EnsureAppOpen();
            var clock = Stopwatch.StartNew();
            // The app starts asynchronously, so this polls every 50 ms for up to 10 s.
            while (app.StartedApps().Length == 0 && clock.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(50);
            Assert.Single(app.StartedApps());
            // Once the app is open, passing arguments and showing it must reuse that process
            // rather than start a second one.
            AppClient.PassArgs(new[] { "model.evl" });
            AppClient.ShowApp();
            Assert.Single(app.StartedApps());
        }

        [Fact]
        public void EvaluateAnswersWithVariablesAndThrowsOnAnError()
        {
            var vars = new Dictionary<string, object> { ["P"] = Number(101.325, "kPa") };
            var value = Assert.IsType<RawValueInfo>(AppClient.Evaluate(null, "Steam.Tsat_P(P)", vars, new List<string>()));
            Assert.Equal(("number", "K"), (value.Type, value.Unit));
            // At standard pressure, 101.325 kPa, water saturates near 373.12 K; the check compares
            // to two decimal places.
            Assert.Equal(373.12, value.Magnitude, 2);
            // An unknown module, and inputs the app rejects, must each surface as
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => AppClient.Evaluate(null, "Nothing.Here(P)", vars, null));
            Assert.Throws<InvalidOperationException>(() => AppClient.Evaluate(null, "Steam.Psat_T(700 K)", vars, null));
            Assert.Throws<InvalidOperationException>(() => AppClient.Evaluate(null, "Psychro.State_Tdry_Tdew(25 C, 30 C)", vars, null));
        }

        [Fact]
        public void PlugInModulesAnswerThroughTheApp()
        {
            var wetBulb = Assert.IsType<RawValueInfo>(AppClient.Evaluate(null, "Psychro.State_Tdry_RelHum(25 C, 0.5).T_wet", null, null));
            Assert.Equal(17.89, wetBulb.Magnitude, 2);
            var itemTypes = Assert.IsType<string>(AppClient.Evaluate(null, "StructuralAnalysis.ItemTypes", null, null));
            // Ten newline-separated entries are expected, with the model case listed last.
            Assert.Equal(10, itemTypes.Split('\n').Length);
            Assert.Contains("[node, Node]", itemTypes);
            Assert.EndsWith("[case, Model case]", itemTypes);
        }

        [Fact]
        public async Task RunSessionAnswersInOrderUntilClosed()
        {
            var session = AppClient.StartRunSession();
            // Both scripts are queued before either is awaited, so their answers must come back in
            // the order they were sent.
            var first = session.ExecuteAsync("1.5 kPa");
            var second = session.ExecuteAsync("300 K");
            Assert.Equal("1.5 kPa", (await first.WaitAsync(TimeSpan.FromSeconds(10))).ToString());
            Assert.Equal("300 K", (await second.WaitAsync(TimeSpan.FromSeconds(10))).ToString());
            session.Close();
            Assert.False(session.IsOpen);
        }

        [Fact]
        public async Task RunSessionFailsItsScriptsOnceTheAppIsGone()
        {
            var session = AppClient.StartRunSession();
            await session.ExecuteAsync("1 K").WaitAsync(TimeSpan.FromSeconds(10));
            foreach (var process in app.StartedApps())
            {
                // Killing every app started from the fixture's directory breaks the open session's
                // connection.
                process.Kill();
                process.WaitForExit();
            }
            // Every script after the app is gone must fail with an IOException rather than hang,
            // and each wait is capped at 10 s.
            await Assert.ThrowsAnyAsync<IOException>(() => session.ExecuteAsync("2 K").WaitAsync(TimeSpan.FromSeconds(10)));
            await Assert.ThrowsAnyAsync<IOException>(() => session.ExecuteAsync("3 K").WaitAsync(TimeSpan.FromSeconds(10)));
        }
    }
}
