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
        private InstanceEditManager _manager;
        private readonly OverlayButtonManager _overlay;
        private bool _displaySelectedBlockInstanceOnly = false;
        private static bool _pauseConduit;
        private ResizePanel _resizePanel = new ResizePanel();
        public static InstanceEditDC Instance()
        {
            if (_instance == null)
                _instance = new InstanceEditDC();
            return _instance;
        }

        private InstanceEditDC()
        {
            var overlay = new OverlayButtonManager(this);
            overlay.SetOnResizeClicked(GetResizePanel().Open);
            overlay.SetPanelCloser(GetResizePanel().TryClose);
            _overlay = overlay;
        }

        //adding public accessors for better code safety
        public OverlayButtonManager GetOverlay() => _overlay;
        public ResizePanel GetResizePanel() => _resizePanel;
        public void SetResizePanel(ResizePanel resizePanel) => _resizePanel = resizePanel;

        public bool GetDisplaySelectedBlockInstanceOnly() => _displaySelectedBlockInstanceOnly;
        public void SetDisplaySelectedBlockInstanceOnly(bool inOnly) => _displaySelectedBlockInstanceOnly = inOnly;

        /**
         * Requests an update of the active manager on the next idle event.
         */
        public void RequestUpdate()
        {
            if (_manager == null || _pauseConduit)
                return;
            RhinoApp.Idle -= OnIdle;
            RhinoApp.Idle += OnIdle;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            RhinoApp.Idle -= OnIdle;
            _manager?.Update();
            Redraw();
        }

        public void Redraw()
        {
            _manager?.GetSession().GetDocument().Views.Redraw();
        }

        /**
         * Runs an editor command in the document of the active session.
         */
        public bool RunCommand(RhinoDoc doc, Command command)
        {
            if (_manager == null || _pauseConduit)
                return false;
            if (Command.InCommand())
            {
                RhinoApp.WriteLine(Properties.Resources.ERROR_CommandRunning);
                return false;
            }
            var session = _manager.GetSession();
            if (doc.RuntimeSerialNumber != session.GetDocument().RuntimeSerialNumber)
            {
                Dialogs.ShowMessage(Resources.Resources.OtherDocumentStart + session.GetName() + Resources.Resources.OtherDocumentEnd, Properties.Resources.Attention);
                RhinoApp.ExecuteCommand(doc, command.EnglishName);
                return false;
            }
            RhinoApp.ExecuteCommand(doc, command.EnglishName);
            return true;
        }

        public bool MouseDown(PointF point)
        {
            if (_manager == null || _pauseConduit || GetDisplaySelectedBlockInstanceOnly())
                return false;
            return GetOverlay().Click(point);
        }

        public bool MouseUp(PointF point, RhinoView view)
        {
            if (_manager == null || _pauseConduit || GetDisplaySelectedBlockInstanceOnly())
                return false;
            bool clicked = GetOverlay().EndClick(point, view);
            RequestUpdate();
            return clicked;
        }

        public void SetSession(InstanceEditSession session)
        {
            if (session == null)
            {
                _manager = null;
                return;
            }
            GetOverlay().Reset();
            _manager = session.GetManager();
            _manager.Start();
            SetDisplaySelectedBlockInstanceOnly(SettingsManager.GetBool(SettingKey.CompactMode));
            if (GetDisplaySelectedBlockInstanceOnly())
                InstanceEditCommandHistory.AddButtonClickToStack(InstanceEditorButton.CompactMode);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            if (DisplayConduitIsActive(e))
                e.IncludeBoundingBox(_manager.GetObjectsBackupManager().GetBlockBoundingBox());
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (DisplayConduitIsActive(e))
            {
                _manager.GetObjectsBackupManager().DrawUniqueObjects(e, GetDisplaySelectedBlockInstanceOnly());
                _manager.DrawCenterPoint(e);   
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

            GetResizePanel().Draw(e.Display);
            
            if (!GetDisplaySelectedBlockInstanceOnly())
                GetOverlay().GetOverlayButtonDrawer().DrawOverlay(_manager, e);
            else if (_manager.GetObjectsBackupManager().IsInstanceDefinition())
            {
                float width = 15f * e.Display.DpiScale;
                
                PointF center = new PointF(e.Display.Viewport.Bounds.Width - width * 0.7f, e.Display.Viewport.Bounds.Top + width * 0.7f);
                var color = _manager.GetSession().GetMode() == InstanceEditMode.Edit ? System.Drawing.Color.FromArgb(50, 50, 180) : System.Drawing.Color.FromArgb(50, 100, 100);
                e.Display.DrawRoundedRectangle(center, width, width, width * 0.4f, System.Drawing.Color.White, 2 * e.Display.DpiScale, color);
            }
        }
        /// Checks whether all following conditions hold for DisplayConduit Draw Events
        private bool DisplayConduitIsActive(DrawEventArgs e)
        {
            return e.RhinoDoc != null && e.Viewport != null && _manager != null && !_pauseConduit && 
                   IsViewportActive(e.Viewport.ViewportType, _manager.GetSession().GetActiveSection());
        }

        /// Checks whether the viewport type matches the active space of the session
        private bool IsViewportActive(ViewportType vp, ActiveSpace activeSpace)
        {
            if (activeSpace == ActiveSpace.ModelSpace)
                return vp == ViewportType.StandardModelingViewport || vp == ViewportType.DetailViewport;
            return activeSpace == ActiveSpace.PageSpace && vp == ViewportType.PageViewMainViewport;
        }

        public void Close()
        {
            _manager?.Dispose();
            GetResizePanel().Close();
        }
        
        /// <summary>
        /// Pauses the conduit's draw events while in use and requests an update when disposed.
        /// </summary>
        public class SafeRename : IDisposable
        {
            public SafeRename()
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
