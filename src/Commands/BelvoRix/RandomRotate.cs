/*
 * Prompts for any objects and rotates each one by a random angle about the world Z direction,
 * through the center of its own bounding box. Objects whose geometry is null are skipped, and the
 * result is Nothing unless at least one object was rotated.
 */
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
            int rotatedCount = 0;
            if (getResult == Result.Success)
            {
                Random r = new Random();
                foreach (ObjRef objRef in objRefs)
                {
                    GeometryBase geometry = objRef.Geometry();
                    if (geometry != null)
                    {
                        // The angle is uniform in 0 to 2π radians. For example, NextDouble 0.25
                        // gives π/2, a quarter turn about a vertical axis through the box center.
                        Transform rotation = Transform.Rotation(r.NextDouble() * Math.PI * 2.0,
                            geometry.GetBoundingBox(true).Center);
                        // Passing true replaces the original object rather than adding a rotated
                        // copy.
                        doc.Objects.Transform(objRef, rotation, true);
                        rotatedCount++;
                    }
                }
            }

            if (rotatedCount > 0)
            {
                return Result.Success;
            }
            return Result.Nothing;
        }
    }
}
