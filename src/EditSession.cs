/*
 * Base of an edit session: it owns the per-session helpers, pushes itself onto StateStack when
 * entered or reopened, and pops itself when saved or cancelled. Enter and Reopen store the stack
 * depth and the previous session, then give the depth and the edited ids to the state tracker
 * before calling the subclass hook. Enter also adds a custom undo event that cancels the session
 * if it is undone. SaveAndExit and CancelAndExit both unsubscribe the close watcher, end selection
 * focus and run the subclass hook, and both finish through FinishExit, which pops the stack and
 * restores the previous session. Subclasses supply the tracker, name handler, steps, mode and
 * edited ids.
 */
using System;

namespace AlnoNor
{
    internal abstract class EditSession
    {
        /// <summary>
        /// Session number taken from EditDataConverter when the instance is created; GetSessionId
        /// returns it unchanged.
        /// </summary>
        private readonly ushort id = EditDataConverter.NewHashNumber();
        private readonly EditKind kind;
        private readonly Rhino.RhinoDoc doc;
        /// <summary>
        /// Stays -1 until Enter or Reopen stores the value that StateStack.Push returns.
        /// </summary>
        private int depth = -1;
        /// <summary>
        /// Session that was on top of the stack when this one was pushed, or null; FinishExit gives
        /// it back to InstanceEditDC.
        /// </summary>
        private EditSession previous;
        private readonly InstanceModeSwitch instanceModeSwitch;
        private readonly OutsideObjectsDisplay display;
        private readonly ObjectModeController objectModeController;
        private readonly Rhino.DocObjects.ActiveSpace space;
        /// <summary>
        /// Subscribed at the end of a successful Enter or Reopen and unsubscribed first on each
        /// exit.
        /// </summary>
        private readonly DocumentCloseWatcher watcher;
        private readonly SelectionFocus selectionFocus;

        #region properties
        
        public abstract ObjectOperations GetObjectOperations();

        public abstract EditStateTracker GetStateTracker();

        public abstract NameHandler GetNameHandler();

        protected abstract System.Collections.Generic.IEnumerable<Guid> GetEditedObjectIds();

        public abstract AddObjectsStepBase GetAddObjectsStep();

        public abstract RemoveObjectsStepBase GetRemoveObjectsStep();

        public abstract EditMode GetEditMode();
        
        public ushort GetSessionId()
        {
            return this.id;
        }

        public EditKind GetKind()
        {
            return this.kind;
        }

        public string GetDisplayName()
        {
            if (this.GetKind() != EditKind.Block)
                return Strings.GroupSessionNamePrefix() + this.GetNameHandler().CurrentName() + Strings.ClosingParenthesis();
            else
                return Strings.BlockSessionNamePrefix() + this.GetNameHandler().CurrentName() + Strings.ClosingParenthesis();
        }

        public Rhino.RhinoDoc GetDocument()
        {
            return this.doc;
        }

        public int GetDepth()
        {
            return this.depth;
        }

        private void SetDepth(int value)
        {
            this.depth = value;
        }

        public EditSession GetPrevious()
        {
            return this.previous;
        }

        private void SetPrevious(EditSession value)
        {
            this.previous = value;
        }

        public bool IsNestedInSameKind()
        {
            // True only when a previous session exists and has the same kind, for example a group
            // edit opened inside another group edit.
            return this.GetPrevious() != null && this.GetPrevious().GetKind() == this.GetKind();
        }

        public InstanceModeSwitch GetInstanceModeSwitch()
        {
            return this.instanceModeSwitch;
        }

        public OutsideObjectsDisplay GetOutsideObjectsDisplay()
        {
            return this.display;
        }

        public ObjectModeController GetObjectModeController()
        {
            return this.objectModeController;
        }

        public Rhino.DocObjects.ActiveSpace GetSpace()
        {
            return this.space;
        }

        public SelectionFocus GetSelectionFocus()
        {
            return this.selectionFocus;
        }

        #endregion properties

        /// <summary>
        /// The helpers receive this before the derived constructor body runs, so derived fields
        /// such as the state tracker are still null at that point, and any derived getter called
        /// from a helper constructor returns null.
        /// </summary>
        public EditSession(EditKind kind, Rhino.RhinoDoc doc, Rhino.DocObjects.ActiveSpace space)
        {
            this.kind = kind;
            this.space = space;
            this.doc = doc;

            this.objectModeController = new ObjectModeController(this);
            this.instanceModeSwitch = new InstanceModeSwitch(this);
            this.display = new OutsideObjectsDisplay(this);
            this.selectionFocus = new SelectionFocus(this);
            this.watcher = new DocumentCloseWatcher(this);
        }

        #region methods
        #region Methods
        /// <summary>
        /// Returns false when ending focus or OnSave throws. The error is printed, and FinishExit
        /// still runs, so the session leaves the stack either way.
        /// </summary>
        public bool SaveAndExit()
        {
            using (new ObjectEventWatcher.IgnoreScope())
            {
                var result = true;

                this.BeginExit();

                try
                {
                    this.GetSelectionFocus().EndFocus();
                    this.OnSave();

                    UsageReporter.Record(UsageId.GroupEditClosed);
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(Strings.CouldNotSavePrefix() + this.GetDisplayName() + Strings.ErrorDetailSeparator() + e.Message);
                    result = false;
                }
                finally
                {
                    this.FinishExit();
                }

                return result;
            }
        }

