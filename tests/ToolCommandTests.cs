using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using AlnoNor;
using static AlnoNor.Tests.TestHost;

namespace AlnoNor.Tests
{
    /// <summary>The BelvoRix tool commands, typed as a user would, and the usage reporter.</summary>
    public class ToolCommandTests
    {
        static string Add(string command) => Added(Run(command)).Single();

        /// <summary>Runs the script; returns the ids of the objects it added.</summary>
        static string[] RunNew(RhinoDoc doc, string script)
        {
            var before = new HashSet<Guid>(doc.Objects.Select(o => o.Id));
            Run(script);
            return doc.Objects.Where(o => !before.Contains(o.Id)).Select(Id).ToArray();
        }

        [Fact]
        public void ProjectMeshDropsTheMeshVerticesAlongZOntoTheBrep()
        {
            var doc = TestHost.NewDoc();
            string mesh = Add("MeshBox 0,0,0 4,4,1"), brep = Add("Box 0,0,-5 10,10,-3");
            Run($"SelNone ProjectMesh {mesh} Enter {brep} Enter");
            Assert.Equal("0,0,-3 to 4,4,-3", Box(Obj(doc, mesh)));
        }

        [Fact]
        public void ProjectMeshTakesOnlyBrepsAndMeshesAsTargetsAndLeavesVerticesThatMissThem()
        {
            var doc = TestHost.NewDoc();
            string mesh = Add("MeshBox 0,0,0 4,4,1"), target = Add("MeshBox -1,-1,-5 2,5,-4"), line = Add("Line 0,0,-9 9,9,-9");
            Assert.Contains("cannot be picked", Run($"SelNone ProjectMesh {mesh} Enter {line} {target} Enter"));
            var vertices = ((Mesh)Obj(doc, mesh).Geometry).Vertices.ToPoint3dArray();
            Assert.All(vertices, v => Assert.Equal(v.X <= 2 ? -4 : v.Z > 0.5 ? 1 : 0, v.Z, 6));
        }

        [Fact]
        public void RandomLayerColorColoursOnlyThePanelSelectedLayers()
        {
            var doc = TestHost.NewDoc();
            Run("-Layer New=A New=B New=C Select=A Select=C Enter RandomLayerColor");
            Assert.Equal(new[] { true, false, true }, doc.Layers.Skip(1).Select(l => l.Color.ToArgb() != Color.Black.ToArgb()));
            Run("Undo");
            Assert.All(doc.Layers, l => Assert.Equal(Color.Black.ToArgb(), l.Color.ToArgb()));
        }

        [Fact]
        public void RandomObjectColorGivesPickedObjectsTheirOwnColourButSkipsBlockInstances()
        {
            var doc = TestHost.NewDoc();
            string box = Add("Box 0,0,0 1,1,1"), point = Add("Point 5,5,5"), line = Add("Line 0,0,0 1,0,0");
            string instance = Added(Run($"Block {line} Enter 0,0,0 B"))[0];
            Run($"SelNone RandomObjectColor {box} {point} {instance} Enter");
            Assert.Equal(new[] { ObjectColorSource.ColorFromObject, ObjectColorSource.ColorFromObject, ObjectColorSource.ColorFromLayer },
                new[] { box, point, instance }.Select(id => Obj(doc, id).Attributes.ColorSource).ToArray());
        }

        [Fact]
        public void RandomRotateTurnsEachObjectAboutZThroughItsBoundingBoxCentre()
        {
            var doc = TestHost.NewDoc();
            string a = Add("Line 0,0,0 10,0,0"), b = Add("Line 20,0,5 20,4,5");
            Run($"SelNone RandomRotate {a} {b} Enter");
            foreach (var (id, mid, length, start) in new[] { (a, new Point3d(5, 0, 0), 10.0, new Point3d(0, 0, 0)), (b, new Point3d(20, 2, 5), 4.0, new Point3d(20, 0, 5)) })
            {
                var curve = (Curve)Obj(doc, id).Geometry;
                Assert.Equal(P(mid), P(curve.GetBoundingBox(true).Center));
                Assert.Equal(length, curve.PointAtStart.DistanceTo(curve.PointAtEnd), 6);
                Assert.Equal(mid.Z, curve.PointAtStart.Z, 6);
                Assert.NotEqual(P(start), P(curve.PointAtStart));
            }
        }

