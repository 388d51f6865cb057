namespace AlnoNor.Properties
{
    internal static class Resources
    {
        public static string ERROR_WritingPluginData => "Could not write the BriroNo edit session data to the file.";
        public static string ERROR_ReadingPluginData => "Could not read the BriroNo edit session data from the file.";
        public static string ERROR_CommandRunning => "Finish the running command first.";
        public static string Attention => "Attention";
        public static string DoubleClickSaveNotInPageView => "Double-click saving is not available in a layout page view.";
        public static string ERROR_DoubleClickSaveWrongSpace => "Double-click saving only works in the space (model or layout) of the edited block.";
        public static string InstanceEditingHintsTrial => "Block editing hints (trial)";
        public static string InstanceHintsDialogTrial => "BriroNo {0} - trial, {1} day(s) left.\n\nDouble-click an empty spot to save the block, press Esc to leave the editor.\nPress OK to watch the video tutorial.";
        public static string InstanceEditingHintsLicensed => "Block editing hints";
        public static string InstanceEditingHintsUnlicensed => "Block editing hints (not licensed)";
        public static string InstanceHintsDialog => "BriroNo {0}\n\nDouble-click an empty spot to save the block, press Esc to leave the editor.\nPress OK to watch the video tutorial.";
    }
}
