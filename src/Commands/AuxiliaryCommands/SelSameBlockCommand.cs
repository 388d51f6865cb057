using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using System;
using System.Collections.Generic;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class SelSameBlockCommand : SelCommand
    {
        public SelSameBlockCommand()
        {
            _instance = this;
        }

        private static SelSameBlockCommand _instance;
        private readonly HashSet<int> _selectedDefinitionIndices = new HashSet<int>();

        public override Guid Id
        {
            get { return new Guid(SelectSameBlockCommandGuid); }
        }

        public static SelSameBlockCommand Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return SelectSameBlockCommandEnglishName; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)155);

            _selectedDefinitionIndices.Clear();

            foreach (var obj in doc.Objects.GetSelectedObjects(false, false))
            {
                if (obj is InstanceObject instance)
                {
                    _selectedDefinitionIndices.Add(instance.InstanceDefinition.Index);
                }
            }

            return Result.Success;
        }

        /// <summary>
        /// Accepts only block instances whose definition was used by a selected instance
        /// </summary>
        /// <param name="rhObj"></param>
        /// <returns></returns>
        protected override bool SelFilter(RhinoObject rhObj)
        {
            return rhObj is InstanceObject instance 
                && _selectedDefinitionIndices.Contains(instance.InstanceDefinition.Index);
        }
    }

}