        [Fact]
        public void RandomSelectKeepsTheFractionOfTheSelectionSelected()
        {
            var doc = TestHost.NewDoc();
            Run("Point 0,0,0 Point 1,0,0 Point 2,0,0 Point 3,0,0 SelAll RandomSelect Fraction=0.25 Enter");
            Assert.Single(Selected(doc));
        }

        [Fact]
        public void RandomSelectDropsTheRestAboveHalfKeepsAllWhenTheShareRoundsToNoneAndNeedsASelection()
        {
            var doc = TestHost.NewDoc();
            Run("Point 0,0,0 Point 1,0,0 Point 2,0,0 Point 3,0,0 SelAll RandomSelect Fraction=0.75 Enter");
            Assert.Equal(3, Selected(doc).Length);
            Run("SelAll RandomSelect Fraction=0.2 Enter");
            Assert.Equal(4, Selected(doc).Length);
            Assert.Contains("No objects are selected", Run("SelNone RandomSelect Enter"));
        }

        [Fact]
        public void ReplaceObjectPutsTheReplacementsGeometryUnderTheReplacedObjectsAttributes()
        {
            var doc = TestHost.NewDoc();
            Run("-Layer New=A Current=A Enter");
            string box = Add("Box 0,0,0 1,1,1");
            Run("-Layer Current=Default Enter");
            string line = Add("Line 0,0,0 5,0,0");
            Run($"SelNone ReplaceObject {box} {line}");
            var result = Assert.Single(doc.Objects);
            Assert.IsAssignableFrom<Curve>(result.Geometry);
            Assert.Equal("A", doc.Layers[result.Attributes.LayerIndex].Name);
        }

        [Fact]
        public void ReplaceObjectIsUndoneInOneStepAndDoesNothingWithTheSameObjectTwice()
        {
            var doc = TestHost.NewDoc();
            string box = Add("Box 0,0,0 1,1,1"), line = Add("Line 0,0,0 5,0,0");
            Run($"SelNone ReplaceObject {box} {box}");
            Assert.Equal(2, doc.Objects.Count);
            Run($"SelNone ReplaceObject {box} {line} Undo");
            Assert.Equal(new[] { box, line }, doc.Objects.Select(Id).OrderBy(s => s));
        }

        [Fact]
        public void ExportNamedViewsSavesAJpegPerNamedViewInTheChosenFolderAndRestoresTheView()
        {
            var doc = TestHost.NewDoc();
            var folder = Directory.CreateDirectory(Path.Combine(TestHost.Folder, "views")).FullName;
            Run("Box 0,0,0 1,1,1 -NamedView Save V1 Enter SetActiveViewport Top -NamedView Save V2 Enter SetActiveViewport Front");
            var direction = doc.Views.ActiveView.ActiveViewport.CameraDirection;
            var output = Run($"ExportNamedViews Folder=Browse {folder} Overwrite=Yes Scale=0.5 Enter");
            Assert.Contains("Image size: 400 x 300 pixels", output);
            foreach (var name in new[] { "V1", "V2" })
                using (var image = Image.FromFile(Path.Combine(folder, "ExportNamedViews", name + ".jpg")))
                    Assert.Equal(new Size(400, 300), image.Size);
            Assert.Equal(direction, doc.Views.ActiveView.ActiveViewport.CameraDirection);
        }

        [Fact]
        public void ExportNamedViewsNeedsNamedViewsAndStampsTheFileNamesWhenNotOverwriting()
        {
            TestHost.NewDoc();
            var folder = Directory.CreateDirectory(Path.Combine(TestHost.Folder, "stamped")).FullName;
            Assert.Contains("There are no named views in this document.", Run("ExportNamedViews"));
            Run($"-NamedView Save Plan Enter ExportNamedViews Folder=Browse {folder} Overwrite=No Scale=0.2 Enter");
            var file = Assert.Single(Directory.GetFiles(Path.Combine(folder, "ExportNamedViews")));
            Assert.Matches(@"Plan_\d{8}_\d{6}\.jpg$", file);
        }

