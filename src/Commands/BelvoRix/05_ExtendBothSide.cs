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
        public override Guid Id => new Guid(LanguageManager.n(Commands.kө永殺永伹));
        public static ExtendBothSide Instance { get => _instance; private set => _instance = value; }
        public override string EnglishName => LanguageManager.n(Commands.kө永殹珹伹);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.CheckCommand(Commands.BelvoRix_ExtendBothSide);
            var go = new 뵊.봎(doc, LanguageManager.n(Commands.kө永殿张伹), this, true, true);
            go.AddDouble(LanguageManager.n(Commands.kө永殿永伹), 1, 0, double.NaN);
            go.뵊();

            var extLength = go.GetDouble(LanguageManager.n(Commands.kө永殿永伹));
            go.Dispose();

            ObjRef[] manyCrvRefs;

            if (0 < extLength &&
                Result.Success == RhinoGet.GetMultipleObjects(LanguageManager.n(Commands.kө永殿霈伹), true, ObjectType.Curve, out manyCrvRefs))
            {
                foreach (var objRef in manyCrvRefs)
                {
                    var crv = objRef.Curve();
                    var extended = crv.Extend(CurveEnd.Both, extLength, CurveExtensionStyle.Smooth);
                    if (extended != null)
                        doc.Objects.Replace(objRef.ObjectId, extended);
                }
            }

            return Result.Success;
        }
    }
}
