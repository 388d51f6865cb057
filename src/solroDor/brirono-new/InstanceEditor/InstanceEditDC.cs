using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI;
using AlnoNor;
using Properties = AlnoNor.Properties;
using Resources = AlnoNor.Resources;

namespace 뵊
{
    class 봚 : DisplayConduit
    {
        private static 봚 _instance;
        private 뵝 _manager;
        private readonly 봪 _overlay;
        private bool _displaySelectedBlockInstanceOnly = false;
        private static bool _pauseConduit;
        private ResizePanel _resizePanel = new ResizePanel();
        public static 봚 뵊()
        {
            if (_instance == null)
                _instance = new 봚();
            return _instance;
        }

        private 봚()
        {
            var overlay = new 봪(this);
            overlay.SetOnResizeClicked(GetResizePanel().Open);
            overlay.SetPanelCloser(GetResizePanel().TryClose);
            _overlay = overlay;
        }

        //adding public accessors for better code safety
        public 봪 봕() => _overlay;
        public ResizePanel GetResizePanel() => _resizePanel;
        public void SetResizePanel(ResizePanel resizePanel) => _resizePanel = resizePanel;

        public bool GetDisplaySelectedBlockInstanceOnly() => _displaySelectedBlockInstanceOnly;
        public void SetDisplaySelectedBlockInstanceOnly(bool inOnly) => _displaySelectedBlockInstanceOnly = inOnly;

        /**
         * Requests an update of the active manager on the next idle event.
         */
        public void 봪()
        {
            if (_manager == null || _pauseConduit)
                return;
            RhinoApp.Idle -= OnIdle;
            RhinoApp.Idle += OnIdle;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            RhinoApp.Idle -= OnIdle;
            _manager?.볽().Refresh();
            봕().봗().뵆();
            뵈();
        }

        public void 뵈()
        {
            _manager?.봁().Views.Redraw();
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
            var session = _manager;
            if (doc.RuntimeSerialNumber != session.봁().RuntimeSerialNumber)
            {
                Dialogs.ShowMessage(Resources.Resources.OtherDocumentStart + session.볪() + Resources.Resources.OtherDocumentEnd, Properties.Resources.Attention);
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
            return 봕().Click(point);
        }

        public bool MouseUp(PointF point, RhinoView view)
        {
            if (_manager == null || _pauseConduit || GetDisplaySelectedBlockInstanceOnly())
                return false;
            bool clicked = 봕().EndClick(point, view);
            봪();
            return clicked;
        }

        public void 뵊(뵝 session)
        {
            if (session == null)
            {
                _manager = null;
                return;
            }
            봕().Reset();
            _manager = session;
            _manager.볽().Reload();
            _manager.볽().Refresh();
            SetDisplaySelectedBlockInstanceOnly(봉.뵊(봁.볽));
            if (GetDisplaySelectedBlockInstanceOnly())
                뵡.뵊(볺.CompactMode);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            if (DisplayConduitIsActive(e))
                e.IncludeBoundingBox(_manager.볽().GetAnchor().GetBounds());
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (DisplayConduitIsActive(e))
            {
                _manager.볽().GetAnchor().Draw(e, !GetDisplaySelectedBlockInstanceOnly());
                _manager.볽().Draw(e);   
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
                봕().봗().Draw(_manager.볽(), e);
            else if (_manager.볨() == 봒.봕)
            {
                float width = 15f * e.Display.DpiScale;
                
                PointF center = new PointF(e.Display.Viewport.Bounds.Width - width * 0.7f, e.Display.Viewport.Bounds.Top + width * 0.7f);
                var color = _manager.봗().뵊() == 봰.뵊 ? System.Drawing.Color.FromArgb(50, 50, 180) : System.Drawing.Color.FromArgb(50, 100, 100);
                e.Display.DrawRoundedRectangle(center, width, width, width * 0.4f, System.Drawing.Color.White, 2 * e.Display.DpiScale, color);
            }
        }
        /// Checks whether all following conditions hold for DisplayConduit Draw Events
        private bool DisplayConduitIsActive(DrawEventArgs e)
        {
            return e.RhinoDoc != null && e.Viewport != null && _manager != null && !_pauseConduit && 
                   IsViewportActive(e.Viewport.ViewportType, _manager.볧());
        }

        /// Checks whether the viewport type matches the active space of the session
        private bool IsViewportActive(ViewportType vp, ActiveSpace activeSpace)
        {
            if (activeSpace == ActiveSpace.ModelSpace)
                return vp == ViewportType.StandardModelingViewport || vp == ViewportType.DetailViewport;
            return activeSpace == ActiveSpace.PageSpace && vp == ViewportType.PageViewMainViewport;
        }

        public void 볽()
        {
            _manager?.볽().Dispose();
            GetResizePanel().Close();
        }
        
        /// <summary>
        /// Pauses the conduit's draw events while in use and requests an update when disposed.
        /// </summary>
        public class b : IDisposable
        {
            public b()
            {
                봚._pauseConduit = true;
                봚.뵊().뵈();
            }

            public void Dispose()
            {
                봚._pauseConduit = false;
                봚.뵊().봪();
            }
        }
    }
}
