using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI;

namespace AlnoNor
{
    class InstanceEditDC : DisplayConduit
    {
        private static InstanceEditDC _instance;
        private EditSession _session;
        private readonly OverlayButtonManager _overlay;
        private bool _compactMode = false;
        private static bool _pauseConduit;
        private GuideImageOverlay _guideImage = new GuideImageOverlay();
        public static InstanceEditDC Instance()
        {
            if (_instance == null)
                _instance = new InstanceEditDC();
            return _instance;
        }

        private InstanceEditDC()
        {
            var overlay = new OverlayButtonManager(this);
            overlay.SetOnHelpClicked(GetGuideImage().Open);
            overlay.SetPanelCloser(GetGuideImage().TryClose);
            _overlay = overlay;
        }

        //adding public accessors for better code safety
        public OverlayButtonManager GetOverlay() => _overlay;
        public GuideImageOverlay GetGuideImage() => _guideImage;
        public void SetGuideImage(GuideImageOverlay guideImage) => _guideImage = guideImage;

        public bool IsCompactMode() => _compactMode;
        public void SetCompactMode(bool compact) => _compactMode = compact;

        /**
         * Requests an update of the active session on the next idle event.
         */
        public void RequestUpdate()
        {
            if (_session == null || _pauseConduit)
                return;
            RhinoApp.Idle -= OnIdle;
            RhinoApp.Idle += OnIdle;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            RhinoApp.Idle -= OnIdle;
            _session?.GetEditMode().Refresh();
            GetOverlay().GetPanel().Invalidate();
            Redraw();
        }

        public void Redraw()
        {
            _session?.GetDocument().Views.Redraw();
        }

        /**
         * Runs an editor command in the document of the active session.
         */
        public bool RunCommand(RhinoDoc doc, Command command)
        {
            if (_session == null || _pauseConduit)
                return false;
            if (Command.InCommand())
            {
                RhinoApp.WriteLine(Properties.Resources.ERROR_CommandRunning);
                return false;
            }
            var session = _session;
            if (doc.RuntimeSerialNumber != session.GetDocument().RuntimeSerialNumber)
            {
                Dialogs.ShowMessage(Resources.Resources.OtherDocumentStart + session.GetDisplayName() + Resources.Resources.OtherDocumentEnd, Properties.Resources.Attention);
                RhinoApp.ExecuteCommand(doc, command.EnglishName);
                return false;
            }
            RhinoApp.ExecuteCommand(doc, command.EnglishName);
            return true;
        }

        public bool MouseDown(PointF point)
        {
            if (_session == null || _pauseConduit || IsCompactMode())
                return false;
            return GetOverlay().Click(point);
        }

        public bool MouseUp(PointF point, RhinoView view)
        {
            if (_session == null || _pauseConduit || IsCompactMode())
                return false;
            bool clicked = GetOverlay().EndClick(point, view);
            RequestUpdate();
            return clicked;
        }

        public void SetSession(EditSession session)
        {
            if (session == null)
            {
                _session = null;
                return;
            }
            GetOverlay().Reset();
            _session = session;
            _session.GetEditMode().Reload();
            _session.GetEditMode().Refresh();
            SetCompactMode(Preferences.Get(Preference.CompactMode));
            if (IsCompactMode())
                UsageReporter.Record(UsageId.CompactMode);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            if (DisplayConduitIsActive(e))
                e.IncludeBoundingBox(_session.GetEditMode().GetAnchor().GetBounds());
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (DisplayConduitIsActive(e))
            {
                _session.GetEditMode().GetAnchor().Draw(e, !IsCompactMode());
                _session.GetEditMode().Draw(e);   
            }
            
        }

        /// <summary>
        /// Draws the overlay buttons or the compact indicator.
        /// </summary>
        /// <param name="e">DisplayEventArgs automatically passed on by Rhino.</param>
        protected override void DrawOverlay(DrawEventArgs e)
        {
            
            if (!DisplayConduitIsActive(e) || e.Display.Viewport.Id != e.RhinoDoc.Views.ActiveView.ActiveViewportID) 
                return;

            GetGuideImage().Draw(e.Display);
            
            if (!IsCompactMode())
                GetOverlay().GetPanel().Draw(_session.GetEditMode(), e);
            else if (_session.GetKind() == EditKind.Block)
            {
                float width = 15f * e.Display.DpiScale;
                
                PointF center = new PointF(e.Display.Viewport.Bounds.Width - width * 0.7f, e.Display.Viewport.Bounds.Top + width * 0.7f);
                var color = _session.GetInstanceModeSwitch().CurrentMode() == OutsideMode.Locked ? System.Drawing.Color.FromArgb(50, 50, 180) : System.Drawing.Color.FromArgb(50, 100, 100);
                e.Display.DrawRoundedRectangle(center, width, width, width * 0.4f, System.Drawing.Color.White, 2 * e.Display.DpiScale, color);
            }
        }
        /// Checks whether all following conditions hold for DisplayConduit Draw Events
        private bool DisplayConduitIsActive(DrawEventArgs e)
        {
            return e.RhinoDoc != null && e.Viewport != null && _session != null && !_pauseConduit && 
                   IsViewportActive(e.Viewport.ViewportType, _session.GetSpace());
        }

        /// Checks whether the viewport type matches the active space of the session
        private bool IsViewportActive(ViewportType viewportType, ActiveSpace activeSpace)
        {
            if (activeSpace == ActiveSpace.ModelSpace)
                return viewportType == ViewportType.StandardModelingViewport || viewportType == ViewportType.DetailViewport;
            return activeSpace == ActiveSpace.PageSpace && viewportType == ViewportType.PageViewMainViewport;
        }

        public void Close()
        {
            _session?.GetEditMode().Dispose();
            GetGuideImage().Close();
        }
        
        /// <summary>
        /// Pauses the conduit's draw events while in use and requests an update when disposed.
        /// </summary>
        public class ConduitPause : IDisposable
        {
            public ConduitPause()
            {
                InstanceEditDC._pauseConduit = true;
                InstanceEditDC.Instance().Redraw();
            }

            public void Dispose()
            {
                InstanceEditDC._pauseConduit = false;
                InstanceEditDC.Instance().RequestUpdate();
            }
        }
    }
}
