/*
 * Ends an edit session when Escape is pressed outside a running command, and isolates a selection
 * by hiding the other editable objects. Start stores the document's next undo serial number. A
 * later Escape compares against it: if nothing has been recorded since, the block cancel command
 * runs; otherwise the block save command runs. SelectionFocus keeps each object's visibility from
 * before the first focus in a dictionary. Each focus or clear step adds a custom undo event
 * holding a copy of that dictionary, so undoing the step puts the dictionary back.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor
{
    internal static class EscapeKeyHandler
    {
        /// <summary>
        /// Undo serial number read at Start; the Escape handler compares the document's current
        /// value against it to decide whether anything was recorded during the session.
        /// </summary>
        private static uint startSerial;

        public static void Start()
        {
            startSerial = StateStack.Current().GetDocument().NextUndoRecordSerialNumber;
            // Removing before adding leaves exactly one subscription, even if Start is called
            // again without Stop.
            RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
            RhinoApp.EscapeKeyPressed += Keyboard_EscapeKeyPressed;
        }

        public static void Stop()
        {
            RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
        }

        private static void Keyboard_EscapeKeyPressed(object sender, EventArgs e)
        {
            if (StateStack.HasAny())
            {
                // While a command is running, Escape is left to that command and no session is
                // ended.
                if (!Command.InCommand())
                {
                    var session = StateStack.Current();
                    // The serial number only grows when undo records are added, so an unchanged
                    // value means there is nothing to keep. For example, with Start at 40, a value
                    // of 40 cancels and 41 saves.
                    if (session.GetDocument().NextUndoRecordSerialNumber <= startSerial)
                    {
                        RhinoApp.ExecuteCommand(session.GetDocument(), Commands.EditorCommands.BlockCancelCommand.Instance.EnglishName);
                    }
                    else
                    {
                        RhinoApp.ExecuteCommand(session.GetDocument(), Commands.EditorCommands.BlockSaveCommand.Instance.EnglishName);
                    }
                }
            }
            else
            {
                // With no session on the stack the handler prints the message and detaches itself,
                // so later presses no longer reach it.
                RhinoApp.WriteLine(Resources.StringResources.Message_EditObj_UnprepareUndoRedo);
                RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
            }
        }
    }

    internal class SelectionFocus
    {
        /// <summary>
        /// Copies the dictionary's entries into its own array, so later changes to the
        /// saved-visibility map do not alter what an undo restores.
        /// </summary>
        private readonly struct VisibilitySnapshot
        {
            private readonly KeyValuePair<Guid, ObjectVisibility>[] mEntries;
            public KeyValuePair<Guid, ObjectVisibility>[] Entries()
            {
                return mEntries;
            }
            public VisibilitySnapshot(
              Dictionary<Guid, ObjectVisibility> visibility)
            {
                mEntries = [.. visibility];
            }
        }

        private readonly EditSession mSession;
        private readonly Dictionary<Guid, ObjectVisibility> mSavedVisibility = new Dictionary<Guid, ObjectVisibility>();

        public SelectionFocus(EditSession session)
        {
            mSession = session;
        }

        /// <summary>
        /// Restores only the saved-visibility map from the snapshot and does not touch object
        /// visibility. It then clears redo records so the step cannot be replayed.
        /// </summary>
        private void UndoAction(object sender, CustomUndoEventArgs e)
        {
            if (e.Tag is VisibilitySnapshot snapshot)
            {
                mSavedVisibility.Clear();
                foreach (var keyValuePair in snapshot.Entries())
                {
                    mSavedVisibility[keyValuePair.Key] = keyValuePair.Value;
                }
                e.Document.ClearRedoRecords();
            }
        }

        public void Focus(HashSet<Guid> selectedIds)
        {
            // Objects outside the edit are removed from the selection first; if none remain, the
            // call falls through and clears the focus instead.
            selectedIds.ExceptWith(mSession.GetStateTracker().OutsideObjects().Keys);
            if (selectedIds != null && selectedIds.Count > 0)
            {
                var objects = mSession.GetStateTracker().EditableObjects();
                using (var undoRecord = new UndoRecords.Record(Resources.StringResources.Message_EditObj_FocusSelected + mSession.GetDisplayName() + Resources.StringResources.Name_BriroNo, mSession.GetDocument()))
                {
                    // The snapshot is taken before the loop adds new entries, so undo returns the
                    // map to its contents before this focus.
                    var snapshot = new VisibilitySnapshot(mSavedVisibility);
                    mSession.GetDocument().AddCustomUndoEvent(Resources.StringResources.Message_EditObj_FocusSelected + mSession.GetDisplayName() + Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), snapshot);
                    foreach (var rhinoObject in objects)
                    {
                        // Only the first recorded state is kept, so repeated focusing still
                        // remembers each object's visibility from before any focus. For example, a
                        // Locked object hidden by one focus is stored as Locked, not Hidden.
                        if (!mSavedVisibility.ContainsKey(rhinoObject.Id))
                        {
                            mSavedVisibility[rhinoObject.Id] = mSession.GetObjectModeController().GetVisibility(rhinoObject);
                        }
                        if (selectedIds.Contains(rhinoObject.Id))
                        {
                            mSession.GetObjectModeController().SetVisibility(ObjectVisibility.Normal, rhinoObject);
                        }
                        else
                        {
                            mSession.GetObjectModeController().SetVisibility(ObjectVisibility.Hidden, rhinoObject);
                        }
                    }
                    return;
                }
            }
            // An empty or fully filtered selection clears the focus, but only when something was
            // saved; otherwise nothing is recorded.
            if (mSavedVisibility.Count > 0)
            {
                using (var undoRecord = new UndoRecords.Record(Resources.StringResources.Message_EditObj_ClearFocus + mSession.GetDisplayName() + Resources.StringResources.Name_BriroNo, mSession.GetDocument()))
                {
                    var snapshot = new VisibilitySnapshot(mSavedVisibility);
                    mSession.GetDocument().AddCustomUndoEvent(Resources.StringResources.Message_EditObj_ClearFocus + mSession.GetDisplayName() + Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), snapshot);
                    RestoreSavedVisibility();
                }
            }
        }

        /// <summary>
        /// Re-applies the outside-object mode without redrawing. It then sets each editable object
        /// missing from the map to Normal, and returns mapped objects that are not currently normal
        /// to their saved state. Objects that are already normal are left as they are. The map is
        /// emptied afterwards.
        /// </summary>
        private void RestoreSavedVisibility()
        {
            if (mSavedVisibility.Count > 0)
            {
                mSession.GetOutsideObjectsDisplay().ApplyOutsideMode(false);

                foreach (var rhinoObject in mSession.GetStateTracker().EditableObjects())
                {
                    if (!mSavedVisibility.TryGetValue(rhinoObject.Id, out var originalState))
                    {
                        mSession.GetObjectModeController().SetVisibility(ObjectVisibility.Normal, rhinoObject);
                    }
                    else if (!rhinoObject.IsNormal)
                    {
                        mSession.GetObjectModeController().SetVisibility(originalState, rhinoObject);
                    }

                }
                mSavedVisibility.Clear();
            }
        }

        public void EndFocus()
        {
            RestoreSavedVisibility();
        }
    }
}
