using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;
using AlnoNor;
using static AlnoNor.Tests.TestHost;

namespace AlnoNor.Tests
{
    /// <summary>The in-place block edit session (BriroNoBlock) and the commands that work in it.</summary>
    public class BlockEditTests
    {
        static bool Open => StateStack.HasAny();

        /// <summary>A new document: a point at 50,50,0 and block "Marks" (a box 0..10 and a line 0..5, base at the origin) placed at the origin (home) and at 30,0,0 (moved).</summary>
        static RhinoDoc Marks(out string point, out string home, out string moved)
        {
            var doc = TestHost.NewDoc();
            var ids = Added(Run("Box 0,0,0 10,10,3 Line 0,0,0 5,5,0 Point 50,50,0"));
            point = ids[2];
            var instances = Added(Run($"Block {ids[0]} {ids[1]} Enter 0,0,0 Marks -Insert Marks 30,0,0"));
            home = instances[0];
            moved = instances[1];
            return doc;
        }

        static string[] Members(RhinoDoc doc, string name) => doc.InstanceDefinitions.Find(name).GetObjects().Select(Box).ToArray();

        static string State(RhinoDoc doc, string id)
        {
            var o = Host.FindObject(doc, id);
            return o == null ? "gone" : o.IsHidden ? "hidden" : o.IsLocked ? "locked" : "normal";
        }

        /// <summary>The objects that are neither hidden nor locked: in a session, the copies of the members.</summary>
        static RhinoObject[] Free(RhinoDoc doc) => doc.Objects.Where(o => o.IsNormal).ToArray();

        /// <summary>Every object of the document, hidden ones too.</summary>
        static RhinoObject[] All(RhinoDoc doc) => doc.Objects.GetObjectList(new ObjectEnumeratorSettings { HiddenObjects = true }).ToArray();

        /// <summary>Sets the preferences, runs the body, closes any session and puts the preferences back.</summary>
        static void With(Action body, params (Preference key, bool value)[] prefs)
        {
            var old = prefs.Select(p => Preferences.Get(p.key)).ToArray();
            try
            {
                foreach (var p in prefs) Preferences.Set(p.key, p.value, true);
                body();
            }
            finally
            {
                for (int i = 0; Open && i < 5; i++) Run("BlockCancel");
                for (int i = 0; i < prefs.Length; i++) Preferences.Set(prefs[i].key, old[i], true);
            }
        }

        /// <summary>Outside objects locked when a session opens (and full display allowed in the cycle).</summary>
        static readonly (Preference, bool)[] LockMode = { (Preference.OutsideModeUnlocked, false), (Preference.OutsideModeShown, false), (Preference.AllowFullDisplayMode, true) };

        [Fact]
        public void EditingAnInstanceCopiesItsMembersInPlaceHidesItAndLocksTheRest() => With(() =>
        {
            var doc = Marks(out var point, out var home, out var moved);
            Run($"BriroNoBlock {moved}");
            Assert.True(Open);
            Assert.Equal(new[] { "hidden", "locked", "locked" }, new[] { moved, home, point }.Select(id => State(doc, id)));
            Assert.Equal(new[] { "30,0,0 to 40,10,3", "30,0,0 to 35,5,0" }, Free(doc).Select(Box));
            Assert.Contains(doc.Objects, o => o.IsLocked && o.Geometry is Point && Box(o) == "30,0,0 to 30,0,0");
            var drawn = Run("Redraw");
            Assert.Contains("\"Block edit", drawn);
            Assert.Contains("\"Marks\"", drawn);
            Assert.Contains("DrawArrow 30,0,0", drawn);
        }, LockMode);

        [Fact]
        public void SavingWritesTheEditedObjectsIntoTheDefinitionInBlockCoordinates()
        {
            var doc = Marks(out var point, out var home, out var moved);
            var output = Run($"BriroNoBlock {moved} Line 31,1,0 35,5,0 BlockSave");
            Assert.Contains(Messages.BlockSaved(), output);
            Assert.False(Open);
            Assert.Equal(new[] { "0,0,0 to 10,10,3", "0,0,0 to 5,5,0", "1,1,0 to 5,5,0" }, Members(doc, "Marks"));
            Assert.Equal(3, All(doc).Length);
            Assert.All(new[] { point, home, moved }, id => Assert.Equal("normal", State(doc, id)));
        }

