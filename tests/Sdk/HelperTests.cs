/*
 * Checks small SDK helpers: closing attempts over tab windows, a task sequence, a list of weakly
 * held items, general extension methods, raising an ErrorValue, and grouping model items by
 * definition. The nested classes are minimal implementations of the interfaces those helpers take.
 * Only the members each test sets matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evlavel.Docs.Analysis;
using Evlavel.Types;
using Xunit;

namespace Evlavel.Tests.Sdk
{
    public class HelperTests
    {
        /// <summary>
        /// Only the handler properties are used. Path and IsActive are fixed at null, and
        /// TryActivate always reports success.
        /// </summary>
        private class Window : ITabWindow
        {
            public string Path => null;
            public string Title { get; set; }
            public object Icon { get; set; }
            public bool IsLoading { get; set; }
            public bool? IsActive => null;
            public bool TryActivate() => true;
            public Action<ClosingTrigger> OnClosing { get; set; }
            public Action<ClosingAttempt> OnTryClosing { get; set; }
            public Action<TabWindowState> OnStateChanged { get; set; }
            public Func<object, bool> OnSetFocus { get; set; }
        }

        [Fact]
        public void ClosingAttemptRunsEveryHandlerAndKeepsAnInterrupt()
        {
            var ran = new List<string>();
            var windows = new[]
            {
                new Window { OnTryClosing = a => { ran.Add("a"); a.Interrupt = true; } },
                new Window(),
                new Window { OnTryClosing = a => ran.Add("c") },
            };
            var attempt = ClosingAttempt.Generate(windows);
            Assert.Equal(new[] { "a", "c" }, ran);
            Assert.True(attempt.Interrupt);
            Assert.Equal(3, attempt.TabWindows.Length);
            Assert.False(ClosingAttempt.Generate(new[] { new Window() }).Interrupt);
        }

        [Fact]
        public async Task TaskSequenceRunsInCallOrderAndPassesOnFailures()
        {
            var sequence = new TaskSequence();
            // A failing action faults only its own task. The sequence still runs the next one, and
            // WaitAsync limits each wait to ten seconds.
            var thrown = sequence.DoInSequence(() => throw new InvalidOperationException());
            await Assert.ThrowsAsync<InvalidOperationException>(() => thrown);
            await sequence.DoInSequence(() => Task.CompletedTask).WaitAsync(TimeSpan.FromSeconds(10));
            var log = new List<int>();
            var gate = new TaskCompletionSource<object>();
            // The gate holds the first action, so the later two stay queued: Working is true and
            // nothing is logged until the gate opens. The log must then read 1, 2, 3. Each action
            // waits for the one before it, and the failure of the second does not stop the third.
            var first = sequence.DoInSequence(async () => { await gate.Task; log.Add(1); });
            var failing = sequence.DoInSequence(() => { log.Add(2); throw new InvalidOperationException(); });
            var third = sequence.DoInSequence(async () => { await Task.Yield(); log.Add(3); });
            Assert.True(sequence.Working);
            Assert.Empty(log);
            gate.SetResult(null);
            await Task.WhenAll(first, third).WaitAsync(TimeSpan.FromSeconds(10));
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing);
            Assert.Equal(new[] { 1, 2, 3 }, log);
        }

        [Fact]
        public void WeakListServesItsLiveItems()
        {
            var list = new WeakList<string>();
            // The strings are built at run time and held by locals, so they stay alive for the
            // whole test while the list holds them weakly.
            string a = "a" + 1, b = "b" + 2, c = "c" + 3;
            // b is added twice. One Remove takes out both copies, which leaves a Count of 2 with a
            // and c in their order.
            list.Add(a); list.Add(b); list.Add(c); list.Add(b);
            list.Remove(b);
            Assert.Equal(2, list.Count);
            Assert.Equal(new[] { a, c }, list.AllItems.ToArray());
            var seen = new List<string>();
            list.ForEachItem(seen.Add);
            Assert.Equal(new[] { a, c }, seen);
            Assert.Same(c, list.FirstOrDefault(s => s.StartsWith("c")));
            Assert.Null(list.FirstOrDefault(s => s.StartsWith("z")));
            list.RemoveAll(s => s == a);
            Assert.Equal(new[] { c }, list.AllItems.ToArray());
        }

        [Fact]
        public void GeneralHelpers()
        {
            var seen = 0;
            // With runs the action on the value and returns that same value.
            Assert.Equal(5, 5.With(x => seen = x));
            Assert.Equal(5, seen);
            var dict = new Dictionary<string, int>();
            // The factory only runs for a missing key, so the second call keeps 1.
            Assert.Equal(1, dict.GetOrAdd("k", () => 1));
            Assert.Equal(1, dict.GetOrAdd("k", () => 2));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2 }.WithItem(3));
            string x1 = "x", y1 = "y";
            // WithoutItem drops every copy of the item, not only the first.
            Assert.Equal(new[] { y1 }, new[] { x1, y1, x1 }.WithoutItem(x1));
            // These calls count an empty string or array as false, and a non-empty string, list or
            // dictionary as true.
            Assert.True("a".Any());
            Assert.False("".Any());
            Assert.False(new int[0].Any());
            Assert.True(new List<int> { 1 }.Any());
            Assert.True(dict.Any());
        }

        private class Text : ITextPlaceholder
        {
            private readonly string text;
            public Text(string text) { this.text = text; }
            public override string ToString() => text;
        }

        [Fact]
        public void ErrorValueThrowRaisesItsMessage()
        {
            var error = new ErrorValue(new Text("bad value"));
            // The exception's message is the placeholder's text, and it refers back to the same
            // ErrorValue.
            var e = Assert.Throws<ErrorValueException>(error.Throw);
            Assert.Equal("bad value", e.Message);
            Assert.Same(error, e.ErrorValue);
        }

        private class Item : IModelItem
        {
            public IModelItemDefinition ItemDefinition { get; set; }
            public ModelItemValue CreateValue() => new ModelItemValue(ItemDefinition);
        }

        [Fact]
        public void ItemAssemblyGroupsByDefinitionAndCollectsCases()
        {
            var node = new NodeItem("node", new Text("Node"));
            var element = new ElementItem("element", new Text("Element"), new[] { "node" });
            var loadCase = new CaseItem("case", new Text("Case"), new[] { "node", "element" });
            var assembly = new ItemAssembly();
            // Items are keyed by definition, so the node definition added twice holds two items.
            // ProcessCases runs before Cases is read, and it gives one case for each of the two
            // case items.
            foreach (var definition in new IModelItemDefinition[] { node, element, node, loadCase, loadCase })
                assembly.AddItem(new Item { ItemDefinition = definition });
            Assert.Equal(2, assembly.Items[node].Count);
            Assert.Single(assembly.Items[element]);
            assembly.ProcessCases();
            Assert.Equal(2, assembly.Cases.Count);
            Assert.All(assembly.Cases, c => Assert.Same(loadCase, c.Definition));
        }
    }
}
