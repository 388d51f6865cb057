/*
 * Maintains an edit record in each object's user data, holding one entry per session depth. Each
 * entry carries a flag mask plus the owning session's id and kind. Each session has its own
 * ObjectOperations, and entries are built by walking the chain of previous sessions, so the root
 * comes first. Methods create, check, merge, trim or remove these records; a record that does not
 * match the current session chain is replaced or rebuilt rather than merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlnoNor.Editor.EditInfo;
using Rhino;
using Rhino.DocObjects;

namespace AlnoNor
{
    internal class ObjectOperations
    {
        private readonly EditSession mSession;
        /// <summary>
        /// Filled on first use and then kept, so the session chain is read only once per instance.
        /// </summary>
        private ObjectOperations[] mOperationsByDepth;
        private ObjectOperations[] OperationsByDepth
        {
            get
            {
                if (mOperationsByDepth == null)
                {
                    mOperationsByDepth = OperationsToRoot().Reverse().ToArray();
                }
                return mOperationsByDepth;
            }
        }

        /// <summary>
        /// Yields the current session's operations first, then each previous one up to the root;
        /// the property reverses this order.
        /// </summary>
        private IEnumerable<ObjectOperations> OperationsToRoot()
        {
            for (var session = mSession; session != null; session = session.GetPrevious())
            {
                yield return session.GetObjectOperations();
            }
        }

        public ObjectOperations(EditSession session)
        {
            mSession = session;
        }

        public virtual EditRecord NewRecord(Guid objectId)
        {
            // A new record marks Created at the current depth only.
            return NewRecord(objectId, EditFlags.Created, false);
        }

        protected EditRecord NewRecord(
          Guid objectId,
          EditFlags mask,
          bool applyToAll = false)
        {
            var operations = OperationsByDepth;
            var entries = new EditEntry[operations.Length];
            for (int index = 0; index < operations.Length; ++index)
            {
                // Unless applyToAll is set, only the current depth gets the mask. For example, at
                // depth 2 in a three-session chain the masks are [None, None, mask].
                var depthMask = applyToAll ? mask :
                    index == mSession.GetDepth() ? mask : EditFlags.None;
                entries[index] = operations[index].NewEntry(depthMask);
            }
            return new EditRecord(objectId, entries);
        }

        /// <summary>
        /// Reissues every entry with the current chain's session ids. The current depth gets the
        /// mask, which replaces rather than merges. Other depths keep their old masks where the old
        /// record has them, and get None otherwise. For example, old masks [A, B] at depth 2 become
        /// [A, B, mask].
        /// </summary>
        private EditRecord RebuildRecord(
          Guid objectId,
          EditFlags mask,
          EditRecord existing)
        {
            var operations = OperationsByDepth;
            var entries = new EditEntry[operations.Length];
            for (int index = 0; index < operations.Length; ++index)
            {
                EditFlags depthMask;
                if (index == mSession.GetDepth())
                {
                    depthMask = mask;
                }
                else if (index < existing.GetEntries().Length)
                {
                    depthMask = existing.GetEntries()[index].GetMask();
                }
                else
                {
                    depthMask = EditFlags.None;
                }
                entries[index] = operations[index].NewEntry(depthMask);
            }
            return new EditRecord(objectId, entries);
        }

        private EditEntry NewEntry(EditFlags mask)
        {
            return new EditEntry(mask, mSession.GetSessionId(), mSession.GetKind());
        }

        /// <summary>
        /// Objects in a different space than the session are rejected. A record with the same
        /// object id that matches the session is kept. Any other case overwrites the record with a
        /// fresh Created one, dropping earlier masks.
        /// </summary>
        public bool EnsureRecord(RhinoObject rhObj)
        {
            if (mSession.GetSpace() != rhObj.Attributes.Space)
            {
                return false;
            }
            if (ObjectDataExtensions.TryGetEditRecord(rhObj, out EditRecord record))
            {
                if (record.GetObjectId() != rhObj.Id || !record.MatchesSession(mSession, out _))
                {
                    return WriteNewRecord(rhObj);
                }
                return true;
            }
            else
            {
                return WriteNewRecord(rhObj);
            }
        }

        private bool WriteNewRecord(RhinoObject rhObj)
        {
            return NewRecord(rhObj.Id).WriteTo(rhObj.GetOrCreateUserData());
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure decides the status. The mask is set
        /// before the session-id check, so an OtherSession result still reports the stored mask.
        /// For example, at depth 1 a record with one entry gives NoEntryAtDepth.
        /// </summary>
        public EditRecordStatus Classify(
          RhinoObject rhObj,
          out EditFlags mask,
          out EditRecord record)
        {
            mask = EditFlags.None;
            BriroNoUserData userData;
            if (rhObj == null || !rhObj.TryGetUserData(out userData))
            {
                record = default;
                return EditRecordStatus.NoRecord;
            }
            // A negative depth means there is no active session.
            if (mSession.GetDepth() < 0)
            {
                record = default;
                return EditRecordStatus.NoSession;
            }
            record = userData.ToEditRecord();
            if (!record.IsValid())
            {
                return EditRecordStatus.Invalid;
            }
            if (record.GetObjectId() != rhObj.Id)
            {
                return EditRecordStatus.OtherObject;
            }
            if (mSession.GetDepth() >= record.GetEntries().Length)
            {
                return EditRecordStatus.NoEntryAtDepth;
            }
            var entry = record.GetEntries()[mSession.GetDepth()];
            mask = entry.GetMask();
            if (mSession.GetSessionId() != entry.GetHashNumber())
            {
                return EditRecordStatus.OtherSession;
            }
            return EditRecordStatus.Valid;
        }

        public EditFlags AddMask(
          RhinoObject rhObj,
          EditFlags mask)
        {
            if (rhObj == null || mSession.GetSpace() != rhObj.Attributes.Space)
            {
                return EditFlags.None;
            }
            BriroNoUserData briroNoUserData = rhObj.GetOrCreateUserData();
            var record = briroNoUserData.ToEditRecord();
            // An invalid record, or one copied from another object, is replaced by a new record
            // carrying only this mask at the current depth.
            if (!record.IsValid() || record.GetObjectId() != rhObj.Id)
            {
                record = NewRecord(rhObj.Id, mask, false);
                record.WriteTo(briroNoUserData);
                return mask;
            }
            if (!record.MatchesSession(mSession, out _))
            {
                record = RebuildRecord(rhObj.Id, mask, record);
                record.WriteTo(briroNoUserData);
                return mask;
            }
            // Merges into the current depth's entry and returns the combined flags. If that fails,
            // a message is printed, but the record is still written and the resulting state
            // returned.
            if (!record.AddMask(mSession.GetDepth(), mask, out EditFlags state))
            {
                RhinoApp.WriteLine(Resources.StringResources.Message_EditObj_EditObjectState_Head + mSession.GetDisplayName() + Resources.StringResources.Message_EditObj_EditObjectState_Miss);
            }
            record.WriteTo(briroNoUserData);
            return state;
        }

        public void RemoveMask(
          RhinoObject rhObj,
          EditFlags mask)
        {
            BriroNoUserData userData;
            if (rhObj == null || !rhObj.TryGetUserData(out userData))
            {
                return;
            }

            var record = userData.ToEditRecord();
            // The record is left untouched unless it is valid, belongs to this object and matches
            // the session.
            if (!record.IsValid() || record.GetObjectId() != rhObj.Id || !record.MatchesSession(mSession, out _))
            {
                return;
            }

            record.RemoveMask(mSession.GetDepth(), mask);
            record.WriteTo(userData);
        }

        public void RemoveEntries(RhinoObject rhObj)
        {
            if (rhObj != null && rhObj.TryGetUserData(out BriroNoUserData userData))
            {
                var record = userData.ToEditRecord();
                // Above the root, nothing changes when KeepBelow reports false.
                if (mSession.GetDepth() > 0 && !record.KeepBelow(mSession.GetDepth()))
                {
                    return;
                }
                // At the root, or once every mask is empty, the user data is removed entirely
                // instead of storing an empty record.
                if (mSession.GetDepth() == 0 || record.AllMasksEmpty())
                {
                    UserDataAccess.RemoveUserData(rhObj.Attributes, userData);
                    return;
                }
                record.WriteTo(userData);
            }
        }

        public void RemoveEntries(IEnumerable<RhinoObject> rhObjs)
        {
            foreach (var rhObj in rhObjs)
            {
                RemoveEntries(rhObj);
            }
        }

        public void RemoveDeeperEntries(RhinoObject rhObj)
        {
            if (rhObj != null && rhObj.TryGetUserData(out BriroNoUserData userData))
            {
                var record = userData.ToEditRecord();
                // The record is written back only when KeepUpTo returns true.
                if (record.KeepUpTo(mSession.GetDepth()))
                {
                    record.WriteTo(userData);
                }
            }
        }
    }
}