        [Fact]
        public void CancellingDiscardsTheChangesAndRestoresTheDocument()
        {
            var doc = Marks(out var point, out var home, out var moved);
            var output = Run($"BriroNoBlock {moved} Line 31,1,0 35,5,0 BlockCancel");
            Assert.Contains(Messages.BlockEditCancelled(), output);
            Assert.False(Open);
            Assert.Equal(2, Members(doc, "Marks").Length);
            Assert.Equal(3, All(doc).Length);
            Assert.All(new[] { point, home, moved }, id => Assert.Equal("normal", State(doc, id)));
        }

        [Fact]
        public void EscCancelsAnUnchangedSessionAndSavesAChangedOne()
        {
            var doc = Marks(out _, out _, out var moved);
            Assert.Contains(Messages.BlockEditCancelled(), Run($"BriroNoBlock {moved} Esc"));
            Assert.False(Open);
            Assert.Contains(Messages.BlockSaved(), Run($"BriroNoBlock {moved} Point 33,3,3 Esc"));
            Assert.False(Open);
            Assert.Contains("3,3,3 to 3,3,3", Members(doc, "Marks"));
        }

        [Fact]
        public void UndoingBackToTheEnterStepCancelsTheSession()
        {
            var doc = Marks(out var point, out _, out var moved);
            Run($"BriroNoBlock {moved} Line 31,1,0 35,5,0 Undo");
            Assert.True(Open);
            Run("Undo");
            Assert.False(Open);
            Assert.Contains("Nothing to redo.", Run("Redo"));
            Assert.Equal(2, Members(doc, "Marks").Length);
            Assert.Equal(3, All(doc).Length);
            Assert.Equal("normal", State(doc, point));
        }

        [Fact]
        public void AddingMovesOrCopiesOutsideObjectsIntoTheBlock() => With(() =>
        {
            var doc = Marks(out var point, out _, out var moved);
            var other = Added(Run("Point 60,0,0"))[0];
            Run($"BriroNoBlock {moved} BlockAdd Mode=Move {point} Enter BlockAdd Mode=Copy {other} Enter");
            Assert.Equal("hidden", State(doc, point));
            Assert.Equal("locked", State(doc, other));
            Run("BlockSave");
            Assert.Equal(new[] { "20,50,0 to 20,50,0", "30,0,0 to 30,0,0" }, Members(doc, "Marks").Skip(2).OrderBy(b => b));
            Assert.Equal("gone", State(doc, point));
            Assert.Equal("normal", State(doc, other));
        }, LockMode.Append((Preference.AddObjectsMove, true)).ToArray());

        [Fact]
        public void RemovedMembersStayAsLooseObjectsAfterSaving()
        {
            var doc = Marks(out _, out _, out var moved);
            Run($"BriroNoBlock {moved}");
            var line = Id(Free(doc).Single(o => o.Geometry is Curve));
            Run($"BlockRemove {line} Enter");
            Assert.Equal("hidden", State(doc, line));
            Run("BlockSave");
            Assert.Equal(new[] { "0,0,0 to 10,10,3" }, Members(doc, "Marks"));
            Assert.Equal("normal", State(doc, line));
            Assert.Equal("30,0,0 to 35,5,0", Box(Host.FindObject(doc, line)));
        }

        [Fact]
        public void RemovingEveryMemberDeletesTheDefinitionAndItsInstances()
        {
            var doc = Marks(out _, out var home, out var moved);
            Run($"BriroNoBlock {moved}");
            Run("BlockRemove " + string.Join(" ", Free(doc).Select(Id)) + " Enter BlockSave");
            Assert.Null(doc.InstanceDefinitions.Find("Marks"));
            Assert.Equal("gone", State(doc, home));
            Assert.Equal("gone", State(doc, moved));
            Assert.Equal(new[] { "50,50,0 to 50,50,0", "30,0,0 to 40,10,3", "30,0,0 to 35,5,0" }, All(doc).Select(Box));

            doc = Marks(out _, out home, out moved);
            Run($"Block {moved} Enter 0,0,0 Outer SelNone BriroNoBlock {home}"); // Outer holds only an instance of Marks
            Run("BlockRemove " + string.Join(" ", Free(doc).Select(Id)) + " Enter BlockSave");
            Assert.Empty(doc.InstanceDefinitions);
        }