        /// <summary>
        /// Follows the same sequence as SaveAndExit, but runs OnCancel and records a different
        /// usage id; a failure is reported as false.
        /// </summary>
        public bool CancelAndExit()
        {
            using (new ObjectEventWatcher.IgnoreScope())
            {
                var result = true;

                this.BeginExit();

                try
                {
                    this.GetSelectionFocus().EndFocus();
                    this.OnCancel();

                    UsageReporter.Record(UsageId.GroupEditUndone);
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(Strings.CouldNotCancelPrefix() + this.GetDisplayName() + Strings.ErrorDetailSeparator() + e.Message);
                    result = false;
                }
                finally
                {
                    this.FinishExit();
                }

                return result;
            }
        }

        /// <summary>
        /// Re-enters without creating an undo record and passes true to tell the state tracker it
        /// is reopening. If any step throws, the session is popped again so the stack keeps no
        /// half-opened entry.
        /// </summary>
        public bool Reopen()
        {
            using (new ObjectEventWatcher.IgnoreScope())
            {
                var result = true;

                try
                {
                    EditSession previousSession;
                    this.SetDepth(StateStack.Push(this, out previousSession));
                    this.SetPrevious(previousSession);

                    // Selection is cleared before the tracker is initialized, so no object from
                    // the outer context stays selected inside the session.
                    this.GetDocument().Objects.UnselectAll();

                    this.GetStateTracker().Initialize(this.GetDepth(), this.GetEditedObjectIds(), true);

                    this.OnReopen();

                    EscapeKeyHandler.Start();
                    this.watcher.Subscribe();

                    UsageReporter.Record(UsageId.GroupEditReopened);
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(Strings.CouldNotStartEditingPrefix() + this.GetDisplayName() + Strings.ErrorDetailSeparator() + e.Message);
                    result = false;

                    if (!StateStack.Pop(this))
                        Rhino.RhinoApp.WriteLine(Strings.CouldNotRemovePrefix() + this.GetDisplayName() + Strings.FromEditStackSuffix());
                }

                return result;
            }
        }

        /// <summary>
        /// Starts a new session. The undo event is added before the push and is tagged with this
        /// session, so undoing it later cancels the session through OnEnterUndone.
        /// </summary>
        public bool Enter()
        {
            using (new ObjectEventWatcher.IgnoreScope())
            {
                var result = true;

                try
                {
                    using (new UndoRecords.Record(Strings.EditUndoPrefix() + this.GetDisplayName() + Strings.ClosingParenthesis(), this.GetDocument()))
                        this.GetDocument().AddCustomUndoEvent(Strings.EditUndoPrefix() + this.GetDisplayName() + Strings.ClosingParenthesis(), this.OnEnterUndone, this);

                    EditSession previousSession;
                    this.SetDepth(StateStack.Push(this, out previousSession));
                    this.SetPrevious(previousSession);

                    UndoRecords.EndPendingRecord(this.GetDocument(), true);
                    this.GetDocument().Objects.UnselectAll();

                    this.GetStateTracker().Initialize(this.GetDepth(), this.GetEditedObjectIds(), false);

                    this.OnEnter();
                    // InstanceEditDC is pointed at this session only after OnEnter succeeds; on
                    // exit it is pointed back to the previous session.
                    InstanceEditDC.Instance().SetSession(this);

                    this.GetDocument().Views.Redraw();

                    EscapeKeyHandler.Start();
                    this.watcher.Subscribe();
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(Strings.CouldNotStartEditingPrefix() + this.GetDisplayName() + Strings.ErrorDetailSeparator() + e.Message);
                    result = false;
                }

                return result;
            }
        }

        /// <summary>
        /// Acts only when the tagged session is still the top of StateStack. Redo records are
        /// cleared afterwards so the cancelled edit cannot be redone.
        /// </summary>
        private void OnEnterUndone(object sender, Rhino.Commands.CustomUndoEventArgs args)
        {
            var session = args.Tag as EditSession;

            if (session != null && StateStack.Current() == session)
            {
                this.CancelAndExit();
                args.Document.ClearRedoRecords();
            }
        }

        private void BeginExit()
        {
            this.watcher.Unsubscribe();
        }

        /// <summary>
        /// OnExit errors are only printed. The finally block always pops the stack, restores the
        /// previous session, ends the pending undo record with false and redraws, so the document
        /// returns to the outer context even after a failure.
        /// </summary>
        private void FinishExit()
        {
            try
            {
                this.OnExit();
            }
            catch (Exception e)
            {
                Rhino.RhinoApp.WriteLine(Strings.ErrorWhileClosingPrefix() + this.GetDisplayName() + Strings.ErrorDetailSeparator() + e.Message);
            }
            finally
            {
                if (!StateStack.Pop(this))
                    Rhino.RhinoApp.WriteLine(Strings.CouldNotRemovePrefix() + this.GetDisplayName() + Strings.FromEditStackSuffix());

                InstanceEditDC.Instance().SetSession(this.GetPrevious());
                UndoRecords.EndPendingRecord(this.GetDocument(), false);
                this.GetDocument().Views.Redraw();
            }
        }

        /// <summary>
        /// Subclass hooks: OnEnter and OnReopen run after the push and the tracker setup, OnSave or
        /// OnCancel run before OnExit, and OnExit runs inside FinishExit before the pop.
        /// </summary>
        protected abstract void OnExit();

        protected abstract void OnEnter();

        protected abstract void OnReopen();

        protected abstract void OnSave();

        protected abstract void OnCancel();

        #endregion Methods
        #endregion
    }
}
