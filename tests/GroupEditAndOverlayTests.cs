using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;
using AlnoNor;

namespace AlnoNor.Tests
{
    /// <summary>Sets preferences for a test and puts the old values back.</summary>
    sealed class EditPrefs : IDisposable
    {
        readonly List<(Preference, bool)> old = new List<(Preference, bool)>();

        public EditPrefs(params (Preference key, bool value)[] values)
        {
            foreach (var (key, value) in values) { old.Add((key, Preferences.Get(key))); Preferences.Set(key, value, true); }
        }

        /// <summary>The panel as it comes: Add label, no Remove/Rename labels, not compact, not pinned, box shown, double-click on.</summary>
        public static EditPrefs Default() => new EditPrefs((Preference.ShowAddCancelLabels, true), (Preference.ShowRemoveRenameLabels, false), (Preference.CompactMode, false), (Preference.PinPanelTopLeft, false), (Preference.PinPanelTopRight, false),
            (Preference.HideBoundingBox, false), (Preference.LargePanel, false), (Preference.ThickBoundingBoxLines, false), (Preference.DisableDoubleClickGroupEdit, false), (Preference.DoubleClickCloses, false), (Preference.AddObjectsMove, false));

        public void Dispose() { foreach (var (key, value) in old) Preferences.Set(key, value, true); }
    }

    public class GroupEditTests
    {
        internal static string[] Ids(RhinoDoc doc) => doc.Objects.Select(TestHost.Id).ToArray();

        /// <summary>The ids of a group's members (8 hex digits, sorted); null when there is no such group.</summary>
        internal static string Members(RhinoDoc doc, string group)
        {
            var g = doc.Groups.FindName(group);
            return g == null ? null : string.Join(" ", (doc.Groups.GroupMembers(g.Index) ?? new Rhino.DocObjects.RhinoObject[0])
                .Select(TestHost.Id).OrderBy(s => s));
        }

