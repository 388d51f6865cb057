/*
 * Re-inserts the selected block instances so that their placement drops unwanted scaling, keeping
 * each instance's definition and attributes. Two toggles decide which instances qualify and what
 * is kept. The uniform-scale toggle widens the set from non-uniformly scaled instances to any
 * non-rigid one. The rotation toggle keeps only the insertion point instead of position plus
 * orientation. Matching instances are gathered first, all of them are deleted, and then
 * replacements are added, selected and counted.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System.Collections.Generic;
using AlnoNor.Helpers;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class BlockResetCommand : Command
    {
        private static BlockResetCommand _instance;

        public BlockResetCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(CommandStatement.BlockResetId());

        ///<summary>The only instance of the BlockResetCommand command.</summary>
        public static BlockResetCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => CommandStatement.BlockResetName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.BlockReset);
            var go = new OptionGetter(doc, Briritix_Util.BlockResetPrompt(), this, true, true);
            string uniformScaleOption = Briritix_Util.UniformScaleOption();
            string rotationOption = Briritix_Util.RotationOption();
            // Both toggles start false, so by default only non-uniformly scaled instances are
            // reset, and their orientation is kept.
            go.AddToggle(uniformScaleOption, false, Briritix_Util.UniformScaleKeep(), Briritix_Util.UniformScaleReset());
            go.AddToggle(rotationOption, false, Briritix_Util.RotationKeep(), Briritix_Util.RotationReset());

            // Only Cancel aborts; any other result goes on with the current toggle values.
            if (go.Get() == GetResult.Cancel)
            {
                go.Dispose();
                return Result.Cancel;
            }

            bool resetUniformScale = go.GetBool(uniformScaleOption);
            bool resetRotation = go.GetBool(rotationOption);
            go.Dispose();

            List<Guid> guids = new List<Guid>();
            List<int> definitionIndices = new List<int>();
            var transforms = new List<Transform>();
            var attributes = new List<ObjectAttributes>();

            foreach (RhinoObject rhinoObject in doc.Objects)
            {
                // Only instance references whose IsSelected(false) reports 2 are considered.
                if (!(rhinoObject.ObjectType == ObjectType.InstanceReference & rhinoObject.IsSelected(false) == 2)) continue;

                var instance = rhinoObject.Geometry as InstanceReferenceGeometry;
                // With the uniform-scale toggle on, any transform that is not rigid qualifies,
                // uniform scale included; otherwise only transforms that are not similarities
                // qualify, so uniformly scaled or rotated blocks are kept as they are.
                if (resetUniformScale && instance.Xform.RigidType != TransformRigidType.NotRigid)
                    continue;
                else if (!resetUniformScale && instance.Xform.SimilarityType != TransformSimilarityType.NotSimilarity)
                    continue;

                Transform transform;
                if (resetRotation)
                {
                    // Mapping the origin through the instance transform gives the insertion point.
                    // For example, scale 2 with a move to (5,0,0) gives a pure translation by
                    // (5,0,0).
                    Point3d p = Point3d.Origin;
                    p.Transform(instance.Xform);
                    transform = Transform.Translation(new Vector3d(p));
                }
                else
                {
                    // The transformed world XY plane carries the insertion point and orientation,
                    // and PlaneToPlane rebuilds the placement from that plane alone, leaving out
                    // the scale.
                    Plane plane = Plane.WorldXY;
                    plane.Transform(instance.Xform);
                    transform = Transform.PlaneToPlane(Plane.WorldXY, plane);
                }

                guids.Add(rhinoObject.Id);
                transforms.Add(transform);
                // The definition index and attributes are captured now, because the source objects
                // are deleted before the replacements are added.
                definitionIndices.Add(doc.InstanceDefinitions.FindId(instance.ParentIdefId).Index);
                attributes.Add(rhinoObject.Attributes);
            }

            if (guids.Count > 0)
            {
                doc.Objects.Delete(guids, true);
                guids.Clear();
                for (int i = 0; i < definitionIndices.Count; i++)
                  guids.Add(doc.Objects.AddInstanceObject(definitionIndices[i], transforms[i], attributes[i]));

                doc.Objects.Select(guids);
                RhinoApp.WriteLine(string.Format(Briritix_Util.BlockCountMessage(), guids.Count));
                
                return Result.Success;
            }
            // Nothing qualified, so the message names whichever kind of instance the toggle was
            // looking for.
            if (resetUniformScale)
                RhinoApp.WriteLine(Briritix_Util.NoScaledBlocksMessage());
            else
                RhinoApp.WriteLine(Briritix_Util.NoNonUniformBlocksMessage());

            return Result.Nothing;
        }
    }
}