        [Fact]
        public void ExportPerLayerWritesAFilePerPanelSelectedLayerWithItsObjectsOnly()
        {
            var doc = TestHost.NewDoc();
            var folder = Path.Combine(TestHost.Folder, "Desktop", "ExportPerLayer");
            string[] files = { Path.Combine(folder, "Walls.3dm"), Path.Combine(folder, "P_C.3dm"), Path.Combine(folder, "Empty.3dm") };
            Run("-Layer New=Walls New=P New=P::C New=Empty New=Other Current=Walls Enter Box 0,0,0 1,1,1 Point 5,5,5");
            Run("-Layer Current=P::C Enter Line 0,0,0 1,1,1 -Layer Current=Other Enter Point 9,9,9");
            var output = Run("-Layer Select=Walls Select=P::C Select=Empty Enter ExportPerLayer");
            Assert.Contains("Layer Walls exported to " + files[0], output);
            Assert.Equal(new[] { true, true, false }, files.Select(File.Exists));
            Assert.Empty(Selected(doc));
            Run($"Open \"{files[0]}\"");
            Assert.Equal(new[] { "Walls", "Walls" }, RhinoDoc.ActiveDoc.Objects.Select(o => RhinoDoc.ActiveDoc.Layers[o.Attributes.LayerIndex].Name));
            TestHost.NewDoc();
            Assert.Contains("Select the layers to export in the Layers panel first.", Run("ExportPerLayer"));
        }

        [Fact]
        public void ExtractBlockMemberCopiesThePickedPartOutOfTheInstance()
        {
            var doc = TestHost.NewDoc();
            string box = Add("Box 0,0,0 1,1,1"), point = Add("Point 5,5,5");
            Run($"Block {box} {point} Enter 0,0,0 B");
            string instance = Add("-Insert B 10,0,0");
            var copy = RunNew(doc, $"SelNone ExtractBlockMember {instance}/1 Enter").Single();
            Assert.Equal("15,5,5 to 15,5,5", Box(Obj(doc, copy)));
            Assert.Equal(new[] { copy }, Selected(doc));
        }

        [Fact]
        public void ExtractBlockMemberCopiesNothingForAWholeInstance()
        {
            var doc = TestHost.NewDoc();
            string box = Add("Box 0,0,0 1,1,1");
            string instance = Added(Run($"Block {box} Enter 0,0,0 B"))[0];
            Run($"SelNone ExtractBlockMember {instance} Enter");
            Assert.Equal(new[] { instance }, doc.Objects.Select(Id));
        }

        /// <summary>A Grasshopper library folder of the test with Foo.gha and sub/Bar.gha, named by GRASSHOPPER_LIBRARIES while the body runs.</summary>
        static void WithGrasshopperLibrary(Action<string, string> body)
        {
            var folder = Directory.CreateDirectory(Path.Combine(TestHost.Folder, "gh-" + Guid.NewGuid().ToString("N"))).FullName;
            string foo = Path.Combine(folder, "Foo.gha"), bar = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName, "Bar.gha");
            File.WriteAllText(foo, ""); File.WriteAllText(bar, "");
            Environment.SetEnvironmentVariable("GRASSHOPPER_LIBRARIES", folder);
            try { body(foo, bar); }
            finally { Environment.SetEnvironmentVariable("GRASSHOPPER_LIBRARIES", null); }
        }

        [Fact]
        public void GHLoadManagerListsTheLibraryAssembliesAndMarksUncheckedOnesNotToLoad()
        {
            TestHost.NewDoc();
            WithGrasshopperLibrary((foo, bar) =>
            {
                var output = Run($"GHLoadManager 1={bar} OK");
                Assert.Contains($"[x] Foo  ({foo})", output);
                Assert.Contains($"[x] Bar  ({bar})", output);
                Assert.Contains("Start-up loading changed for 1 Grasshopper plug-in.", output);
                Assert.Equal(new[] { true, true, false, false }, new[] { foo, bar }.SelectMany(f => new[] { ".no6", ".no8" }.Select(e => File.Exists(Path.ChangeExtension(f, e)))));
                Assert.Contains("Loading disabled by GHLoadManager: Foo (Rhino 6)", File.ReadAllText(Path.ChangeExtension(foo, ".no6")));
            });
        }

        [Fact]
        public void GHLoadManagerShowsMarkedAssembliesAsNotLoadedAndCheckingThemRemovesTheMarkers()
        {
            TestHost.NewDoc();
            WithGrasshopperLibrary((foo, bar) =>
            {
                Run($"GHLoadManager 1={bar} OK");
                var output = Run($"GHLoadManager 1={foo},{bar} Cancel");
                Assert.Contains($"[ ] Foo (not loaded)  ({foo})", output);
                Assert.True(File.Exists(Path.ChangeExtension(foo, ".no6")));
                Run($"GHLoadManager 1={foo},{bar} OK");
                Assert.False(File.Exists(Path.ChangeExtension(foo, ".no6")) || File.Exists(Path.ChangeExtension(foo, ".no8")));
            });
        }