        [Fact]
        public void GroupEditDetachesTheMembersAndSavingRegroupsAddedButNotRemovedOnesUnderTheNewName()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Box 0,0,0 1,1,1 Point 5,5,0 Point 9,9,9");
                var (a, b, c) = (Ids(doc)[0], Ids(doc)[1], Ids(doc)[2]);
                TestHost.Run($"SelID {a} {b} Enter Group SelNone GroupEdit {a} Enter");
                Assert.True(StateStack.HasAny());
                Assert.Equal("", Members(doc, "Group01"));
                TestHost.Run($"BlockAdd Mode=Move {c} Enter SelNone BlockRemove {b} Enter BlockChangeName Doors BlockSave");
                Assert.False(StateStack.HasAny());
                Assert.Equal($"{a} {c}", Members(doc, "Doors"));
                Assert.Null(Members(doc, "Group01"));
                Assert.Equal(3, doc.Objects.Count());
            }
        }

        [Fact]
        public void RenamingToANameInUseIsRefusedAndTheGroupKeepsItsName()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Point 0,0,0 Point 5,5,0 Point 7,7,7");
                var (a, b, c) = (Ids(doc)[0], Ids(doc)[1], Ids(doc)[2]);
                TestHost.Run($"SelID {a} {b} Enter Group SelNone SelID {c} Enter Group SelNone GroupEdit {a} Enter");
                Assert.Contains(Messages.GroupNameExists(), TestHost.Run("BlockChangeName Group02 BlockSave"));
                Assert.Equal($"{a} {b}", Members(doc, "Group01"));
                Assert.Equal(c, Members(doc, "Group02"));
            }
        }

        [Fact]
        public void AmbiguousGroupsAreCleanedUpAndStillAmbiguousOnesRefused()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Point 0,0,0 Point 1,0,0 Point 2,0,0");
                var (a, b, c) = (Ids(doc)[0], Ids(doc)[1], Ids(doc)[2]);
                // Group02 repeats Group01, Group03 has one member: both go.
                TestHost.Run($"SelID {a} {b} Enter Group Group SelNone SelID {c} Enter Group SelNone");
                Assert.Contains(Messages.CleaningUpGroups(), TestHost.Run($"GroupEdit {a} Enter"));
                Assert.True(StateStack.HasAny());
                TestHost.Run("BlockCancel");
                Assert.Equal(new[] { "Group01" }, doc.Groups.Select(g => g.Name));

                // a and b are in Group01 and in Group04 (with c): no single group to edit.
                TestHost.Run($"SelID {a} {b} {c} Enter Group SelNone SelID {a} {b} Enter");
                Assert.Contains(Messages.MultipleGroupsSelected(), TestHost.Run("GroupEdit"));
                Assert.False(StateStack.HasAny());
                Assert.Equal($"{a} {b} {c}", Members(doc, "Group04"));
            }
        }

        [Fact]
        public void GroupEditRefusesUngroupedObjectsAndAnEmptyPick()
        {
            var doc = TestHost.NewDoc();
            TestHost.Run("Point 0,0,0 Point 1,0,0 SelNone");
            Assert.Contains(Messages.NoCommonGroup(), TestHost.Run($"GroupEdit {Ids(doc)[0]} Enter"));
            Assert.Contains(Messages.NoCommonGroup(), TestHost.Run("GroupEdit"));
            Assert.Contains(Messages.NothingSelected(), TestHost.Run("SelNone GroupEdit Enter"));
            Assert.False(StateStack.HasAny());
        }

        static string Screen(RhinoDoc doc, double x, double y, double z)
        {
            var p = doc.Views.ActiveView.ActiveViewport.WorldToClient(new Point3d(x, y, z));
            return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0}", p.X, p.Y);
        }

        [Fact]
        public void DoubleClickOnAGroupedObjectStartsGroupEditAndOnAnEmptySpotSaves()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Box 0,0,0 1,1,1 Point 5,5,0");
                var (a, b) = (Ids(doc)[0], Ids(doc)[1]);
                TestHost.Run($"SelID {a} {b} Enter Group DoubleClick {Screen(doc, 5, 5, 0)}");
                Assert.True(StateStack.HasAny());
                Assert.Equal("", Members(doc, "Group01"));
                TestHost.Run("DoubleClick 1,1");
                Assert.False(StateStack.HasAny());
                Assert.Equal($"{a} {b}", Members(doc, "Group01"));
            }
        }

        [Fact]
        public void DoubleClickGroupEditCanBeTurnedOffAndIgnoresModifiedClicksAndLoneMembers()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Box 0,0,0 1,1,1 Point 5,5,0 Point 7,7,0");
                var (a, b, c) = (Ids(doc)[0], Ids(doc)[1], Ids(doc)[2]);
                var point = Screen(doc, 5, 5, 0);
                Assert.Contains(Messages.DoubleClickGroupEditDisabled(), TestHost.Run($"DisableDoubleClickOpenGroup SelID {a} {b} Enter Group DoubleClick {point}"));
                Assert.True(Preferences.Get(Preference.DisableDoubleClickGroupEdit));
                Assert.False(StateStack.HasAny());
                Assert.Contains(Messages.DoubleClickGroupEditEnabled(), TestHost.Run($"DisableDoubleClickOpenGroup DoubleClick {point} Ctrl"));
                Assert.False(Preferences.Get(Preference.DisableDoubleClickGroupEdit));
                Assert.False(StateStack.HasAny());
                // A group of one: the object is taken out of it instead.
                TestHost.Run($"SelNone SelID {c} Enter Group DoubleClick {Screen(doc, 7, 7, 0)}");
                Assert.False(StateStack.HasAny());
                Assert.Equal("", Members(doc, "Group02"));
                Assert.Equal($"{a} {b}", Members(doc, "Group01"));
            }
        }
    }

    public class EditOverlayTests
    {
        /// <summary>Where a panel label was drawn (client x,y of its centre, the centre of its button).</summary>
        static string At(string redraw, string label)
        {
            var m = Regex.Match(redraw, $"Draw2dText \"{label}\" at ([-\\d.]+),([-\\d.]+)");
            Assert.True(m.Success, label + " was not drawn");
            return m.Groups[1].Value + "," + m.Groups[2].Value;
        }

        [Fact]
        public void TheOverlayDrawsBoxGizmoAndPanelOnlyWhileABlockIsEdited()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Box 0,0,0 1,1,1");
                TestHost.Run($"Block {GroupEditTests.Ids(doc)[0]} Enter 0,0,0 Marks SelNone");
                TestHost.Run($"BriroNoBlock {GroupEditTests.Ids(doc)[0]}");
                var open = TestHost.Run("Redraw");
                Assert.Contains("DrawLine", open);
                Assert.Equal(3, Regex.Matches(open, "DrawArrow").Count);
                At(open, "Marks");
                At(open, "Cancel");
                Assert.Matches("Draw2dText \"Cancel\" at \\S+ White \\d+ Segoe UI Symbol", open); // a regular label in the regular font
                TestHost.Run($"Click {At(open, Messages.DoubleClickToSave())} Esc");
                Assert.True(StateStack.HasAny());
                TestHost.Run("BlockSave");
                var closed = TestHost.Run("Redraw");
                Assert.DoesNotContain("DrawLine", closed);
                Assert.DoesNotContain("DrawArrow", closed);
                Assert.DoesNotContain("Draw2dText", closed);
            }
        }

        [Fact]
        public void ClickingAPanelButtonRunsItsCommand()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Box 0,0,0 1,1,1 Point 5,5,0 Point 9,9,9");
                var (a, b, c) = (GroupEditTests.Ids(doc)[0], GroupEditTests.Ids(doc)[1], GroupEditTests.Ids(doc)[2]);
                TestHost.Run($"SelID {a} {b} Enter Group SelNone GroupEdit {a} Enter");
                var add = At(TestHost.Run("Redraw"), Messages.AddLabel());
                Assert.DoesNotContain("canceled", TestHost.Run("Click 2,2"));
                TestHost.Run($"Click {add} Mode=Move {c} Enter");
                Assert.True(StateStack.HasAny());
                TestHost.Run($"Click {At(TestHost.Run("Redraw"), "Group01")}");
                Assert.False(StateStack.HasAny());
                Assert.Equal($"{a} {b} {c}", GroupEditTests.Members(doc, "Group01"));
            }
        }

        [Fact]
        public void SettingsChecklistChangesThePanelAndTheBoxAndRefusesConflictingChoices()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Point 0,0,0 Point 5,5,0 SelAll Group SelNone");
                TestHost.Run($"GroupEdit {GroupEditTests.Ids(doc)[0]} Enter");
                Assert.DoesNotContain($"\"{Messages.RemoveLabel()}\"", TestHost.Run("Redraw"));
                TestHost.Run("BriroNoSettings 3=true Enter");
                Assert.True(Preferences.Get(Preference.ShowRemoveRenameLabels));
                At(TestHost.Run("Redraw"), Messages.RemoveLabel());
                TestHost.Run("BriroNoSettings 20=true Enter");
                Assert.DoesNotContain("DrawLine", TestHost.Run("Redraw"));
                // Pinned to both corners: refused, the checklist comes again.
                var output = TestHost.Run("BriroNoSettings 13=true 14=true Enter 14=false Enter");
                Assert.Contains(Messages.PinCornersExclusive(), output);
                Assert.True(Preferences.Get(Preference.PinPanelTopLeft) && !Preferences.Get(Preference.PinPanelTopRight));
                Assert.True(double.Parse(At(TestHost.Run("Redraw"), "Group01").Split(',')[0], CultureInfo.InvariantCulture) < 100);
                TestHost.Run("BlockCancel");
            }
        }

        [Fact]
        public void DisableMenuButtonsTogglesTheAddAndRemoveLabels()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Point 0,0,0 Point 5,5,0 SelAll Group SelNone");
                TestHost.Run($"GroupEdit {GroupEditTests.Ids(doc)[0]} Enter BlockDisableMenuButtons");
                Assert.DoesNotContain($"\"{Messages.AddLabel()}\"", TestHost.Run("Redraw"));
                Assert.False(Preferences.Get(Preference.ShowAddCancelLabels) || Preferences.Get(Preference.ShowRemoveRenameLabels));
                TestHost.Run("BlockDisableMenuButtons");
                var redraw = TestHost.Run("Redraw");
                At(redraw, Messages.AddLabel());
                At(redraw, Messages.RemoveLabel());
                TestHost.Run("BlockCancel");
            }
        }
    }

    public class EditSessionFileTests
    {
        [Fact]
        public void AnOpenGroupEditSurvivesSaveAndOpen()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Point 0,0,0 Point 5,5,0 SelAll Group SelNone");
                var ids = GroupEditTests.Ids(doc);
                string path = Path.Combine(TestHost.Folder, "open-session.3dm");
                TestHost.Run($"GroupEdit {ids[0]} Enter Save \"{path}\" Open \"{path}\"");
                Assert.NotSame(doc, RhinoDoc.ActiveDoc);
                Assert.True(StateStack.HasAny());
                Assert.Same(RhinoDoc.ActiveDoc, StateStack.Current().GetDocument());
                Assert.Contains("Draw2dText", TestHost.Run("Redraw"));
                TestHost.Run("BlockSave");
                var group = RhinoDoc.ActiveDoc.Objects.First().GetGroupList().Single();
                Assert.Equal(ids, RhinoDoc.ActiveDoc.Groups.GroupMembers(group).Select(TestHost.Id));
            }
        }

        [Fact]
        public void StartEditorRestoresAnInterruptedSessionOrSaysWhyNot()
        {
            var doc = TestHost.NewDoc();
            using (EditPrefs.Default())
            {
                TestHost.Run("Point 0,0,0 Point 5,5,0 SelAll Group SelNone");
                var ids = GroupEditTests.Ids(doc);
                Assert.Contains(Strings.NoInterruptedSessionFound(), TestHost.Run("BriroNoStartEditor"));
                string path = Path.Combine(TestHost.Folder, "interrupted.3dm");
                TestHost.Run($"GroupEdit {ids[0]} Enter Save \"{path}\"");
                Assert.Contains(Strings.EditSessionAlreadyOpen(), TestHost.Run("BriroNoStartEditor"));
                TestHost.Run("BlockCancel");

                var copy = TestHost.NewDoc();
                TestHost.Run($"Import \"{path}\" BriroNoStartEditor");
                Assert.True(StateStack.HasAny());
                Assert.Same(copy, StateStack.Current().GetDocument());
                TestHost.Run("BlockSave");
                var group = copy.Objects.First().GetGroupList().Single();
                Assert.Equal(ids, copy.Groups.GroupMembers(group).Select(TestHost.Id));
            }
        }
    }

    public class BlockChangeLayerTests
    {
        [Fact]
        public void InstancesAndTheirNestedDefinitionMembersMoveToTheLayerSelectedInThePanel()
        {
            var doc = TestHost.NewDoc();
            TestHost.Run("-Layer New=A New=B Enter Box 0,0,0 1,1,1 Point 3,0,0");
            TestHost.Run($"Block {GroupEditTests.Ids(doc)[0]} {GroupEditTests.Ids(doc)[1]} Enter 0,0,0 Marks");
            TestHost.Run($"Block {GroupEditTests.Ids(doc)[0]} Enter 5,0,0 Outer -Insert Marks 20,0,0 SelNone");
            var outer = doc.Objects.First();
            TestHost.Run($"-Layer Select=B Enter BlockChangeLayer {TestHost.Id(outer)} Enter");
            int layerB = doc.Layers.FindName("B").Index;
            Assert.Equal(layerB, outer.Attributes.LayerIndex);
            Assert.Equal(0, doc.Objects.ElementAt(1).Attributes.LayerIndex);
            foreach (var name in new[] { "Marks", "Outer" })
                Assert.All(doc.InstanceDefinitions.Find(name).GetObjects(), o => Assert.Equal(layerB, o.Attributes.LayerIndex));
            Assert.Equal(new BoundingBox(Point3d.Origin, new Point3d(1, 1, 1)), doc.InstanceDefinitions.Find("Marks").GetObjects()[0].Geometry.GetBoundingBox(true));
            Assert.Equal(new BoundingBox(Point3d.Origin, new Point3d(3, 1, 1)), outer.Geometry.GetBoundingBox(true));
        }

        [Fact]
        public void SeveralSelectedLayersAreRefused()
        {
            var doc = TestHost.NewDoc();
            TestHost.Run("-Layer New=A New=B Select=A Select=B Enter Box 0,0,0 1,1,1");
            TestHost.Run($"Block {GroupEditTests.Ids(doc)[0]} Enter 0,0,0 Marks SelNone");
            var output = TestHost.Run($"BlockChangeLayer {GroupEditTests.Ids(doc)[0]} Enter");
            Assert.Contains(Messages.SelectOneLayer(), output);
            Assert.Equal(0, doc.Objects.First().Attributes.LayerIndex);
            Assert.Equal(0, doc.InstanceDefinitions.Find("Marks").GetObjects()[0].Attributes.LayerIndex);
        }
    }
}
