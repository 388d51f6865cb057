/*
 * Prompts for any objects and gives each one, except block instances, a random object color. For
 * each object the attributes are duplicated, switched to take their color from the object, and
 * written back. The command returns Nothing when the pick is cancelled or every picked object is a
 * block instance, and Success once at least one object is recolored.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;

namespace AlnoNor.Commands.BelvoRix
{
    public class RandomObjectColor : Command
    {
        private static RandomObjectColor _instance;
        public RandomObjectColor()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.RandomObjectColorId());

        ///<summary>The only instance of the RandomObjectColor command.</summary>
        public static RandomObjectColor Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => Strings.RandomObjectColorName();

        ///<returns>command result</returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)214);

            ObjRef[] objRefs;
            Result getResult = RhinoGet.GetMultipleObjects(Strings.SelectObjectsPrompt(), false, ObjectType.AnyObject, out objRefs);
            int colorized = 0;
            if (getResult == Result.Success)
            {
                Random r = new Random();
                foreach (ObjRef objref in objRefs)
                {
                    RhinoObject rhinoObject = objref.Object();

                    // Block instances are skipped and do not count toward colorized.
                    if (rhinoObject.ObjectType != ObjectType.InstanceReference)
                    {
                        Color c = Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));

                        ObjectAttributes attributes = rhinoObject.Attributes.Duplicate();
                        // Without this switch the new ObjectColor would be stored, but the
                        // object's displayed color would still come from its previous color
                        // source.
                        attributes.ColorSource = ObjectColorSource.ColorFromObject;

                        attributes.ObjectColor = c;
                        // The edited duplicate replaces the object's attributes.
                        doc.Objects.ModifyAttributes(objref, attributes, true);
                        colorized++;
                    }
                }
            }

            if (colorized > 0)
            {
                return Result.Success;
            }
            return Result.Nothing;
        }
    }
}
