/*
 * Keeps a pending user-chosen name apart from the name reported by the subclass. Display uses the
 * pending name when one is set and the current name otherwise, either abbreviated or wrapped into
 * 14-character lines. Subclasses supply CurrentName, TryAskNewName and ApplyName. PromptForName
 * stores the pending name and records an undo event carrying the previous one, and
 * ApplyPendingName hands the name to ApplyName. OutsideObjectsDisplay sets the visibility of
 * objects outside the edit from their original states in the state tracker, according to the
 * current outside mode, or puts those states back.
 */
using System;
using System.Text;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor
{
    internal abstract class NameHandler
    {
        private readonly EditSession mSession;
        /// <summary>
        /// Pending name; null or empty means none is set.
        /// </summary>
        private string mUserDefinedName;

        public abstract string CurrentName();
        protected abstract bool TryAskNewName(out string result);
        protected abstract bool ApplyName(string name);

        public NameHandler(EditSession session)
        {
            mSession = session;
        }

        public string UserDefinedName()
        {
            return mUserDefinedName;
        }

        private void UserDefinedName(string value)
        {
            mUserDefinedName = value;
        }

        public bool HasUserDefinedName()
        {
            return !string.IsNullOrEmpty(UserDefinedName());
        }

        public string GetDisplayName(bool abbreviate)
        {
            if (abbreviate)
            {
                if (!HasUserDefinedName())
                {
                    return Abbreviate(CurrentName());
                }
                return Abbreviate(UserDefinedName());
            }
            if (!HasUserDefinedName())
            {
                return WrapLines(CurrentName());
            }
            return WrapLines(UserDefinedName());
        }

        /// <summary>
        /// Inserts the column-change text after every 14th character, but not at the very end. For
        /// example, a 30-character text gets it after characters 14 and 28, while a 28-character
        /// text gets it only after 14. Text of 14 characters or fewer is returned unchanged.
        /// </summary>
        private static string WrapLines(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= 14)
            {
                return text;
            }
            var stringBuilder = new StringBuilder();
            int count = 0;
            foreach (var item in text)
            {
                stringBuilder.Append(item);
                count++;
                if (count % 14 == 0 && count < text.Length)
                {
                    stringBuilder.Append(Resources.StringResources.Message_EditObj_ColumnChange);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Null or empty text becomes the "none" message. Text longer than 14 characters keeps its
        /// first 5 and last 5 characters around the ellipsis; for a 20-character name these are
        /// characters 0 to 4 and 15 to 19.
        /// </summary>
        private static string Abbreviate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Resources.StringResources.Message_EditObj_None;
            }
            if (text.Length > 14)
            {
                return text.Substring(0, 5) + Resources.StringResources.UI_Ellipsis + text.Substring(text.Length - 5, 5);
            }
            return text;
        }

        public bool PromptForName()
        {
            if (TryAskNewName(out string resultName))
            {
                // The undo event is only added when the document is not already recording undo.
                // Its tag is the previous pending name, so an undo puts that name back.
                if (!mSession.GetDocument().UndoRecordingIsActive)
                {
                    using (var undoRecord = new UndoRecords.Record(Resources.StringResources.Message_EditObj_SetName + mSession.GetDisplayName() + Resources.StringResources.Name_BriroNo, mSession.GetDocument()))
                    {
                        mSession.GetDocument().AddCustomUndoEvent(Resources.StringResources.Message_EditObj_SetName + mSession.GetDisplayName() + Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), UserDefinedName());
                    }
                }
                UserDefinedName(resultName);
                InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
                mSession.GetDocument().Views.Redraw();
                // An accepted but empty entry still clears the pending name, yet returns false.
                return !string.IsNullOrEmpty(resultName);
            }
            return false;
        }

        private void UndoAction(object sender, CustomUndoEventArgs e)
        {
            // A null tag restores "no pending name". Redo records are cleared afterwards, so the
            // name change cannot be redone.
            UserDefinedName(e.Tag?.ToString());
            InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
            mSession.GetDocument().Views.Redraw();
            mSession.GetDocument().ClearRedoRecords();
        }

        public void ApplyPendingName()
        {
            // The pending name is cleared only when ApplyName succeeds, so after a failure it
            // stays displayed for another attempt. A pending name equal to the current one is left
            // in place.
            if (HasUserDefinedName() && UserDefinedName() != CurrentName() && ApplyName(UserDefinedName()))
            {
                UserDefinedName(null);
            }
        }
    }

    internal class OutsideObjectsDisplay
    {
        private readonly EditSession mSession;
        public OutsideObjectsDisplay(EditSession session)
        {
            mSession = session;
        }

        public void RestoreOutsideObjects()
        {
            foreach (var keyValuePair in mSession.GetStateTracker().OutsideObjects())
            {
                if (mSession.GetObjectModeController().TryFind(keyValuePair.Key, out RhinoObject rhinoObject))
                {
                    mSession.GetObjectModeController().SetVisibility(keyValuePair.Value, rhinoObject);
                }
            }
        }

        /// <summary>
        /// RestoreSavedVisibility passes false so that it can change further objects before any
        /// redraw.
        /// </summary>
        public void ApplyOutsideMode(bool redraw = true)
        {
            foreach (var keyValuePair in mSession.GetStateTracker().OutsideObjects())
            {
                if (mSession.GetObjectModeController().TryFind(keyValuePair.Key, out RhinoObject obj))
                {
                    mSession.GetObjectModeController().SetVisibility(VisibilityForMode(keyValuePair.Value, obj), obj);
                }
            }
            if (redraw)
            {
                mSession.GetDocument().Views.Redraw();
            }
        }

        /// <summary>
        /// Locked mode locks everything except objects that were originally hidden. Hidden mode
        /// hides all. SameBlocksOnly locks instances of the edited block and hides the rest.
        /// SameBlocksHidden hides those instances and locks the others unless they were originally
        /// hidden. Any other mode keeps the original state.
        /// </summary>
        private ObjectVisibility VisibilityForMode(ObjectVisibility original, RhinoObject obj)
        {
            var state = original;
            switch (mSession.GetInstanceModeSwitch().CurrentMode())
            {
                case OutsideMode.Locked:
                    {
                        if (original != ObjectVisibility.Hidden)
                        {
                            state = ObjectVisibility.Locked;
                        }
                        break;
                    }

                case OutsideMode.Hidden:
                    state = ObjectVisibility.Hidden;
                    break;
                case OutsideMode.SameBlocksOnly:
                    {
                        if (IsInstanceOfEditedBlock(obj))
                        {
                            state = ObjectVisibility.Locked;
                        }
                        else
                        {
                            state = ObjectVisibility.Hidden;
                        }
                        break;
                    }

                case OutsideMode.SameBlocksHidden:
                    {
                        if (IsInstanceOfEditedBlock(obj))
                        {
                            state = ObjectVisibility.Hidden;
                        }
                        else if (original != ObjectVisibility.Hidden)
                        {
                            state = ObjectVisibility.Locked;
                        }
                        break;
                    }
            }
            return state;
        }

        private bool IsInstanceOfEditedBlock(RhinoObject obj)
        {
            // True only in a block edit session, for an instance whose definition index matches
            // the block being edited.
            return mSession is Editing.BlockEditSession block && obj is InstanceObject instance && instance.InstanceDefinition.Index == block.GetEditedBlock().GetDefinitionIndex();
        }
    }
}
