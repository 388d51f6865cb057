namespace AlnoNor.Helpers
{
    internal static class Briritix_Util
    {
        public static string BlockResetPrompt() => "Reset the selected block instances (Enter to reset)";
        public static string UniformScaleOption() => "UniformScale";
        public static string RotationOption() => "Rotation";
        public static string UniformScaleKeep() => "Keep";
        public static string UniformScaleReset() => "Reset";
        public static string RotationKeep() => "Keep";
        public static string RotationReset() => "Reset";
        public static string BlockCountMessage() => "{0} block instance(s) created.";
        public static string NoScaledBlocksMessage() => "No selected block instance is scaled or sheared.";
        public static string NoNonUniformBlocksMessage() => "No selected block instance is non-uniformly scaled or sheared.";
        public static string CannotUnblockMessage() => "Could not extract the block member ";
        public static string PickOriginPrompt() => "Origin of the block (its axes follow the construction plane)";
        public static string SelectLayersTitle() => "Layers to delete";
        public static string SelectDestinationLayerTitle() => "Move the objects to layer";
        public static string BlocksMovedFormat() => "{0} block definition(s) changed, members moved to layer '{1}'.";
        public static string BlocksDeletedFormat() => "{0} block definition(s) changed, {1} deleted.";
        public static string ObjectsMovedFormat() => "{0} object(s) moved to layer '{1}'.";
        public static string ObjectsDeletedFormat() => "{0} object(s) deleted.";
        public static string BlockSelectObjectsPrompt() => "Select objects for the block";
    }
}
