/*
 * Lengthens the chosen curves at both ends by the same distance and replaces them in the document.
 * The length comes from a command-line option, and only a positive length leads on to curve
 * selection.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;

namespace AlnoNor.Commands.BelvoRix
{
    public class ExtendBothSide : Command
    {
        private static ExtendBothSide _instance;
        public ExtendBothSide() { Instance = this; }
        public override Guid Id => new Guid(LanguageManager.Get(Commands.ExtendBothSideId));
        public static ExtendBothSide Instance { get => _instance; private set => _instance = value; }
        public override string EnglishName => LanguageManager.Get(Commands.ExtendBothSideName);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.ReportUsage(Commands.BelvoRix_ExtendBothSide);
            var go = new OptionGetter(doc, LanguageManager.Get(Commands.ExtendBothSidePrompt), this, true, true);
            go.AddDouble(LanguageManager.Get(Commands.ExtendBothSideLengthOption), 1, 0, double.NaN);
            go.Get();

            var extLength = go.GetDouble(LanguageManager.Get(Commands.ExtendBothSideLengthOption));
            go.Dispose();

            ObjRef[] manyCrvRefs;

            // A length of zero skips curve selection, yet the command still returns Success.
            if (0 < extLength &&
                Result.Success == RhinoGet.GetMultipleObjects(LanguageManager.Get(Commands.ExtendBothSideSelectCurvesPrompt), true, ObjectType.Curve, out manyCrvRefs))
            {
                foreach (var objRef in manyCrvRefs)
                {
                    var crv = objRef.Curve();
                    // Smooth extension continues the curve's own shape. When Extend returns null,
                    // that curve is left unchanged.
                    var extended = crv.Extend(CurveEnd.Both, extLength, CurveExtensionStyle.Smooth);
                    if (extended != null)
                        doc.Objects.Replace(objRef.ObjectId, extended);
                }
            }

            return Result.Success;
        }
    }
}
