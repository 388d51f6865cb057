using System.Collections.Generic;
using System.Linq;
using AlnoNor.Commands.EditorCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.UI;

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
            if (e.MouseButton == MouseButton.Left && StateStack.HasAny() && InstanceEditDC.Instance().MouseDown(e.ViewportPoint))
            {
                _clickAccepted = false;
                e.Cancel = true;
            }
        }

        protected override void OnEndMouseUp(MouseCallbackEventArgs e)
        {
            if (!StateStack.HasAny()) return;
            InstanceEditDC.Instance().MouseUp(e.ViewportPoint, e.View);
        }
        

        protected override void OnMouseDoubleClick(MouseCallbackEventArgs e)
        {
            if (e.MouseButton == MouseButton.Left && !e.CtrlKeyDown && !e.ShiftKeyDown && _clickAccepted)
            {
                var closeOnDoubleClick = Preferences.Get(Preference.DoubleClickCloses);
                if (closeOnDoubleClick) 
                    UsageReporter.Record(UsageId.DoubleClickClose);
                var saveOnDoubleClick = StateStack.HasAny() && !closeOnDoubleClick && NothingSelected(e.View.Document.Objects.GetObjectList(new ObjectEnumeratorSettings
                {
                    VisibleFilter = true,
                    NormalObjects = true,
                    ViewportFilter = e.View.ActiveViewport
                }));
                
                if (saveOnDoubleClick)
                {
                    if (IsPageView(e.View))
                    {
                        RhinoApp.WriteLine(Properties.Resources.DoubleClickSaveNotInPageView);
                        return;
                    }
                    e.Cancel = true;

                    if (StateStack.Current().GetSpace() == ActiveSpace.ModelSpace)
                    {
                        if (e.View.ActiveViewport.ViewportType == ViewportType.PageViewMainViewport)
                        {
                            RhinoApp.WriteLine(Properties.Resources.ERROR_DoubleClickSaveWrongSpace);
                            Dialogs.ShowMessage(Properties.Resources.ERROR_DoubleClickSaveWrongSpace, Properties.Resources.Attention);
                            return;
                        }
                    } else if (StateStack.Current().GetSpace() == ActiveSpace.PageSpace)
                    {
                        if (e.View.ActiveViewport.ViewportType == ViewportType.StandardModelingViewport || e.View.ActiveViewport.ViewportType == ViewportType.DetailViewport)
                        {
                            RhinoApp.WriteLine(Properties.Resources.ERROR_DoubleClickSaveWrongSpace);
                            Dialogs.ShowMessage(Properties.Resources.ERROR_DoubleClickSaveWrongSpace, Properties.Resources.Attention);
                            return;
                        }
                    } 
                    
                    UsageReporter.Record(UsageId.DoubleClickSave);
                    e.Cancel = InstanceEditDC.Instance().RunCommand(e.View.Document, BlockSaveCommand.Instance);
                }
                else
                {
                    GroupEditUtility.StartFromDoubleClick(e.View.Document, out bool accepted);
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
