/*
 * Lets the user pick an origin point while the active construction plane is previewed, with its
 * axes drawn at the cursor. MouseMove copies the viewport's construction plane into m_plane and
 * moves it to the cursor, and DynamicDraw draws arrows from that state. GetPlane runs the pick and
 * returns the plane at the picked point, or Plane.Unset if no point is picked.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace AlnoNor.Helpers
{
    /// <summary>
    /// Defines an overridden GetPoint class to compute a plane with a selected origin.
    /// </summary>
    class Plane3Point : GetPoint
    {
        /// <summary>
        /// Unset until the first mouse move, so DynamicDraw draws nothing before then.
        /// </summary>
        private Plane m_plane = Plane.Unset;

        public Plane3Point()
        {
            SetCommandPrompt(Briritix_Util.PickOriginPrompt());
            MouseMove += THIS_GetPoint_MouseMove;
            DynamicDraw += THIS_GetPoint_DynamicDraw;
        }

        private void THIS_GetPoint_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (m_plane.IsValid)
            {
                // Worked example: 40 pixels at DpiScale 1.5 is 60 pixels. With 10 pixels per world
                // unit at the origin, the arrows are 6 units long, so they keep a constant screen
                // size while zooming.
                const int axisLength = 40;
                double dynamicAxisLength = axisLength * e.Display.DpiScale;
                if (e.Display.Viewport.GetWorldToScreenScale(m_plane.Origin, out double worldToScreenScale))
                    dynamicAxisLength /= worldToScreenScale;  //adjust size of arrow to be axisLength pixels
                e.Display.DrawPoint(m_plane.Origin);
                Line line = new Line(m_plane.Origin, m_plane.XAxis * dynamicAxisLength + m_plane.Origin);
                e.Display.DrawArrow(line, System.Drawing.Color.Red, 12, 0.0);
                line = new Line(m_plane.Origin, m_plane.YAxis * dynamicAxisLength + m_plane.Origin);
                e.Display.DrawArrow(line, System.Drawing.Color.Green, 12, 0.0);
                // The Z arrow is half the length of the X and Y arrows.
                line = new Line(m_plane.Origin, m_plane.ZAxis * (dynamicAxisLength / 2) + m_plane.Origin);
                e.Display.DrawArrow(line, System.Drawing.Color.Blue, 12, 0.0);
            }
        }

        private void THIS_GetPoint_MouseMove(object sender, GetPointMouseEventArgs e)
        {
            m_plane = e.Viewport.ConstructionPlane();
            m_plane.Origin = e.Point;
        }

        public static Plane GetPlane()
        {
            Plane3Point getPointWithGhost = new Plane3Point();
            if (getPointWithGhost.Get() == Rhino.Input.GetResult.Point)
            {
                // If the mouse never moved over a viewport, m_plane is still invalid and the
                // active viewport's construction plane is used instead.
                Plane plane = getPointWithGhost.m_plane.IsValid ? getPointWithGhost.m_plane : Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane();
                // Plane is a struct, so this sets the origin on a copy. The origin is the accepted
                // point, which can differ from the last mouse position.
                plane.Origin = getPointWithGhost.Point();
                return plane;
            }
            return Plane.Unset;
        }
    }
}
