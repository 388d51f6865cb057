using Grasshopper;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace 뵊 {
  internal static class 뵏 {
    public static Result 뵊(RhinoDoc doc, out InstanceObject instance)
    {
      instance = null;
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString(a.bl.볽봌(), 23));
      go.GeometryFilter = ObjectType.InstanceReference;
      go.ReferenceObjectSelect = false;
      go.EnablePreSelect(true, true);
      if(go.Get() != GetResult.Object) {
        go.Dispose();
        RhinoApp.WriteLine(Localization.LocalizeString(a.bl.볽봼(), 25));
        return Result.Failure;
      }

      var objRef = go.Object(0);
      go.Dispose();
      if(objRef == null) {
        RhinoApp.WriteLine(Localization.LocalizeString(a.bl.볽봧(), 24));
        return Result.Failure;
      }

      instance = objRef.Object() as InstanceObject;

      #region 스페이스 체크
      if(볶.뵆() && 볶.뵊().볧() != instance.Attributes.Space) {
        RhinoApp.WriteLine(볱.ii());
        Dialogs.ShowMessage(볱.ii(), 볱.봻());
        return Result.Failure;
      }
      #endregion

      if(instance.InstanceXform.TryGetInverse(out Transform inverse) == false) {
        RhinoApp.WriteLine(볱.볶());
        return Result.Failure;
      }

      if(instance.InstanceDefinition.UpdateType != InstanceDefinitionUpdateType.Static) {
        if(!뵚.뵊(instance.InstanceDefinition, out bool flag, out string errorMessage)) {
          string str2 = instance.InstanceDefinition.SourceArchive;
          var fileInfo = new FileInfo(str2);
          if(fileInfo.Exists) {
            Process.Start(a.bl.볽봱(), a.bl.볽뵉() + fileInfo.FullName + a.bl.뵆뵌());
          }
          Rhino.UI.Dialogs.ShowEditBox(볱.봕봐(), 볱.봰() + a.bl.볽뵙() + errorMessage, str2, true, out string newSourceArchive);
        } else if(flag) {
          doc.InstanceDefinitions.RefreshLinkedBlock(instance.InstanceDefinition);
        }
        return Result.Cancel;
      }


      if(볶.볽().Contains(instance.InstanceDefinition.Index)) {
        RhinoApp.WriteLine(볱.뵖());
        return Result.Cancel;
      }

      if(instance is null) {
        RhinoApp.WriteLine(Localization.LocalizeString(a.bl.볽봼(), 25));
        return Result.Failure;
      }
      return Result.Success;
    }
  }
}
