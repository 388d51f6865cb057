using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System.Collections.Generic;
using AlnoNor.Helpers;
using AlnoNor;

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
            var go = new 봎(doc, Briritix_Util.BlockResetPrompt(), this, true, true);
            string optSameroT = Briritix_Util.UniformScaleOption();
            string optBothPosition = Briritix_Util.RotationOption();
            go.뵊(optSameroT, false, Briritix_Util.UniformScaleKeep(), Briritix_Util.UniformScaleReset());
            go.뵊(optBothPosition, false, Briritix_Util.RotationKeep(), Briritix_Util.RotationReset());

            if (go.뵊() == GetResult.Cancel)
            {
                go.Dispose();
                return Result.Cancel;
            }

            bool sameroT = go.뵊(optSameroT);
            bool bothPosition = go.뵊(optBothPosition);
            go.Dispose();

            List<Guid> guids = new List<Guid>();
            List<int> definitionIndex = new List<int>();
            var transforms = new List<Transform>();
            var attributes = new List<ObjectAttributes>();

            foreach (RhinoObject rhinoObject in doc.Objects)
            {
                if (!(rhinoObject.ObjectType == ObjectType.InstanceReference & rhinoObject.IsSelected(false) == 2)) continue;

                var instance = rhinoObject.Geometry as InstanceReferenceGeometry;
                if (sameroT && instance.Xform.RigidType != TransformRigidType.NotRigid)
                    continue;
                else if (!sameroT && instance.Xform.SimilarityType != TransformSimilarityType.NotSimilarity)
                    continue;

                Transform transform;
                if (bothPosition)
                {
                    Point3d p = Point3d.Origin;
                    p.Transform(instance.Xform);
                    transform = Transform.Translation(new Vector3d(p));
                }
                else
                {
                    Plane plane = Plane.WorldXY;
                    plane.Transform(instance.Xform);
                    transform = Transform.PlaneToPlane(Plane.WorldXY, plane);
                }

                guids.Add(rhinoObject.Id);
                transforms.Add(transform);
                definitionIndex.Add(doc.InstanceDefinitions.FindId(instance.ParentIdefId).Index);
                attributes.Add(rhinoObject.Attributes);
            }

            if (guids.Count > 0)
            {
                doc.Objects.Delete(guids, true);
                guids.Clear();
                for (int i = 0; i < definitionIndex.Count; i++)
                  guids.Add(doc.Objects.AddInstanceObject(definitionIndex[i], transforms[i], attributes[i]));

                doc.Objects.Select(guids);
                RhinoApp.WriteLine(string.Format(Briritix_Util.BlockCountMessage(), guids.Count));
                
                return Result.Success;
            }
            if (sameroT)
                RhinoApp.WriteLine(Briritix_Util.NoScaledBlocksMessage());
            else
                RhinoApp.WriteLine(Briritix_Util.NoNonUniformBlocksMessage());

            return Result.Nothing;
        }
    }
}