        [Fact]
        public void ChangingTheNameRenamesTheDefinitionOnSaveAndRefusesATakenName()
        {
            var doc = Marks(out _, out _, out var moved);
            Run($"Block {Added(Run("Point 70,0,0"))[0]} Enter 0,0,0 Other");
            var output = Run($"BriroNoBlock {moved} BlockChangeName Other BlockChangeName Renamed");
            Assert.Contains(Messages.BlockNameExists(), output);
            Assert.NotNull(doc.InstanceDefinitions.Find("Marks"));
            Assert.Contains("\"Renamed\"", Run("Redraw"));
            Run("BlockSave");
            Assert.Null(doc.InstanceDefinitions.Find("Marks"));
            Assert.Equal(2, Members(doc, "Renamed").Length);
            Assert.Single(Members(doc, "Other"));
        }

        [Fact]
        public void ChangingTheOriginMovesTheBasePointAndKeepsTheInstancesInPlace()
        {
            var doc = Marks(out _, out _, out var moved);
            Run($"BriroNoBlock {moved} BlockChangeOrigin Enter 31,0,0");
            Assert.Equal(2, Members(doc, "Marks").Length);
            Run("BlockSave");
            Assert.Equal(new[] { "-1,0,0 to 9,10,3", "-1,0,0 to 4,5,0" }, Members(doc, "Marks"));
            Assert.Equal(new[] { "0,0,0 to 10,10,3", "30,0,0 to 40,10,3" }, doc.Objects.OfType<InstanceObject>().Select(Box).OrderBy(b => b));
        }

        [Fact]
        public void AUniqueSaveMakesANewDefinitionAndUndoingUniqueSavesIntoTheOriginal() => With(() =>
        {
            var doc = Marks(out _, out var home, out var moved);
            var output = Run($"BriroNoBlock {moved} BlockUnique Redraw Line 31,1,0 35,5,0 BlockSave");
            Assert.Contains(Messages.BlockWillBeUnique(), output);
            Assert.Contains(Messages.UniqueOn(), output);
            var made = ((InstanceObject)Host.FindObject(doc, moved)).InstanceDefinition;
            Assert.NotEqual("Marks", made.Name);
            Assert.Equal(3, made.ObjectCount);
            Assert.Equal(2, Members(doc, "Marks").Length);
            Assert.Equal("Marks", ((InstanceObject)Host.FindObject(doc, home)).InstanceDefinition.Name);

            Run($"BriroNoBlock {home} BlockUnique Undo Point 1,1,1 BlockSave");
            Assert.Equal(3, Members(doc, "Marks").Length);
            Assert.Equal(2, doc.InstanceDefinitions.Count());
        }, (Preference.ShowUniqueState, true));

        [Fact]
        public void ANestedInstanceCanBeEditedInsideTheSessionOfItsContainer()
        {
            var doc = Marks(out var point, out _, out var moved);
            var outer = Added(Run($"Block {moved} {point} Enter 0,0,0 Outer"))[0];
            Run($"BriroNoBlock {outer}");
            Run($"BriroNoBlock {Id(Free(doc).OfType<InstanceObject>().Single())}");
            Assert.Contains("\"Nested block edit", Run("Redraw"));
            Run("Line 0,0,0 1,1,0 BlockSave");
            Assert.True(Open);
            Run("BlockSave");
            Assert.False(Open);
            Assert.Contains("-30,0,0 to -29,1,0", Members(doc, "Marks"));
            Assert.Equal(new[] { "Marks", "Outer" }, doc.Objects.OfType<InstanceObject>().Select(o => o.InstanceDefinition.Name).OrderBy(n => n));
        }

