using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.DocObjects;

namespace AlnoNor.Commands.BelvoRix
{
    public class RandomRotate : Command
    {
        public RandomRotate()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.RandomRotateId());

        public static RandomRotate Instance { get; private set; }

        public override string EnglishName => Strings.RandomRotateName();

        ///<returns>command result</returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)215);

            ObjRef[] objRefs;
            Result getResult = RhinoGet.GetMultipleObjects(Strings.SelectObjectsPrompt(), false, ObjectType.AnyObject, out objRefs);
            int changeingPositions = 0;
            if (getResult == Result.Success)
            {
                Random r = new Random();
                foreach (ObjRef objRlef in objRefs)
                {
                    GeometryBase geometry = objRlef.Geometry();
                    if (geometry != null)
                    {
                        Transform m = Transform.Rotation(r.NextDouble() * Math.PI * 2.0,
                            geometry.GetBoundingBox(true).Center);
                        doc.Objects.Transform(objRlef, m, true);
                        changeingPositions++;
                    }
                }
            }

            if (changeingPositions > 0)
            {
                return Result.Success;
            }
            return Result.Nothing;
        }
    }
}
