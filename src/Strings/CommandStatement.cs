namespace AlnoNor.Helpers
{
    internal static class CommandStatement
    {
        public static string BlockResetId() => "C970157D-E036-4105-A67E-D0728CB8F11A";
        public static string BlockResetName() => "BlockReset";
        public static string BlockToGroupId() => "D06C34E5-CE25-4580-BE65-BFF5F8528D39";
        public static string BlockToGroupName() => "BlockToGroup";
        public static string SelectBlocksPrompt() => "Select block instances to convert to groups";
        public static string GroupReport() => "{0} group(s) created.";
        public static string DeleteLayerEnhanceName() => "DeleteLayerEnhance";
        public static string DeleteLayerEnhanceId() => "98DF177D-A9F8-4DE0-9328-8C79425FA772";
        public static string LayerOptionsPrompt() => "What to do with the objects on the deleted layers (Enter to choose the layers)";
        public static string BlockOption() => "BlockMembers";
        public static string NormalOption() => "Objects";
        public static string ToggleOff() => "Move";
        public static string ToggleOn() => "Delete";
        public static string DefaultText() => "";
        public static string MessageSeparator() => " ";
        public static string BlockSelectedObjectsId() => "566D7813-6C14-45B5-BD1E-E8D8B55D3056";
        public static string BlockSelectedObjectsName() => "BlockSelectedObjects";
        public static string BlockSelectedObjectsPrompt() => "Select objects to turn into blocks (one block per object)";
        public static string BlockNamePrefix() => "Block";
        public static string BlockInCPlaneId() => "9C4A69DE-CE96-4F9E-9504-5BDE8AF1F9F5";
        public static string BlockInCPlaneName() => "BlockInCPlane";
        public static string TransformingFailed() => "Could not transform object {0}.";
        public static string AddingBlockTypeFailed() => "Could not add the block definition.";
    }
}
