using System;
using System.IO;
using System.Linq;
using AlnoNor.Editor.EditInfo;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Utils;
using Xunit;
using AlnoNor;

namespace AlnoNor.Tests
{
    public class EditDataFileTests
    {
        [Fact]
        public void EditDataOnAnObjectSurvivesSaveAndOpen()
        {
            var doc = TestHost.NewDoc();
            TestHost.Run("Box 0,0,0 1,1,1");
            var box = doc.Objects.First();
            var data = box.GetOrCreateUserData();
            data.Masks = new uint[] { 64, 16 };
            data.PackedEntries = new[] { 5, 9 };
            Assert.True(box.TryGetUserData(out var same) && same == data);

            string path = Path.Combine(Path.GetTempPath(), $"editdata-{Guid.NewGuid():N}.3dm");
            TestHost.Run($"Save \"{path}\" Open \"{path}\"");
            File.Delete(path);

            var reopened = RhinoDoc.ActiveDoc.Objects.FindId(box.Id);
            Assert.NotSame(doc, RhinoDoc.ActiveDoc);
            Assert.True(reopened.TryGetUserData(out var read));
            Assert.Equal(box.Id, read.ObjectId);
            Assert.Equal(new uint[] { 64, 16 }, read.Masks);
            Assert.Equal(new[] { 5, 9 }, read.PackedEntries);
            Assert.Equal(box.Id.ToString(), reopened.Attributes.GetUserString(BriroNoUserData.UserStringKey));
        }

        [Fact]
        public void RemovingEditDataDetachesIt()
        {
            var doc = TestHost.NewDoc();
            TestHost.Run("Point 1,1,1");
            var point = doc.Objects.First();
            var data = point.CreateUserData();
            UserDataAccess.RemoveUserData(point.Attributes, data);
            Assert.False(point.TryGetUserData(out _));
            Assert.Null(point.Attributes.GetUserString(BriroNoUserData.UserStringKey));
            Assert.Throws<Exception>(() => ((RhinoObject)null).GetOrCreateUserData());
        }
    }

    public class GeometryUtilTests
    {
        [Fact]
        public void RelatedObjectsAreTheMembersOfTheObjectsGroups()
        {
            var doc = TestHost.NewDoc();
            TestHost.Run("Point 0,0,0 Point 1,0,0 Point 2,0,0 SelID 00 Enter");
            var ids = doc.Objects.Select(o => o.Id).ToArray();
            doc.Groups.Add(new[] { ids[0], ids[1] });
            GeometryUtil.GetRelatedObjects(doc, new ObjRef(ids[1]), out var objects, out var related);
            Assert.Equal(new[] { ids[0], ids[1] }, related);
            GeometryUtil.GetRelatedObjects(doc, new ObjRef(ids[2]), out objects, out related);
            Assert.Empty(related);
        }

        [Fact]
        public void TessellateKeepsAPolylineAndClosesCurves()
        {
            var square = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 0, 0) });
            var polyline = square.Tessellate();
            Assert.Equal(4, polyline.Count);
            Assert.True(polyline.IsClosed);
            Assert.Null(((Curve)null).Tessellate());
        }
    }

    public class PlanePickTests
    {
        [Fact]
        public void PickedOriginKeepsTheConstructionPlaneAxes()
        {
            TestHost.NewDoc();
            Plane plane = Plane.Unset;
            TestHost.Run("SetActiveViewport Front");
            TestHost.Answer("3,4,5", () => plane = Helpers.Plane3Point.GetPlane());
            Assert.Equal(new Point3d(3, 4, 5), plane.Origin);
            Assert.Equal(RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().ZAxis, plane.ZAxis);
            TestHost.Answer("Esc", () => plane = Helpers.Plane3Point.GetPlane());
            Assert.False(plane.IsValid);
        }

        [Fact]
        public void CPlanePickerTakesOriginXDirectionAndFlip()
        {
            TestHost.NewDoc();
            Plane plane = Plane.Unset;
            TestHost.Answer("WorldYZ", () => plane = WorkPlanePicker.PickWorkPlane());
            Assert.Equal(Plane.WorldYZ.ZAxis, plane.ZAxis);
            TestHost.Answer("1,1,0 Current", () => plane = WorkPlanePicker.PickWorkPlane());
            Assert.Equal(new Point3d(1, 1, 0), plane.Origin);
            Assert.Equal(Vector3d.ZAxis, plane.ZAxis);
            TestHost.Answer("0,0,0 0,5,0 5,0,0", () => plane = WorkPlanePicker.PickWorkPlane());
            Assert.True(plane.XAxis.IsParallelTo(Vector3d.YAxis, 1e-6) == 1, plane.XAxis.ToString());
            TestHost.Answer("0,0,0 Esc", () => plane = WorkPlanePicker.PickWorkPlane());
            Assert.False(plane.IsValid);
        }
    }

    public class TransformGizmoTests
    {
        [Fact]
        public void GizmoDrawsTheAxesAndTheScalesThatAreNotOne()
        {
            TestHost.NewDoc();
            var conduit = new GizmoConduit { Gizmo = new TransformGizmo(Transform.Scale(Point3d.Origin, 2) * Transform.Translation(new Vector3d(1, 0, 0))), Enabled = true };
            var lines = TestHost.Run("Redraw").Split('\n');
            conduit.Enabled = false;
            Assert.Equal(3, lines.Count(l => l.StartsWith("DrawArrow")));
            Assert.Equal(3, lines.Count(l => l.StartsWith("Draw3dText \"2\"")));
            Assert.Contains(lines, l => l.StartsWith("DrawMeshShaded"));
        }
    }

    class GizmoConduit : Rhino.Display.DisplayConduit
    {
        public TransformGizmo Gizmo;
        protected override void DrawForeground(Rhino.Display.DrawEventArgs e) => Gizmo.Draw(e);
    }

    public class ProductInfoTests
    {
        [Fact]
        public void OnlyFourPartVersionsOfFifteenCharactersAreValid()
        {
            Assert.True(ProductInfo.IsValidVersion("2026.07.08.1122"));
            Assert.False(ProductInfo.IsValidVersion("2026.07.08"));
            Assert.False(ProductInfo.IsValidVersion("2026-07-08-1122"));
            Assert.False(ProductInfo.IsValidVersion(null));
        }
    }
}
