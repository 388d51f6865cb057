using Rhino;
using Rhino.Commands;
using System;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock
{
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden | Rhino.Commands.Style.DoNotRepeat)]
    public class PerformBlockRenameCommand : Command
    {
        private static PerformBlockRenameCommand _instance;

        public static PerformBlockRenameCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        BlockRenameTemplateTranslation[] translations = Array.Empty<BlockRenameTemplateTranslation>();

        public PerformBlockRenameCommand()
        {
            Instance = this;
        }
        internal BlockRenameTemplateTranslation[] Translations
        {
            get => translations;
            set => translations = value;
        }
        internal void SetTranslations(BlockRenameTemplateTranslation[] pairs) => translations = pairs;

        public override Guid Id => new Guid(PerformBatchRenameCommandGuid);
        public override string EnglishName => PerformBatchRenameCommandEnglishName;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (translations.Length == 0)
            {
                RhinoApp.WriteLine(PerformBatchRenameCommandNoTranslations);
                return Result.Nothing;
            }
            UsageReporter.Record((UsageId)158);

            var count = 0;
            foreach (var translation in translations)
            {
                var definition = doc.InstanceDefinitions.Find(translation.OldName);
                if (definition != null)
                {
                    if (doc.InstanceDefinitions.Modify(definition.Index, translation.NewName, definition.Description, true))
                    {
                        count++;
                    }
                }
            }
            RhinoApp.WriteLine(string.Format(PerformBatchRenameCommandCountFormat, count));
            return Result.Success;
        }
    }
}