        [Fact]
        public void ExtendBothSideLengthensCurvesAtBothEndsAndDoesNothingForLengthZero()
        {
            var doc = TestHost.NewDoc();
            string line = Add("Line 0,0,0 10,0,0");
            Run($"SelNone ExtendBothSide Length=2 Enter {line} Enter");
            Assert.Equal("-2,0,0 to 12,0,0", Box(Obj(doc, line)));
            Assert.DoesNotContain("Select curves", Run($"SelNone ExtendBothSide Length=0 Enter {line} Enter"));
            Assert.Equal("-2,0,0 to 12,0,0", Box(Obj(doc, line)));
        }

        [Fact]
        public void IsPlanarFlattensANonPlanarCurveOntoThePickedPlane()
        {
            var doc = TestHost.NewDoc();
            string curve = Add("Polyline 0,0,0 10,0,0 10,10,3 0,10,0 Enter");
            var output = Run($"SelNone IsPlanar Tolerance=0 Enter {curve} 0,0,1 1,0,1 0,1,1");
            Assert.Contains("The curve is planar: False", output);
            Assert.Equal("0,0,1 to 10,10,1", Box(Obj(doc, curve)));
        }

        [Fact]
        public void IsPlanarOnlyReportsACurveThatIsPlanarWithinTheTolerance()
        {
            var doc = TestHost.NewDoc();
            string curve = Add("Polyline 0,0,0 10,0,0 10,10,3 0,10,0 Enter");
            var output = Run($"SelNone IsPlanar Tolerance=5 Enter {curve}");
            Assert.Contains("The curve is planar: True", output);
            Assert.DoesNotContain("Plane origin", output);
            Assert.Equal("0,0,0 to 10,10,3", Box(Obj(doc, curve)));
        }

        [Fact]
        public void AlignGridSnapsMeshVerticesToTheGrid()
        {
            var doc = TestHost.NewDoc();
            string mesh = Add("MeshBox 0.2,0.3,0 2.6,2.4,1.7");
            Run($"SelNone AlignGrid distance=1 Enter {mesh} Enter");
            Assert.Equal("0,0,0 to 3,2,2", Box(Obj(doc, mesh)));
            Run("Undo");
            Assert.Equal("0.2,0.3,0 to 2.6,2.4,1.7", Box(Obj(doc, mesh)));
        }

        [Fact]
        public void AlignGridSnapsMeshBlocksOntoTheGridAndLeavesOtherBlocksAndObjects()
        {
            var doc = TestHost.NewDoc();
            string mesh = Add("MeshBox 0.2,0.3,0 1.2,1.3,1"), box = Add("Box 0,0,0 1,1,1"), point = Add("Point 0.4,0.4,0.4");
            Run($"Block {mesh} Enter 0,0,0 M Block {box} Enter 0,0,0 N SelNone");
            string m = Add("-Insert M 5.4,5.3,0"), n = Add("-Insert N 7.4,5.3,0");
            var moved = RunNew(doc, $"SelNone AlignGrid distance=0.5 Enter {m} {n} {point} Enter").Single();
            Assert.DoesNotContain(doc.Objects, o => o.Id.ToString().StartsWith(m));
            Assert.Equal("5.5,6,0 to 6.5,7,1", Box(Obj(doc, moved)));
            Assert.Equal("7.4,5.3,0 to 8.4,6.3,1", Box(Obj(doc, n)));
            Assert.Equal("0.4,0.4,0.4 to 0.4,0.4,0.4", Box(Obj(doc, point)));
        }

        [Fact]
        public void CurveToColumnsSweepsASquareAlongEachCurveIntoAClosedBrep()
        {
            var doc = TestHost.NewDoc();
            string a = Add("Line 0,0,0 0,0,10"), b = Add("Line 5,0,0 5,0,20");
            var columns = RunNew(doc, $"SelNone CurveToColumns {a} {b} Enter Thickness=CPlaneY Enter ColumnHeight=1 ColumnThickness=1 Enter");
            Assert.Equal(new[] { "-0.5,-0.5,0 to 0.5,0.5,10", "4.5,-0.5,0 to 5.5,0.5,20" }, columns.Select(id => Box(Obj(doc, id))));
            Assert.All(columns, id => Assert.True(((Brep)Obj(doc, id).Geometry).IsSolid));
        }