        [Fact]
        public void BlockNamesOnNestedInstancesGoWhenTheSessionReloadsWithTheSettingOff() => With(() =>
        {
            var doc = Marks(out var point, out _, out var moved);
            var outer = Added(Run($"Block {moved} {point} Enter 0,0,0 Outer"))[0];
            Run($"BriroNoBlock {outer}");
            Assert.Matches("Draw2dText \"Marks\" at .* \\(world", Run("Redraw"));
            Preferences.Set(Preference.ShowInstanceNames, false, true);
            Run($"BriroNoBlock {Id(Free(doc).OfType<InstanceObject>().Single())} BlockCancel");
            Assert.DoesNotMatch("Draw2dText \"Marks\" at .* \\(world", Run("Redraw"));
        }, (Preference.ShowInstanceNames, true));

        [Fact]
        public void AnInstanceThatIsAlreadyEditedOrCannotBeInvertedIsRefused()
        {
            var doc = Marks(out _, out var home, out var moved);
            var flat = doc.Objects.AddInstanceObject(doc.InstanceDefinitions.Find("Marks").Index, Transform.Scale(new Point3d(70, 0, 0), 0));
            Assert.Contains(Messages.BlockTransformNotInvertible(), Run($"BriroNoBlock {flat.ToString().Substring(0, 8)}"));
            Assert.False(Open);
            Run($"SelNone BriroNoBlock {moved} Unlock");
            Assert.Contains(Messages.BlockAlreadyBeingEdited(), Run($"BriroNoBlock {home}"));
            Assert.Equal(1, StateStack.Count());
            Run("BlockCancel");
        }

        [Fact]
        public void ALinkedBlockWhoseFileIsMissingIsNotEdited()
        {
            TestHost.NewDoc();
            var path = Path.Combine(TestHost.Folder, "linked.3dm");
            Run($"Point 1,2,3 Save {path}");
            var doc = TestHost.NewDoc();
            var id = Added(Run($"-Insert File={path} 0,0,0"))[0];
            File.Delete(path);
            var output = Run($"BriroNoBlock {id}");
            Assert.Contains(Messages.LinkedFileMissingOrReadOnly(), output);
            Assert.False(Open);
            Assert.Equal("normal", State(doc, id));
        }

        [Fact]
        public void ALinkedBlockIsEditedInASecondProgramAndRefreshedWhenItExits()
        {
            TestHost.NewDoc();
            var path = Path.Combine(TestHost.Folder, "part.3dm");
            Run($"Point 1,2,3 Save {path}");
            File.WriteAllText(Path.Combine(TestHost.Folder, "first.txt"), $"-Insert File={path} 0,0,0\nSelAll BriroNoBlock\nEnter\nList\n");
            using var first = TestHost.Example("first.txt");
            first.StandardInput.Write("Box 5,5,5 6,6,6\nSave Enter\n");
            first.StandardInput.Close();
            Assert.True(first.WaitForExit(60000));
            var output = first.StandardOutput.ReadToEnd();
            var list = output.Substring(output.LastIndexOf("Objects (1):"));
            Assert.Contains("Block instance of \"part\" layer=Default colour=by-layer selected box=1,2,3 to 6,6,6", list);
            Assert.Contains("Brep (6 faces, closed) layer=Default colour=by-layer box=5,5,5 to 6,6,6", list);
        }

        [Fact]
        public void SessionCommandsOutsideASessionOnlySayThatNothingIsEdited()
        {
            var doc = Marks(out _, out _, out _);
            var output = Run("BlockSave BlockCancel BlockAdd BlockRemove BlockChangeName BlockChangeOrigin BlockUnique BlockLockHideOutside AlignCPlaneWithBlock");
            Assert.Equal(9, Regex.Matches(output, Regex.Escape(Messages.NotInEditSession())).Count);
            Assert.Equal(3, All(doc).Length);
        }

        [Fact]
        public void LockHideOutsideCyclesLockedHiddenShownAndUndoGoesBack() => With(() =>
        {
            var doc = Marks(out var point, out var home, out var moved);
            Run($"BriroNoBlock {moved} BlockLockHideOutside");
            Assert.Equal(new[] { "hidden", "hidden" }, new[] { point, home }.Select(id => State(doc, id)));
            Assert.Contains(Messages.OutsideHidden(), Run("Redraw"));
            Assert.True(Preferences.Get(Preference.OutsideModeUnlocked));
            Run("BlockLockHideOutside");
            Assert.Equal(new[] { "normal", "normal" }, new[] { point, home }.Select(id => State(doc, id)));
            Run("BlockLockHideOutside");
            Assert.Equal("locked", State(doc, point));
            Run("Undo");
            Assert.Equal("normal", State(doc, point));
            Assert.Contains(Messages.OutsideShown(), Run("Redraw"));
        }, LockMode);

