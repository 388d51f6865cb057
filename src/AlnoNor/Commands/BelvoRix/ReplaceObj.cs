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

        public override Guid Id => new Guid(a.bl.본봛());
        
        public static ReplaceObj Instance { get; private set; }

        public override string EnglishName => a.bl.본뵢();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            global::뵊.뵡.뵊((global::뵊.볺)217);

            ObjRef source;
            if (RhinoGet.GetOneObject(a.bl.본봡(), false, ObjectType.AnyObject, out source) != Result.Success)
            {
                return Result.Cancel;
            }

            doc.Objects.Select(source, false);
            doc.Views.Redraw();

            ObjRef target;
            if (RhinoGet.GetOneObject(a.bl.본볫(), false, ObjectType.AnyObject, out target) != Result.Success)
            {
                return Result.Cancel;
            }

            Guid sourceGuid = source.ObjectId;
            Guid targetId = target.ObjectId;

            if (sourceGuid == targetId)
            {
                return Result.Nothing;
            }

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