        [Fact]
        public void CurveToColumnsTurnsTheThicknessAlongAPickedLineAndRefusesClosedCurves()
        {
            var doc = TestHost.NewDoc();
            string line = Add("Line 0,0,0 0,0,10"), closed = Add("Polyline 0,0,0 1,0,0 1,1,0 0,0,0 Enter");
            var column = RunNew(doc, $"SelNone CurveToColumns {closed} {line} Enter Thickness=Pick Enter 0,0,0 1,0,0 ColumnHeight=2 ColumnThickness=0.5 Enter").Single();
            Assert.Equal("-0.25,-1,0 to 0.25,1,10", Box(Obj(doc, column)));
        }

        [Fact]
        public void SelContainSelectsObjectsInsideTheSelectedClosedCurvesAndSolids()
        {
            var doc = TestHost.NewDoc();
            string curve = Add("Polyline 0,0,0 10,0,0 10,10,3 0,10,0 0,0,0 Enter"), above = Add("Point 5,5,3"), outside = Add("Point 15,5,0");
            string inner = Add("Box 1,1,0 2,2,1"), solid = Add("Box 20,0,0 30,10,10"), inSolid = Add("Point 25,5,5"), outSolid = Add("Point 35,5,5");
            Assert.Contains("3 objects added to selection.", Run($"SelNone SelID {curve} {solid} Enter SelContain"));
            Assert.Equal(new[] { above, inner, inSolid }, Selected(doc));
            Assert.Equal("0,0,0 to 10,10,3", Box(Obj(doc, curve)));
        }

        [Fact]
        public void SelContainFindsNothingInsideAnOpenCurveOrWithoutAContainer()
        {
            var doc = TestHost.NewDoc();
            string open = Add("Polyline 0,0,0 10,0,0 10,10,0 Enter");
            Run("Point 8,2,0");
            Assert.Contains("0 objects added to selection.", Run($"SelNone SelID {open} Enter SelContain"));
            Assert.Contains("0 objects added to selection.", Run("SelNone SelContain"));
            Assert.Empty(Selected(doc));
        }

        [Fact]
        public void SelectEveryNthSelectsEveryOtherObjectInOrderAlongTheRow()
        {
            var doc = TestHost.NewDoc();
            var ids = new[] { 0, 3, 1, 4, 2, 5 }.Select(x => Add($"Point {x},0,0")).ToArray();
            Run($"SelNone SelectEveryNth {string.Join(" ", ids)} Enter AutoSort=On Skip=1 Enter");
            Assert.Equal(new[] { ids[0], ids[3], ids[4] }.OrderBy(s => s), Selected(doc).OrderBy(s => s));
        }

        [Fact]
        public void SelectEveryNthWithoutAutoSortCountsAlongADrawnPolyline()
        {
            var doc = TestHost.NewDoc();
            var ids = new[] { 0, 3, 1, 4, 2, 5 }.Select(x => Add($"Point {x},0,0")).ToArray();
            Run($"SelNone SelectEveryNth {string.Join(" ", ids)} Enter AutoSort=Off Skip=2 Enter 5,0,0 0,0,0 Enter");
            Assert.Equal(new[] { ids[4], ids[5] }.OrderBy(s => s), Selected(doc).OrderBy(s => s));
        }

        [Fact]
        public void ShowObjectInfoShowsTheSelectedObjectsInfoInABoxOnScreen()
        {
            TestHost.NewDoc();
            string line = Add("Line 0,0,0 3,4,0");
            try
            {
                Assert.Contains("Object info on screen is on.", Run("ShowObjectInfo Enter"));
                var output = Run($"SelID {line} Enter Enter");
                Assert.Contains("Form 'Object info':", output);
                Assert.Contains("Layer: Default", output);
                Assert.Matches(@"Line.*\b5\b", output);
                Assert.Contains("Form 'Object info' closed.", Run("SelNone"));
            }
            finally { Assert.Contains("Object info on screen is off.", Run("ShowObjectInfo")); }
            Assert.DoesNotContain("Object info", Run($"SelID {line} Enter"));
        }

