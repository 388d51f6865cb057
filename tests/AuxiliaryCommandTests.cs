using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static AlnoNor.Tests.TestHost;

namespace AlnoNor.Tests
{
    /// <summary>The auxiliary block and layer commands, typed as a user would.</summary>
    public class AuxiliaryCommandTests
    {
        static InstanceObject[] Instances(RhinoDoc doc, string definition) =>
            doc.Objects.OfType<InstanceObject>().Where(i => i.InstanceDefinition.Name == definition).ToArray();

        static string[] Definitions(RhinoDoc doc) => doc.InstanceDefinitions.Select(d => d.Name).ToArray();

        static string[] Layers(RhinoDoc doc) => doc.Layers.Select(l => l.Name + (l.IsVisible ? "" : " off")).ToArray();

        /// <summary>Makes block `name` (base point 0,0,0) from the objects the typed commands add; leaves its instance, unselected.</summary>
        static void Block(string name, params string[] commands)
        {
            var ids = commands.SelectMany(c => Added(Run(c)));
            Run($"Block {string.Join(" ", ids)} Enter 0,0,0 {name} SelNone");
        }

        [Fact]
        public void BlockResetTakesOutTheScaleKeepingTheRotationOrOnlyThePosition()
        {
            var doc = TestHost.NewDoc();
            Block("B", "Box 0,0,0 2,2,2");
            var a = Added(Run("-Insert B Scale=2 Rotation=90 10,0,0"))[0];
            var b = Added(Run("-Insert B Scale=2 Rotation=90 20,0,0"))[0];
            try
            {
                Assert.Contains("1 block instance(s) created.", Run($"SelNone SelID {a} Enter BlockReset UniformScale=Reset Rotation=Keep Enter"));
                Run($"SelNone SelID {b} Enter BlockReset UniformScale=Reset Rotation=Reset Enter");
                Assert.Equal(new[] { "0,0,0 to 2,2,2", "8,0,0 to 10,2,2", "20,0,0 to 22,2,2" }, Instances(doc, "B").Select(Box).OrderBy(s => s.Length).ThenBy(s => s));
            }
            finally { Run("BlockReset UniformScale=Keep Rotation=Keep Esc"); }
        }

        [Fact]
        public void BlockResetByDefaultResetsOnlyStretchedInstancesAndSaysWhenNothingFits()
        {
            var doc = TestHost.NewDoc();
            Block("B", "Box 0,0,0 2,2,2");
            var plain = Instances(doc, "B")[0];
            Run("-Insert B Scale=2 10,0,0");
            var stretch = Transform.Translation(new Vector3d(20, 0, 0)); stretch.M00 = 3;
            doc.Objects.AddInstanceObject(plain.InstanceDefinition.Index, stretch);
            try
            {
                Run("SelAll BlockReset UniformScale=Keep Rotation=Keep Enter");
                Assert.Equal(new[] { "0,0,0 to 2,2,2", "10,0,0 to 14,4,4", "20,0,0 to 22,2,2" }, Instances(doc, "B").Select(Box).OrderBy(s => s));
                var output = Run($"SelNone SelID {Id(plain)} Enter BlockReset UniformScale=Reset Enter");
                Assert.Contains("No selected block instance is scaled or sheared.", output);
                Assert.Equal(3, Instances(doc, "B").Length);
            }
            finally { Run("BlockReset UniformScale=Keep Rotation=Keep Esc"); }
        }

        [Fact]
        public void BlockToGroupExplodesNestedInstancesIntoNestedGroups()
        {
            var doc = TestHost.NewDoc();
            Block("A", "Box 0,0,0 2,2,2", "Point 5,5,5");
            var inner = Id(Instances(doc, "A")[0]);
            var line = Added(Run("Line 0,0,0 9,0,0"))[0];
            Run($"Block {inner} {line} Enter 0,0,0 C SelNone");
            Block("Single", "Point 50,0,0");
            var c = Added(Run("-Insert C 10,0,0"))[0];
            var single = Id(Instances(doc, "Single")[0]);

            Assert.Contains("2 group(s) created.", Run($"BlockToGroup {c} {single} Enter"));
            Assert.Single(doc.Objects.OfType<InstanceObject>());
            var groups = doc.Objects.ToDictionary(o => Box(o), o => o.Attributes.GetGroupList()?.Length ?? 0);
            Assert.Equal(1, groups["10,0,0 to 19,0,0"]);
            Assert.Equal(2, groups["10,0,0 to 12,2,2"]);
            Assert.Equal(2, groups["15,5,5 to 15,5,5"]);
            Assert.Equal(0, groups["50,0,0 to 50,0,0"]);
        }

