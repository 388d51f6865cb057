/*
 * Lets the user pick one block instance and decides whether in-place editing may start on it. The
 * picked object is checked in turn against the space of the current edit session, transform
 * invertibility, linked-definition status and the definitions already being edited. The first
 * failing check prints a message and returns Failure or Cancel, and only an instance that passes
 * every check yields Success.
 */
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

namespace AlnoNor {
  internal static class BlockEditUtility {
    /// <summary>
    /// Returns Failure when nothing usable is picked or the instance is unusable, Cancel for linked
    /// or already-edited definitions, and Success otherwise; instance is still null on the returns
    /// that come before the object is read.
    /// </summary>
    public static Result PickInstanceToEdit(RhinoDoc doc, out InstanceObject instance)
    {
      instance = null;
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString(Strings.SelectBlockInstancePrompt(), 23));
      go.GeometryFilter = ObjectType.InstanceReference;
      go.ReferenceObjectSelect = false;
      go.EnablePreSelect(true, true);
      if(go.Get() != GetResult.Object) {
        go.Dispose();
        RhinoApp.WriteLine(Localization.LocalizeString(Strings.NoBlockInstanceSelected(), 25));
        return Result.Failure;
      }

      // The reference is read out before the getter is disposed.
      var objRef = go.Object(0);
      go.Dispose();
      if(objRef == null) {
        RhinoApp.WriteLine(Localization.LocalizeString(Strings.SelectedObjectNotValid(), 24));
        return Result.Failure;
      }

      instance = objRef.Object() as InstanceObject;

      #region 스페이스 체크
      // When a session is already open, the instance must lie in the same space as that session;
      // with an empty stack any space is accepted.
      if(StateStack.HasAny() && StateStack.Current().GetSpace() != instance.Attributes.Space) {
        RhinoApp.WriteLine(Messages.BlockInOtherSpace());
        Dialogs.ShowMessage(Messages.BlockInOtherSpace(), Messages.DialogTitle());
        return Result.Failure;
      }
      #endregion

      // An instance whose transform has no inverse, such as one scaled by zero along an axis, is
      // rejected here, before any session is built from it.
      if(instance.InstanceXform.TryGetInverse(out Transform inverse) == false) {
        RhinoApp.WriteLine(Messages.BlockTransformNotInvertible());
        return Result.Failure;
      }

      // Definitions whose update type is not Static are never edited in place: their source
      // archive is opened instead, and on failure the file is shown in a file browser and its path
      // in an edit box with the error; if the archive opened and its source changed, the linked
      // block is refreshed. Every path through this branch returns Cancel.
      if(instance.InstanceDefinition.UpdateType != InstanceDefinitionUpdateType.Static) {
        if(!SourceArchiveEditor.TryOpenSourceArchive(instance.InstanceDefinition, out bool sourceChanged, out string errorMessage)) {
          string sourceArchive = instance.InstanceDefinition.SourceArchive;
          var fileInfo = new FileInfo(sourceArchive);
          if(fileInfo.Exists) {
            Process.Start(Strings.ExplorerFileName(), Strings.ExplorerSelectArgument() + fileInfo.FullName + Strings.Quote());
          }
          Rhino.UI.Dialogs.ShowEditBox(Messages.DialogTitleNotice(), Messages.LinkedBlockNotEditable() + Strings.LinkedFileErrorNewLine() + errorMessage, sourceArchive, true, out string newSourceArchive);
        } else if(sourceChanged) {
          doc.InstanceDefinitions.RefreshLinkedBlock(instance.InstanceDefinition);
        }
        return Result.Cancel;
      }


      // A definition already on the edit stack cannot be opened again, so a block cannot be edited
      // inside one of its own open edits.
      if(StateStack.GetEditedDefinitionIndices().Contains(instance.InstanceDefinition.Index)) {
        RhinoApp.WriteLine(Messages.BlockAlreadyBeingEdited());
        return Result.Cancel;
      }

      if(instance is null) {
        RhinoApp.WriteLine(Localization.LocalizeString(Strings.NoBlockInstanceSelected(), 25));
        return Result.Failure;
      }
      return Result.Success;
    }
  }
}
