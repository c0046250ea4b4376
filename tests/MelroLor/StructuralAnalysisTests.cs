/*
 * Checks the item types that StructuralAnalysis exposes. Types.Keys is compared as a sequence, so
 * the order is part of the check: nodes, frame elements, seven attached kinds, then the case. For
 * chosen types the test also checks the class, property names and referenced types. It also checks
 * that the case references every type listed before it and shows as "Model case". The static
 * context is set before the analysis is built.
 */
using System.Linq;
using Evlavel.Docs.Analysis;
using Evlavel.Library.Bundling;
using EvlavelApp;
using MelroLor.Structures;
using Xunit;

namespace Evlavel.Tests.MelroLor
{
    public class StructuralAnalysisTests
    {
        [Fact]
        public void ItemTypesHoldNodesElementsAttachedKindsAndTheCase()
        {
            Bundling.Context = new BundleContext();
            var types = new StructuralAnalysis().ItemTypes;
            var attached = new[] { "supportAtNode", "pointLoadAtNode", "pointLoadOnElement", "distributedLoadOnElement", "gravityLoad", "sectionProperty", "materialProperty" };
            Assert.Equal(new[] { "node", "frameElement" }.Concat(attached).Append("case"), types.Keys);
            Assert.IsType<NodeItem>(types["node"]);
            Assert.Equal(new[] { "Id", "X", "Y", "Z" }, types["node"].Properties.Keys);
            Assert.Equal("AnyRealNumber.CompatibleWith(1m)", types["node"].Properties["X"].ValueDefinition.ToString());
            Assert.Equal(new[] { "Id", "Node A", "Node B" }, types["frameElement"].Properties.Keys);
            Assert.Equal(new[] { "node" }, types["frameElement"].ReferenceTypes);
            Assert.All(attached, a => Assert.IsType<PropertyItem>(types[a]));
            Assert.Equal(new[] { "node" }, types["supportAtNode"].ReferenceTypes);
            Assert.Equal(new[] { "frameElement" }, types["gravityLoad"].ReferenceTypes);
            Assert.True(types["case"].IsModelCase);
            // Take(9) is the node, the frame element and the seven attached kinds, so every type
            // but the case itself.
            Assert.Equal(types.Keys.Take(9), types["case"].ReferenceTypes);
            Assert.Equal("Model case", types["case"].ToString());
        }
    }
}
