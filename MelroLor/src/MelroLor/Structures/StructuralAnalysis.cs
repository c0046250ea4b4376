/*
 * Builds a fixed catalog of structural model item definitions, keyed by name in ItemTypes, with
 * every entry registered once by the constructor. Nodes carry an identifier and three coordinates,
 * and frame elements name their two nodes. Property items attach either to nodes or to frame
 * elements by naming that item type. A case item, registered last, lists every other item type.
 */
using Evlavel.Docs.Analysis;
using Evlavel.Library.Bundling;
using System;
using System.Collections.Generic;
using System.Linq;
using static Evlavel.Library.Bundling.Bundling;

namespace MelroLor.Structures;

[BundledAssemblyTarget]
public class StructuralAnalysis : IModelDefinition
{
    /// <summary>
    /// Reads Bundling.Context anew on each access; the constructor takes every translated label and
    /// value definition from it.
    /// </summary>
    public static IBundleContext Context { get { return Evlavel.Library.Bundling.Bundling.Context; } }
    /// <summary>
    /// RegisterItem fills this with one entry per item Name.
    /// </summary>
    public Dictionary<string, IModelItemDefinition> ItemTypes { get; } = new Dictionary<string, IModelItemDefinition>();
    public Dictionary<string, string> Categories { get; } = new Dictionary<string, string>();

    /// <summary>
    /// These names are both ItemTypes keys and the references that element and property items use
    /// to say which item type they attach to.
    /// </summary>
    private const string NodeItemName = "node";
    private const string FrameElementItemName = "frameElement";
    private const string SupportAtNodeItemName = "supportAtNode";
    private const string PointLoadAtNodeItemName = "pointLoadAtNode";
    private const string PointLoadOnElementItemName = "pointLoadOnElement";
    private const string DistributedLoadItemName = "distributedLoadOnElement";
    private const string GravityLoadItemName = "gravityLoad";
    private const string SectionPropertyItemName = "sectionProperty";
    private const string MaterialPropertyItemName = "materialProperty";
    private const string CaseItemName = "case";

    public StructuralAnalysis()
    {
        // X, Y and Z share one real-number value definition, while Id is text.
        RegisterItem(new NodeItem(NodeItemName, Context.GetTextToTranslate("Node"))
        {
            Properties =
            {
                ["Id"] = new ModelProperty("Id", "Id", Context.ValueDefinition("Text")),
                ["X"] = new ModelProperty("X", "X", Context.ValueDefinition("AnyRealNumber.CompatibleWith(1m)")),
                ["Y"] = new ModelProperty("Y", "Y", Context.ValueDefinition("AnyRealNumber.CompatibleWith(1m)")),
                ["Z"] = new ModelProperty("Z", "Z", Context.ValueDefinition("AnyRealNumber.CompatibleWith(1m)")),
            }
        });
        // Node A and Node B are stored as text values and are not checked against registered nodes
        // here.
        RegisterItem(new ElementItem(FrameElementItemName, Context.GetTextToTranslate("Frame Element"), new[] { NodeItemName })
        {
            Properties =
            {
                ["Id"] = new ModelProperty("Id", "Id", Context.ValueDefinition("Text")),
                ["Node A"] = new ModelProperty("Node A", "Node A", Context.ValueDefinition("Text")),
                ["Node B"] = new ModelProperty("Node B", "Node B", Context.ValueDefinition("Text")),
            }
        });
        // Each property item has no properties of its own. Supports and point loads attach to
        // nodes, and the remaining five attach to frame elements.
        RegisterItem(new PropertyItem(SupportAtNodeItemName, Context.GetTextToTranslate("Support (at node)"), new[] { NodeItemName }, Array.Empty<ModelProperty>()));
        RegisterItem(new PropertyItem(PointLoadAtNodeItemName, Context.GetTextToTranslate("Point load (at node)"), new[] { NodeItemName }, Array.Empty<ModelProperty>()));
        RegisterItem(new PropertyItem(PointLoadOnElementItemName, Context.GetTextToTranslate("Point load (on element)"), new[] { FrameElementItemName }, Array.Empty<ModelProperty>()));
        RegisterItem(new PropertyItem(DistributedLoadItemName, Context.GetTextToTranslate("Distributed load (on element)"), new[] { FrameElementItemName }, Array.Empty<ModelProperty>()));
        RegisterItem(new PropertyItem(GravityLoadItemName, Context.GetTextToTranslate("Gravity load"), new[] { FrameElementItemName }, Array.Empty<ModelProperty>()));
        RegisterItem(new PropertyItem(SectionPropertyItemName, Context.GetTextToTranslate("Section property"), new[] { FrameElementItemName }, Array.Empty<ModelProperty>()));
        RegisterItem(new PropertyItem(MaterialPropertyItemName, Context.GetTextToTranslate("Material property"), new[] { FrameElementItemName }, Array.Empty<ModelProperty>()));
        // ToArray snapshots the nine keys registered so far, so the case covers every other item
        // type but not itself; registering anything after this line leaves it out of the case.
        RegisterItem(new CaseItem(CaseItemName, Context.GetTextToTranslate("Model case"), ItemTypes.Keys.ToArray()));
    }

    private void RegisterItem(IModelItemDefinition item)
    {
        // Indexer assignment replaces an existing entry with the same name instead of throwing as
        // Add would.
        ItemTypes[item.Name] = item;
    }

    public void Evaluate(IEnumerable<ModelItemValue> cases)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Created by the static initializer, so the constructor runs once when the type is
    /// initialized.
    /// </summary>
    public static StructuralAnalysis Default { get; } = new StructuralAnalysis();
}
