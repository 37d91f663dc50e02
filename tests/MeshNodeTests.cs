/*
 * Exercises the AX mesh nodes (a switcher, a selector and a repeater) by building graphs with the
 * Scenes helpers, changing parameters through Scenes.Set or Scenes.Link and running
 * Scenes.Generate before reading P_Output. The helpers read a node's output as mesh names or as
 * the translation of each mesh's transMatrix. The repeater cases check spacing along X and on a
 * circle, empty slots, node limits, jitter and fallback defaults.
 */
using System.Linq;
using AX;
using AX.Generators;
using UnityEngine;
using Xunit;

public class MeshNodeTests
{
    static string Names(Generator3D node)
    {
        // "nothing" stands only for a null mesh list; an empty list gives an empty string, so the
        // two can be told apart.
        return node.P_Output.meshes == null ? "nothing" : string.Join(" ", node.P_Output.meshes.Select(m => m.mesh.name));
    }

    static Vector3[] Positions(Generator3D node)
    {
        return node.P_Output.meshes.Select(m => AXUtilities.GetPosition(m.transMatrix)).ToArray();
    }

    static float[] Xs(Generator3D node)
    {
        // Rounding to three places lets exact array equality ignore float noise from the matrix
        // products.
        return Positions(node).Select(p => (float)System.Math.Round(p.x, 3)).ToArray();
    }

    [Fact]
    public void SwitcherPassesOnCopiesOfTheChosenInput()
    {
        var run = Scenes.MeshSwitcher();
        AXParameter b = run.switcher.parametricObject.getParameter("Mesh B").DependsOn;

        Assert.Equal("Cone Cylinder", Names(run.switcher));
        // The output's mesh is not equal to any of B's own meshes, so the switcher passes on
        // copies.
        Assert.DoesNotContain(run.switcher.P_Output.meshes[0], b.meshes);
        Assert.Equal(new[] { "Cone", "Cylinder" }, Scenes.Children(run.made.transform).Select(t => t.gameObject.name));
        Assert.Equal("nothing", Names(run.unlinked));
        Scenes.Set(run.switcher, "A/B", 1);
        Scenes.Generate(run.switcher);
        Assert.Equal("Cube", Names(run.switcher));
    }

    [Fact]
    public void SelectorPicksASlotOverridesItsMaterialAndReadsTheOldName()
    {
        var run = Scenes.MeshSelector();

        Assert.Equal("Cone Cylinder", Names(run.selector));
        Assert.All(run.selector.P_Output.meshes, m => Assert.Equal("Gold", m.mat.name));
        // A linked node with no material, or an output with no node, leaves the copies their own.
        foreach (AXParameter bare in new[] { Scenes.Output("Bare", AXParameter.DataType.MaterialTool), new AXParameter(AXParameter.DataType.MaterialTool, AXParameter.ParameterType.Output, "Loose") })
        {
            Scenes.Link(run.selector, "Override Material", bare);
            Scenes.Generate(run.selector);
            Assert.All(run.selector.P_Output.meshes, m => Assert.Equal("Plain", m.mat.name));
        }
        Assert.Equal("SelectedMesh", run.old.P_SelectedMesh.Name);
        Assert.Equal("Cone Cylinder", Names(run.old));
    }

    [Fact]
    public void SelectorOutputsNothingOutOfRangeOrForAnEmptySlotAndSeedsItsRandomPick()
    {
        MeshSelector selector = Scenes.MeshSelector().selector;
        // Past the filled slots (2, 3) or below zero (−1), the selector leaves its mesh list null
        // each time.
        foreach (int index in new[] { 2, 3, -1 })
        {
            Scenes.Set(selector, "SelectedMesh", index);
            Scenes.Generate(selector);
            Assert.Equal("nothing", Names(selector));
        }
        Scenes.Set(selector, "Random Selection", 1);
        // With Random Selection on, SelectedMesh acts as the seed: generating twice with one seed
        // repeats the pick, and ten seeds reach three different outcomes.
        string[] picks = Enumerable.Range(0, 10).Select(seed =>
        {
            Scenes.Set(selector, "SelectedMesh", seed);
            Scenes.Generate(selector);
            string first = Names(selector);
            Scenes.Generate(selector);
            Assert.Equal(first, Names(selector));
            return first;
        }).ToArray();
        Assert.Equal(3, picks.Distinct().Count());
    }

    [Fact]
    public void RepeaterMakesGameObjectsNamedByConsumerAddress()
    {
        var run = Scenes.MeshRepeater();
        Transform[] copies = Scenes.Children(run.made.transform);

        // Step X is 5: one mesh at 0, two at 5, none at 10 for the empty slot, then one at 15 and
        // two at 20.
        Assert.Equal(new[] { 0f, 5, 5, 15, 20, 20 }, Xs(run.repeater));
        // One game object is made for each node that has meshes: four, at x 0, 5, 15 and 20.
        Assert.Equal(new[] { "node_1_0", "node_1_1", "node_2_0", "node_2_1" }, copies.Select(t => t.GetComponent<AXGameObject>().consumerAddress));
        Assert.Equal("Cone source(Clone)_node_2_1", copies[3].gameObject.name);
        Assert.Equal(new[] { 0f, 5, 15, 20 }, copies.Select(t => (float)System.Math.Round(t.position.x, 3)));
        Assert.Equal(new[] { "Cone", "Cylinder" }, Scenes.Children(copies[3]).Select(t => t.gameObject.name));
    }

