/*
 * Object operations for group sessions; a new record for an id starts with the Created flag, and
 * everything else is inherited.
 */
using Rhino;
using System;
using Rhino.DocObjects;

namespace AlnoNor
{
    internal class GroupObjectOperations : ObjectOperations
    {
        public GroupObjectOperations(GroupEditSession owner) : base(owner)
        {
        }

        public override EditRecord NewRecord(Guid id)
        {
            return this.NewRecord(id, EditFlags.Created, true);
        }
    }
}