        [Fact]
        public void ShowParentShowsHiddenOutsideObjectsLocked() => With(() =>
        {
            var doc = Marks(out var point, out _, out var moved);
            Run($"BriroNoBlock {moved} BlockLockHideOutside");
            Assert.Equal("hidden", State(doc, point));
            Run("BlockShowParent");
            Assert.Equal("locked", State(doc, point));
        }, LockMode);

        [Fact]
        public void ShowSameBlockHidesThenIsolatesTheOtherInstancesOfTheEditedBlock() => With(() =>
        {
            var doc = Marks(out var point, out var home, out var moved);
            Run($"BriroNoBlock {moved} ShowSameBlock");
            Assert.Equal(new[] { "hidden", "locked" }, new[] { home, point }.Select(id => State(doc, id)));
            Assert.Contains("Same blocks hidden", Run("Redraw"));
            Run("ShowSameBlock");
            Assert.Equal(new[] { "locked", "hidden" }, new[] { home, point }.Select(id => State(doc, id)));
            Assert.Contains(Messages.SameBlocksOnly(), Run("Redraw"));
            Run("BlockCancel");

            Run($"Delete {home} Enter BriroNoBlock {moved} ShowSameBlock");
            Assert.Equal("locked", State(doc, point));
            Assert.Contains(Messages.OutsideLocked(), Run("Redraw"));
        }, LockMode);

        [Fact]
        public void AlignCPlaneMakesTheNextSessionUseTheInstancePlaneUntilItCloses() => With(() =>
        {
            var doc = Marks(out _, out _, out var moved);
            var viewport = doc.Views.ActiveView.ActiveViewport;
            Run($"BriroNoBlock {moved} AlignCPlaneWithBlock BlockCancel");
            Assert.True(Preferences.Get(Preference.AlignCPlaneWithBlock));
            Assert.Equal(Point3d.Origin, viewport.ConstructionPlane().Origin);
            Run($"BriroNoBlock {moved}");
            Assert.Equal(new Point3d(30, 0, 0), viewport.ConstructionPlane().Origin);
            Run("BlockCancel");
            Assert.Equal(Point3d.Origin, viewport.ConstructionPlane().Origin);
        }, (Preference.AlignCPlaneWithBlock, false));

        [Fact]
        public void FocusHidesTheUnselectedObjectsAndRunningItAgainRestoresThem()
        {
            var doc = TestHost.NewDoc();
            var p = Added(Run("Point 1,1,1 Point 2,2,2 Point 3,3,3"));
            Run($"Hide {p[2]} Enter SelID {p[1]} Enter BlockFocus");
            Assert.Equal(new[] { "hidden", "normal", "hidden" }, p.Select(id => State(doc, id)));
            Run("SelNone BlockFocus");
            Assert.Equal(new[] { "normal", "normal", "hidden" }, p.Select(id => State(doc, id)));
            Run("Undo");
            Assert.Equal(new[] { "hidden", "normal", "hidden" }, p.Select(id => State(doc, id)));
            Run("Undo");
            Assert.Equal(new[] { "normal", "normal", "hidden" }, p.Select(id => State(doc, id)));
            Assert.Contains("이미", Run("SelNone BlockFocus"));
        }

        [Fact]
        public void FocusInASessionHidesOnlyTheUnselectedCopies() => With(() =>
        {
            var doc = Marks(out var point, out _, out var moved);
            Run($"BriroNoBlock {moved}");
            var copies = Free(doc).Select(Id).ToArray();
            Run($"SelID {copies[0]} Enter BlockFocus");
            Assert.Equal(new[] { "normal", "hidden", "locked" }, new[] { copies[0], copies[1], point }.Select(id => State(doc, id)));
            Run("SelNone BlockFocus");
            Assert.Equal(new[] { "normal", "normal", "locked" }, new[] { copies[0], copies[1], point }.Select(id => State(doc, id)));
        }, LockMode);
    }
}
