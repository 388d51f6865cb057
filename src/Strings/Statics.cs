namespace BrariTix.BridaRia
{
    internal static class Statics
    {
        public const string EmptyText = "";
        public const string Wildcard = "*";
        public const string ZeroOrMore = "0";
        public const string WhiteSpace = " ";
        public const string ForwardSlash = "/";
        public const string LetterOptional = "Z";
        public const string LetterOptLo = "z";
        public const string ArbPatternError = "Unknown token <";
        public const string ArbPatternErrorFollow = ">";
        public const string TemplateParserErrorFormat_0 = "The character '{0}' cannot be used in a token (use *, 0, space, / or Z).";
        public const string ArbTemplateError_0 = "Invalid token character '{0}'.";
        public const string BracketOpen = "[";
        public const string FollowsSquareBracket = "]: [";
        public const string CommaWhitespace = ", ";
        public const string BracketClose = "]";
        public const string FollowsCurlyBracket = "] -> [";
        public const string ContatinsString_2 = "{0}(\"{1}\")";
        public const string Contains_1 = "{0}";
        public const string PerformBatchRenameCommandGuid = "47F9831B-D639-4241-8A55-6C5270647CE1";
        public const string PerformBatchRenameCommandEnglishName = "PerformBlockRename";
        public const string PerformBatchRenameCommandNoTranslations = "There is nothing to rename.";
        public const string PerformBatchRenameCommandCountFormat = "{0} block definition(s) renamed.";
        public const string RenameAllBlockCommandEnglishName = "RenameAllBlocks";
        public const string RenameAllBlockCommandGuid = "29C6AB6C-F70F-4797-BB3A-3A5BA328C400";
        public const string SelectSameBlockCommandGuid = "6C2094F9-261A-4313-81E4-95A1A954A16E";
        public const string SelectSameBlockCommandEnglishName = "SelSameBlock";
        public const string UniqueBlocksCommandGuid = "E045CB3C-71A1-4C89-A9F2-7EE89FDA4780";
        public const string UniqueBlocksCommandEnglishName = "UniqueBlocks";
        public const string UniqueBlocksNoneSelected = "No block instances are selected.";
        public const string UniqueBlocksNotLocal = "Block instance {0} uses a linked or reference definition and was skipped.";
        public const string UniqueBlocksSuccessFormat = "{0} instance(s) of '{1}' now use the new definition '{2}'.";
        public const string LayerToBlockCommandGuid = "F8135E96-33F4-474B-B1DC-0005065356EC";
        public const string LayerToBlockCommandEnglishName = "LayerToBlock";
        public const string LayerToBlockCommandPrompt = "Layer to block options (Enter to convert the layers)";
        public const string AllLayersOption = "AllLayers";
        public const string AllObjectsOption = "AllObjects";
        public const string VisibleLayersOnlyValue = "VisibleOnly";
        public const string VisibleObjectsOnlyValue = "VisibleOnly";
        public const string LayerToBlockCommandLayerParentName = "LayerBlocks";
        public const string LayerToBlockCommandBlockPrefix = "Layer_";
        public const string LayerToBlockCommandDelimiters = "::";
        public const string LayerToBlockNameSeparator = "_";
        public const string LayerToBlockCommandBlockDescription = "Objects of a layer, made by LayerToBlock";
        public const string LayerVisibleInvertCommandGuid = "DB16F067-BDC3-4EAD-AF44-EB261A81B2D3";
        public const string LayerVisibleInvertCommandEnglishName = "LayerVisibleInvert";
    }
}