        [Fact]
        public void DeleteLayerEnhanceMovesBlockMembersDeletesObjectsAndDeletesTheLayer()
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("-Layer New=A New=B Current=A Enter Box 0,0,0 2,2,2 Point 5,5,5 Line 0,0,0 9,0,0"));
            Run($"-Layer Current=Default Enter Block {ids[0]} {ids[1]} Enter 0,0,0 Blk");
            try
            {
                var output = Run("DeleteLayerEnhance BlockMembers=Move Objects=Delete Enter A Enter B");
                Assert.Contains("1 block definition(s) changed, members moved to layer 'B'. 1 object(s) deleted.", output);
                Assert.Equal(new[] { "Default", "B" }, Layers(doc));
                Assert.All(doc.InstanceDefinitions.Find("Blk").GetObjects(), m => Assert.Equal("B", doc.Layers[m.Attributes.LayerIndex].Name));
                Assert.Single(Instances(doc, "Blk"));
                Assert.Single(doc.Objects);
                Run("Undo");
                Assert.All(doc.InstanceDefinitions.Find("Blk").GetObjects(), m => Assert.Equal("A", doc.Layers[m.Attributes.LayerIndex].Name));
            }
            finally { Run("DeleteLayerEnhance BlockMembers=Move Objects=Delete Esc"); }
        }

        [Fact]
        public void DeleteLayerEnhanceDeletesMembersAndEmptiedBlocksMovesObjectsAndCanBeCancelled()
        {
            var doc = TestHost.NewDoc();
            Run("-Layer New=A New=B Current=A Enter");
            var box = Added(Run("Box 0,0,0 2,2,2"))[0];
            var line = Added(Run("Line 0,0,0 9,0,0"))[0];
            Run("-Layer Current=Default Enter");
            var point = Added(Run("Point 5,5,5"))[0];
            Run($"Block {box} Enter 0,0,0 OnlyA SelNone Block {line} {point} Enter 0,0,0 Mixed SelNone");
            var loose = Added(Run("-Layer Current=A Enter Point 1,1,1 -Layer Current=Default Enter"))[0];
            try
            {
                Run("DeleteLayerEnhance BlockMembers=Delete Objects=Delete Enter A Esc");
                Assert.Equal(3, doc.Objects.Count());
                Assert.Contains("A", Layers(doc));

                var output = Run("DeleteLayerEnhance BlockMembers=Delete Objects=Move Enter A Enter B");
                Assert.Contains("2 block definition(s) changed, 1 deleted. 1 object(s) moved to layer 'B'.", output);
                Assert.Equal(new[] { "Mixed" }, Definitions(doc));
                Assert.Single(doc.InstanceDefinitions.Find("Mixed").GetObjects());
                Assert.Equal("B", doc.Layers[Obj(doc, loose).Attributes.LayerIndex].Name);
                Assert.DoesNotContain("A", Layers(doc));
            }
            finally { Run("DeleteLayerEnhance BlockMembers=Move Objects=Delete Esc"); }
        }

        [Fact]
        public void BlockSelectedObjectsMakesOneBlockPerObjectInPlace()
        {
            var doc = TestHost.NewDoc();
            Run("-Layer New=A Current=A Enter");
            var ids = Added(Run("Box 1,1,1 2,2,2 Line 3,0,0 5,0,0"));
            Block("P", "Point 9,9,9");
            var p = Id(Instances(doc, "P")[0]);

            var output = Run($"BlockSelectedObjects {ids[0]} {ids[1]} {p} Enter");
            Assert.Contains("2 block instance(s) created.", output);
            Assert.Contains("cannot be picked", output);
            var made = doc.Objects.OfType<InstanceObject>().Where(i => i.InstanceDefinition.Name != "P").ToArray();
            Assert.Equal(new[] { "1,1,1 to 2,2,2", "3,0,0 to 5,0,0" }, made.Select(Box).OrderBy(s => s));
            Assert.All(made, i => Assert.True(i.IsSelected(false) > 0));
            Assert.All(made, i => Assert.Equal("A", doc.Layers[i.Attributes.LayerIndex].Name));
            Assert.Equal(new[] { "0,0,0 to 1,1,1" }, made.Where(i => Box(i).StartsWith("1")).Select(i => Box(i.InstanceDefinition.GetObjects()[0])));
            Assert.Equal(3, doc.Objects.Count());
        }

        [Fact]
        public void BlockInCPlaneMakesOneBlockWhoseAxesAreThePickedPlane()
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("SetActiveViewport Front Box 0,0,0 2,2,2 Point 5,5,5"));
            Run($"BlockInCPlane {ids[0]} {ids[1]} Enter Esc");
            Assert.Equal(2, doc.Objects.Count());
            Assert.Empty(Definitions(doc));

            Run($"BlockInCPlane {ids[0]} {ids[1]} Enter 10,0,0");
            var instance = Assert.Single(doc.Objects.OfType<InstanceObject>());
            Assert.Single(doc.Objects);
            Assert.Equal("0,0,0 to 5,5,5", Box(instance));
            var origin = Point3d.Origin; origin.Transform(instance.InstanceXform);
            Assert.Equal("10,0,0", P(origin));
            var yAxis = new Vector3d(0, 1, 0); yAxis.Transform(instance.InstanceXform);
            Assert.Equal(Vector3d.ZAxis, yAxis);
            Assert.Equal(new[] { "-10,0,-2 to -8,2,0", "-5,5,-5 to -5,5,-5" }, instance.InstanceDefinition.GetObjects().Select(Box));
        }

        [Fact]
        public void SelSameBlockSelectsEveryInstanceOfTheSelectedInstancesDefinitions()
        {
            var doc = TestHost.NewDoc();
            Block("A", "Point 0,0,0");
            Block("B", "Point 1,1,1");
            var a = Added(Run("-Insert A 5,0,0 -Insert A 6,0,0 -Insert B 7,0,0 SelNone"));
            Assert.Contains("3 objects added", Run($"SelID {a[0]} Enter SelSameBlock"));
            Assert.All(Instances(doc, "A"), i => Assert.True(i.IsSelected(false) > 0));
            Assert.All(Instances(doc, "B"), i => Assert.Equal(0, i.IsSelected(false)));
        }

        [Fact]
        public void UniqueBlocksGivesTheSelectedInstancesACopyOfTheirDefinition()
        {
            var doc = TestHost.NewDoc();
            Block("A", "Point 0,0,0");
            Block("B", "Point 1,1,1");
            var a = Added(Run("-Insert A 5,0,0 -Insert A 6,0,0 -Insert B 7,0,0 SelNone"));
            var output = Run($"SelID {a[0]} {a[1]} {a[2]} Enter UniqueBlocks");
            Assert.Equal(3, Selected(doc).Length);
            Assert.Contains("2 instance(s) of 'A' now use the new definition 'A 01'.", output);
            Assert.Equal(new[] { "0,0,0 to 0,0,0" }, Instances(doc, "A").Select(Box));
            Assert.Equal(new[] { "5,0,0 to 5,0,0", "6,0,0 to 6,0,0" }, Instances(doc, "A 01").Select(Box).OrderBy(s => s));
            Assert.Equal(new[] { "0,0,0 to 0,0,0" }, doc.InstanceDefinitions.Find("A 01").GetObjects().Select(Box));
        }

        [Fact]
        public void UniqueBlocksSkipsLinkedDefinitionsAndNeedsASelection()
        {
            var doc = TestHost.NewDoc();
            string path = System.IO.Path.Combine(TestHost.Folder, "linked.3dm");
            Run($"Point 1,2,3 Save \"{path}\"");
            var linked = Added(Run($"-Insert File=\"{path}\" 0,0,0 SelNone"))[0];
            Assert.Contains("No block instances are selected.", Run("UniqueBlocks"));
            Assert.Contains("uses a linked or reference definition and was skipped", Run($"SelID {linked} Enter UniqueBlocks"));
            Assert.Single(Definitions(doc));
        }

        [Fact]
        public void RenameAllBlocksFindsAndReplacesInEveryBlockName()
        {
            var doc = TestHost.NewDoc();
            Block("Door1", "Point 0,0,0");
            Block("Door22", "Point 1,1,1");
            Block("Window", "Point 2,2,2");
            var output = Run("RenameAllBlocks Find=Door Replace=Gate Preview Apply Esc");
            Assert.Contains("[6] Button 'Apply'", output);
            Assert.Contains("2 block definition(s) renamed.", output);
            Assert.Equal(new[] { "Gate1", "Gate22", "Window" }, Definitions(doc));
            Assert.Contains("Form closed.", output);
        }

        [Fact]
        public void RenameAllBlocksTokenModeRenamesSelectedOnlyAndRefusesCollisionsAndAnEmptyFind()
        {
            var doc = TestHost.NewDoc();
            foreach (var name in new[] { "Door1", "Win1", "5_5", "1_2", "3_4" }) Block(name, "Point 0,0,0");
            var output = Run("RenameAllBlocks Apply 3=true Find=<Z><0> Replace=<2> Apply Esc");
            Assert.Contains("Enter the text to find.", output);
            Assert.Contains("Cannot rename (Win1)", output);
            Assert.Contains("The name '1' already exists.", output);
            Assert.DoesNotContain("renamed", output);

            var selected = string.Join(" ", new[] { "5_5", "1_2" }.Select(n => Id(Instances(doc, n)[0])));
            output = Run($"SelID {selected} Enter RenameAllBlocks 3=true 4=true Find=<0>_<0> Replace=<2>_<1> Apply Esc");
            Assert.Contains("1 block definition(s) renamed.", output);
            Assert.Equal(new[] { "Door1", "Win1", "5_5", "2_1", "3_4" }, Definitions(doc));
        }

        [Fact]
        public void LayerToBlockMakesOneBlockPerVisibleLayerWithInstancesOnTheParentLayerAndUpdatesThem()
        {
            var doc = TestHost.NewDoc();
            var hidden = Added(Run("-Layer New=A New=B New=C Current=A Enter Box 0,0,0 2,2,2 Point 5,5,5"))[1];
            Run($"-Layer Current=B Enter Line 0,0,0 9,0,0 -Layer Current=C Enter Point 7,7,7 -Layer Current=Default Off=C Enter Hide {hidden} Enter");
            try
            {
                Run("LayerToBlock AllLayers=VisibleOnly AllObjects=VisibleOnly Enter");
                Assert.Equal(new[] { "Layer_A", "Layer_B" }, Definitions(doc));
                var instances = doc.Objects.OfType<InstanceObject>().ToArray();
                Assert.All(instances, i => Assert.Equal("LayerBlocks", doc.Layers[i.Attributes.LayerIndex].Name));
                Assert.Equal(new[] { "0,0,0 to 2,2,2", "0,0,0 to 9,0,0" }, instances.Select(Box));
                Assert.Equal(new[] { "-1,-1,0 to 1,1,2", "-4.5,0,0 to 4.5,0,0" }, doc.InstanceDefinitions.SelectMany(d => d.GetObjects()).Select(Box));
                Assert.Equal(3, doc.Objects.Count(o => !(o is InstanceObject))); // the layers keep their (shown) objects
                Run("LayerToBlock AllLayers=VisibleOnly AllObjects=VisibleOnly Enter");
                Assert.Equal(new[] { "0,0,0 to 2,2,2", "0,0,0 to 9,0,0" }, doc.Objects.OfType<InstanceObject>().Select(Box));

                Run("-Layer Current=A Enter Point 1,1,9 -Layer Current=Default Enter LayerToBlock AllLayers=AllLayers AllObjects=AllObjects Enter");
                Assert.Equal(new[] { "Layer_A", "Layer_B", "Layer_C" }, Definitions(doc));
                Assert.Single(Instances(doc, "Layer_A"));
                Assert.Equal(3, doc.InstanceDefinitions.Find("Layer_A").GetObjects().Length);
            }
            finally { Run("LayerToBlock AllLayers=VisibleOnly AllObjects=VisibleOnly Esc"); }
        }

        [Fact]
        public void LayerVisibleInvertShowsHiddenLayersAndHidesTheOthers()
        {
            var doc = TestHost.NewDoc();
            Run("-Layer New=A New=B Off=B Enter LayerVisibleInvert");
            Assert.Equal(new[] { "Default", "A off", "B" }, Layers(doc));
        }

        [Fact]
        public void GroundObjectsDropsObjectsOntoTheGroundAndGroupsTogether()
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("Box 0,0,-2 10,10,-1 Box 2,2,5 3,3,6 Box 3,3,8 4,4,9 Point 7,7,4"));
            Run($"SelID {ids[1]} {ids[2]} Enter Group SelNone");
            Run($"GroundObjects {ids[1]} {ids[3]} Enter {ids[0]} Enter");
            Assert.Equal(new[] { "0,0,-2 to 10,10,-1", "2,2,-1 to 3,3,0", "3,3,2 to 4,4,3", "7,7,-1 to 7,7,-1" }, doc.Objects.Select(Box));
        }

        [Fact]
        public void GroundObjectsTakesMeshesAndClosedCurvesLeavesObjectsOffTheGroundAndNeedsAGround()
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("MeshBox 0,0,0 10,10,2 Polyline 0,0,-3 10,0,-3 10,10,-3 0,0,-3 Point 5,1,4 Point 20,20,4 Point 8,2,6"));
            Run($"GroundObjects {ids[2]} {ids[3]} Enter {ids[0]} Enter");
            Run($"GroundObjects {ids[4]} Enter {ids[1]} Enter");
            Assert.Contains("No valid ground geometry was found.", Run($"GroundObjects {ids[0]} Enter {ids[2]} Enter"));
            Assert.Equal(new[] { "5,1,2", "20,20,4", "8,2,-3" }, ids.Skip(2).Select(id => P(Obj(doc, id).Geometry.GetBoundingBox(true).Min)));
        }

        [Fact]
        public void IsolateLayerAndUnIsolateLayerCommandsHideAndRestoreTheOtherLayers()
        {
            var doc = TestHost.NewDoc();
            Run("IsolateLayer -Layer New=A New=B New=C Current=A Select=B Enter IsolateLayer");
            Assert.Equal(new[] { "Default off", "A", "B", "C off" }, Layers(doc));
            Run("-Layer Current=B Enter UnIsolateLayer");
            Assert.Equal(new[] { "Default", "A", "B", "C" }, Layers(doc));
            Assert.Equal("A", doc.Layers.CurrentLayer.Name);
            Assert.Contains("no isolated layer state to restore", Run("UnIsolateLayer"));
        }

        [Fact]
        public void GroupToBlockConvertsNestedGroupsInnerFirst()
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("Point 0,0,0 Point 1,0,0 Point 2,0,0 Point 3,0,0"));
            Run($"SelID {ids[0]} {ids[1]} Enter Group SelID {ids[2]} Enter Group SelNone");
            Assert.Contains("2 group(s) converted to blocks.", Run($"GroupToBlock {ids[0]} Enter"));
            var outer = Assert.Single(doc.Objects.OfType<InstanceObject>());
            Assert.Equal("Group02", outer.InstanceDefinition.Name);
            Assert.Equal("0,0,0 to 2,0,0", Box(outer));
            var nested = Assert.Single(outer.InstanceDefinition.GetObjects().OfType<InstanceObject>());
            Assert.Equal("Group01", nested.InstanceDefinition.Name);
            Assert.Equal(2, nested.InstanceDefinition.GetObjects().Length);
            Assert.Equal("3,0,0 to 3,0,0", Box(Obj(doc, ids[3])));
        }

        [Fact]
        public void GroupToBlockRefusesPartlyOverlappingGroupsAndHighlightsThem()
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("Point 0,0,0 Point 1,0,0 Point 2,0,0 Point 3,0,0"));
            Run($"SelID {ids[0]} {ids[1]} Enter Group SelNone SelID {ids[1]} {ids[2]} Enter Group SelNone SelID {ids[2]} {ids[3]} Enter Group SelNone");
            Assert.Contains("partly overlap", Run($"GroupToBlock {ids[0]} {ids[3]} Enter"));
            Assert.Empty(Definitions(doc));
            Assert.All(doc.Objects, o => Assert.True(o.IsSelected(false) > 0, o.Id.ToString()));
        }
    }
}
