using System.Collections.Generic;
using System.Linq;
using AlnoNor.Commands.EditorCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.UI;
using 뵊;

namespace AlnoNor
{
    class InstanceEditMC: MouseCallback
    {
        private static InstanceEditMC _instance;
        public static InstanceEditMC Get()
        {
            if (_instance == null)
                _instance = new InstanceEditMC();
            return _instance;
        }

        bool _clickAccepted = true;

        private InstanceEditMC() { }

        protected override void OnMouseDown(MouseCallbackEventArgs e)
        {
            _clickAccepted = true;
            if (e.MouseButton == MouseButton.Left && 볶.뵆() && 봚.뵊().MouseDown(e.ViewportPoint))
            {
                _clickAccepted = false;
                e.Cancel = true;
            }
        }

        protected override void OnEndMouseUp(MouseCallbackEventArgs e)
        {
            if (!볶.뵆()) return;
            봚.뵊().MouseUp(e.ViewportPoint, e.View);
        }
        

        protected override void OnMouseDoubleClick(MouseCallbackEventArgs e)
        {
            if (e.MouseButton == MouseButton.Left && !e.CtrlKeyDown && !e.ShiftKeyDown && _clickAccepted)
            {
                var closeOnDoubleClick = 봉.뵊(봁.본);
                if (closeOnDoubleClick) 
                    뵡.뵊(볺.DoubleClickClose);
                var selection = 볶.뵆() && !closeOnDoubleClick && NothingSelected(e.View.Document.Objects.GetObjectList(new ObjectEnumeratorSettings
                {
                    VisibleFilter = true,
                    NormalObjects = true,
                    ViewportFilter = e.View.ActiveViewport
                }));
                
                if (selection)
                {
                    if (IsPageView(e.View))
                    {
                        RhinoApp.WriteLine(Properties.Resources.OverlaySwitched);
                        return;
                    }
                    e.Cancel = true;

                    if (볶.뵊().볧() == ActiveSpace.ModelSpace)
                    {
                        if (e.View.ActiveViewport.ViewportType == ViewportType.PageViewMainViewport)
                        {
                            RhinoApp.WriteLine(Properties.Resources.ERROR_MouseFunctionality);
                            Dialogs.ShowMessage(Properties.Resources.ERROR_MouseFunctionality, Properties.Resources.Attention);
                            return;
                        }
                    } else if (볶.뵊().볧() == ActiveSpace.PageSpace)
                    {
                        if (e.View.ActiveViewport.ViewportType == ViewportType.StandardModelingViewport || e.View.ActiveViewport.ViewportType == ViewportType.DetailViewport)
                        {
                            RhinoApp.WriteLine(Properties.Resources.ERROR_MouseFunctionality);
                            Dialogs.ShowMessage(Properties.Resources.ERROR_MouseFunctionality, Properties.Resources.Attention);
                            return;
                        }
                    } 
                    
                    뵡.뵊(볺.DoubleClickSave);
                    e.Cancel = 봚.뵊().RunCommand(e.View.Document, BlockSaveCommand.Instance);
                }
                else
                {
                    뵂.뵊(e.View.Document, out bool accepted);
                    e.Cancel = accepted;
                }
            }
        }

        
        private bool NothingSelected(IEnumerable<RhinoObject> rhinoObjects)
        {
            return !rhinoObjects.Any(obj => obj.IsSelected(true) > 0);
        }

        private static bool IsPageView(RhinoView view)
        {
            return view is RhinoPageView && view.ActiveViewport.ViewportType == ViewportType.PageViewMainViewport;
        }
    }
}
