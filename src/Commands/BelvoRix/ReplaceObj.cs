/*
 * Swaps one object for another's geometry. The user picks an object to replace and then a
 * replacement. Both are deleted, and a single new object is added with the replacement's geometry
 * and the replaced object's attributes. Picking the same object twice returns Nothing and changes
 * nothing.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;

namespace AlnoNor.Commands.BelvoRix
{
    public class ReplaceObj : Command
    {
        public ReplaceObj()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.ReplaceObjectId());
        
        public static ReplaceObj Instance { get; private set; }

        public override string EnglishName => Strings.ReplaceObjectName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)217);

            ObjRef source;
            if (RhinoGet.GetOneObject(Strings.SelectObjectToReplacePrompt(), false, ObjectType.AnyObject, out source) != Result.Success)
            {
                return Result.Cancel;
            }

            // Deselects the first pick before the second prompt.
            doc.Objects.Select(source, false);
            doc.Views.Redraw();

            ObjRef target;
            if (RhinoGet.GetOneObject(Strings.SelectReplacementObjectPrompt(), false, ObjectType.AnyObject, out target) != Result.Success)
            {
                return Result.Cancel;
            }

            Guid sourceGuid = source.ObjectId;
            Guid targetId = target.ObjectId;

            if (sourceGuid == targetId)
            {
                return Result.Nothing;
            }

            // Both copies are taken before the deletes below, because the originals are gone once
            // deleted.
            var sourceAttributes = source.Object().Attributes.Duplicate();
            var targetGeometry = target.Object().DuplicateGeometry();

            doc.Objects.Delete(source, true);
            doc.Objects.Delete(target, true);
            
            doc.Objects.Add(targetGeometry, sourceAttributes);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
