using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Evlavel.Tests.StandIn
{
    /// <summary>
    /// Installs the stand-in app, with the plug-in beside it, where AppClient looks for it (under a
    /// temporary XDG_DATA_HOME), and stops by process id every stand-in started from there.
    /// </summary>
    public sealed class InstalledApp : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "evlavel-tests-" + Guid.NewGuid());

        public InstalledApp()
        {
            var appFiles = Directory.CreateDirectory(Path.Combine(home, "Evlavel", "appfiles")).FullName;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "Evlavel*").Concat(Directory.GetFiles(AppContext.BaseDirectory, "MelroLor.dll")))
                File.Copy(file, Path.Combine(appFiles, Path.GetFileName(file)));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        public Process[] StartedApps() => Process.GetProcessesByName("Evlavel.exe")
            .Where(p =>
            {
                try { return p.MainModule?.FileName?.StartsWith(home) == true; }
                catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception) { return false; }
            })
            .ToArray();

        public void Dispose()
        {
            foreach (var process in StartedApps())
                process.Kill();
            Directory.Delete(home, true);
        }
    }

    /// <summary>
    /// Runs a class's tests in the order they are written, so that the first one finds no app
    /// running.
    /// </summary>
    public class DeclarationOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
            => testCases.OrderBy(t => t.TestMethod.Method.ToRuntimeMethod().MetadataToken);
    }
}