    [Fact]
    public void RepeaterCountsEmptySlotsUnlessIgnoredAndStopsAtMaxNodes()
    {
        Engine.Reset();
        MeshRepeater repeater = Scenes.Repeater(Scenes.ThreeSlotList(false));
        Scenes.Generate(repeater);
        Assert.Equal(new[] { 0f, 5, 5, 15, 20, 20 }, Xs(repeater));
        Scenes.Set(repeater, "Ignore Empty Entries", 1);
        Scenes.Generate(repeater);
        // Ignoring empty entries closes the gap, so the nodes move to 0, 5, 10 and 15.
        Assert.Equal(new[] { 0f, 5, 5, 10, 15, 15 }, Xs(repeater));
        Scenes.Set(repeater, "Max Nodes", 3);
        Scenes.Generate(repeater);
        // Max Nodes 3 keeps the nodes at 0, 5 and 10, holding one, two and one meshes.
        Assert.Equal(new[] { 0f, 5, 5, 10 }, Xs(repeater));
        Scenes.Set(repeater, "Ignore Empty Entries", 0);
        Scenes.Set(repeater, "Max Nodes", 2);
        Scenes.Generate(repeater);
        // With empty slots counted again, the two allowed nodes end after 0 and 5.
        Assert.Equal(new[] { 0f, 5, 5 }, Xs(repeater));
    }

    [Fact]
    public void RepeaterPlacesCopiesOnACircleTurnedToFollowIt()
    {
        Engine.Reset();
        MeshRepeater repeater = Scenes.Repeater(Scenes.ThreeSlotList(false));
        Scenes.Set(repeater, "Step X", 0);
        Scenes.Set(repeater, "Radius", 10);
        Scenes.Set(repeater, "Step Angle", 90);
        Scenes.Generate(repeater);

        // Radius 10, Step Angle 90: the 0° node sits at (10, 0, 0), the 90° node at (0, 0, 10),
        // the empty 180° node adds nothing, and mesh 3 belongs to the 270° node at (0, 0, −10).
        Near.Equal(new Vector3(10, 0, 0), Positions(repeater)[0]);
        Near.Equal(new Vector3(0, 0, 10), Positions(repeater)[1]);
        Near.Equal(new Vector3(0, 0, -10), Positions(repeater)[3]);
        Near.Equal(Quaternion.Euler(0, -90, 0) * Vector3.forward, AXUtilities.QuaternionFromMatrix(repeater.P_Output.meshes[1].transMatrix) * Vector3.forward);
    }

    [Fact]
    public void RepeaterJittersAllAxesByOnePerlinSample()
    {
        Engine.Reset();
        MeshRepeater repeater = Scenes.Repeater(Scenes.ThreeSlotList(false));
        Scenes.Generate(repeater);
        Vector3[] plain = Positions(repeater);
        JitterTool jitter = Scenes.Node<JitterTool>("Jitter");
        jitter.perlinScale = 0.37f;
        jitter.x = 1;
        Scenes.Link(repeater, "Jitter Translation", jitter.parametricObject.addParameter(new AXParameter(AXParameter.DataType.JitterTool, AXParameter.ParameterType.Output, "Output")));
        Scenes.Generate(repeater);
        Vector3[] offsets = Positions(repeater).Select((p, i) => p - plain[i]).ToArray();

        Assert.Contains(offsets, o => o.magnitude > 0.05f);
        // Every offset is one number times (1.1, 0.1, 0.1), so a single Perlin sample drives all
        // three axes, and x = 1 puts the x weight 1 above the other two.
        Assert.All(offsets, o => Near.Equal(new Vector3(1.1f, 0.1f, 0.1f) * (o.y / 0.1f), o));
    }

    [Fact]
    public void RepeaterFallsBackToDefaultsForMissingParameters()
    {
        MeshRepeater repeater = Scenes.Node<MeshRepeater>("Repeater");
        repeater.parametricObject.parameters.RemoveAll(p => p.Name != "Radius" && p.Name != "Repeat");
        Scenes.Set(repeater, "Radius", -4);
        Scenes.Set(repeater, "Repeat", 0);
        repeater.pollInputParmetersAndSetUpLocalReferences();
        repeater.pollControlValuesFromParmeters();

        // Radius −4 is raised to 0 and Repeat 0 to 1, while the removed parameters leave MaxNodes
        // 100, StepX 1 and radialRotateMesh true.
        Assert.Equal((100, 1f, 1, 0f, true), (repeater.MaxNodes, repeater.StepX, repeater.repeatCount, repeater.Radius, repeater.radialRotateMesh));
    }
}
