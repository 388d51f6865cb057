/*
 * Copies the parts of block instances that the user picked as sub-objects into the document as
 * standalone objects. Afterwards only the copies are selected. Picked parts are found through each
 * object's selected component indices, and picks that are not block parts add nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;

namespace AlnoNor.Commands.BelvoRix
{
    public class ExtractBlockMember : Command
    {
        private static ExtractBlockMember _instance;

        public ExtractBlockMember()
        {
            _instance = this;
        }

        public override Guid Id => new Guid(LanguageManager.Get(Commands.ExtractBlockMemberId));

        public static ExtractBlockMember Instance => _instance;

        public override string EnglishName => LanguageManager.Get(Commands.ExtractBlockMemberName);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.ReportUsage(Commands.BelvoRix_ExtractBlockMember);

            ObjRef[] objRefs;

            var res = RhinoGet.GetMultipleObjects(LanguageManager.Get(Commands.ExtractBlockMemberPrompt),
                false, ObjectType.AnyObject, out objRefs);
            if (res == Result.Success)
            {
                var count = 0;
                var extractedIds = new List<Guid>();
                // Picking several parts of one instance gives several references with the same id.
                // Grouping by id handles each object once, because its selected sub-object list
                // already holds every picked part.
                foreach (var objRef in objRefs.GroupBy(r => r.ObjectId).Select(g => g.First()))
                {
                    var rhObj = objRef.Object();

                    // Null means no sub-objects of this object are selected.
                    var subInstanceSelectedIndex = rhObj.GetSelectedSubObjects();
                    if (null != subInstanceSelectedIndex)
                    {
                        var subInstances = rhObj.GetSubObjects();
                        foreach (var index in subInstanceSelectedIndex)
                        {
                            var type = index.ComponentIndexType;
                            // Only block definition parts are copied. The component's Index points
                            // into the array returned by GetSubObjects.
                            if (type == ComponentIndexType.InstanceDefinitionPart)
                            {
                                extractedIds.Add(doc.Objects.Add(subInstances[index.Index].Geometry));
                                count++;
                            }
                        }
                    }
                }

                // count equals the number of copies. It decides between deselecting the picks,
                // selecting the copies and returning Success, or returning Nothing.
                if (0 < count)
                {
                    doc.Objects.Select(objRefs, false);
                    doc.Objects.Select(extractedIds, true);
                    return Result.Success;
                }

                return Result.Nothing;
            }

            return Result.Nothing;
        }
    }
}