        [Fact]
        public void ShowObjectInfoListsUpToMaxObjectsAndSaysWhenMoreAreSelected()
        {
            TestHost.NewDoc();
            string a = Add("Point 1,2,3"), b = Add("Point 4,5,6"), c = Add("Point 7,8,9");
            try
            {
                Run("ShowObjectInfo MaxObjects=2 Enter");
                var output = Run($"SelID {a} {b} {c} Enter Enter");
                Assert.Contains("X: 1, Y: 2, Z: 3", output);
                Assert.Contains("X: 4, Y: 5, Z: 6", output);
                Assert.DoesNotContain("X: 7", output);
                Assert.Contains("(more objects are selected than are listed)", output);
            }
            finally { Run("ShowObjectInfo"); }
        }

        [Fact]
        public void ScatterPlacesTheCountOfCopiesOnTheTargetMesh()
        {
            var doc = TestHost.NewDoc();
            string box = Add("Box 0,0,0 1,1,1"), target = Add("MeshBox 10,0,0 20,10,0.5");
            var copies = RunNew(doc, $"SelNone Scatter {box} {target} Count=3 Rotate=No Enter");
            Assert.Equal(3, copies.Length);
            Assert.Equal(6, ((Mesh)Obj(doc, target).Geometry).Faces.Count);
            foreach (var b in copies.Select(id => Obj(doc, id).Geometry.GetBoundingBox(true)))
            {
                Assert.Equal("1,1,1", P(new Point3d(b.Max.X - b.Min.X, b.Max.Y - b.Min.Y, b.Max.Z - b.Min.Z)));
                double x = (b.Min.X + b.Max.X) / 2, y = (b.Min.Y + b.Max.Y) / 2;
                const double e = 1e-6;
                Assert.True(x > 10 - e && x < 20 + e && y > -e && y < 10 + e && b.Min.Z > -e && b.Min.Z < 0.5 + e, $"a copy is off the target: {x},{y},{b.Min.Z}");
            }
        }

        [Fact]
        public void ScatterGroupsTheCopiesOfAGroupPerCopyAndRefusesAnOpenCurveTarget()
        {
            var doc = TestHost.NewDoc();
            string a = Add("Point 100,0,0"), b = Add("Point 101,0,0"), target = Add("MeshBox 10,0,0 20,10,0.5"), open = Add("Line 0,0,0 1,0,0");
            Run($"SelID {a} {b} Enter Group SelNone");
            var copies = RunNew(doc, $"Scatter {a} {target} Count=2 Enter");
            Assert.Equal(4, copies.Length);
            var groups = copies.Select(id => Obj(doc, id).GetGroupList().Single()).ToArray();
            Assert.Equal(2, groups.Distinct().Count());
            Assert.Equal(groups[0], groups[1]);
            Assert.Contains("Could not make a mesh from the curve.", Run($"SelNone Scatter {a} {open} Enter"));
        }

        [Fact]
        public void CommandsRecordUsageAndTheServersAnswerAnnouncesTheUpdateAndPostsTheNotice()
        {
            TestHost.NewDoc();
            var until = DateTime.Now.AddSeconds(20);
            // The server prints each report; a second program's first command is reported at once (the reporter sends at most every half minute).
            var console = Console.Out;
            var server = new StringWriter();
            Console.SetOut(server);
            try
            {
                using var program = TestHost.Example();
                program.StandardInput.WriteLine("ProjectMesh Esc");
                program.StandardInput.Flush();
                while (!server.ToString().Contains("usage 212=1 ") && DateTime.Now < until) System.Threading.Thread.Sleep(100);
                program.StandardInput.Close();
                program.WaitForExit();
            }
            finally { Console.SetOut(console); }
            Assert.Contains("usage 212=1 ", server.ToString());
            Run("ProjectMesh Esc");
            while (!ProductInfo.UpdateAvailable && DateTime.Now < until) System.Threading.Thread.Sleep(100);
            Assert.True(ProductInfo.UpdateAvailable, "no answer from the usage server");
            Assert.Equal(TestHost.LatestVersion, ProductInfo.LatestVersion);
            while (!Notice.IsPending() && DateTime.Now < until) System.Threading.Thread.Sleep(100);
            Assert.True(Notice.IsPending(), "no notice posted");
            var shown = TestHost.Answer("Cancel", Notice.Show);
            Assert.Contains(TestHost.ServerMessage, shown);
            Assert.Contains(TestHost.ServerUrl, shown);
            Assert.False(Notice.IsPending());
        }
    }
}
