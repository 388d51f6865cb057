namespace AlnoNor.Common
{
    internal static class Localization
    {
        public static string CommandAlignCplaneWithBlockName => "AlignCPlaneWithBlock";
        public static string CommandAddBlockName => "BlockAdd";
        public static string CommandCancelBlockName => "BlockCancel";
        public static string CommandChangeBlockNameName => "BlockChangeName";
        public static string CommandChangeOriginBlockName => "BlockChangeOrigin";
        public static string CommandChangeOriginBlockOri => "The new base point is applied when the block is saved.";
        public static string CommandBlockDisableMenuButtonsName => "BlockDisableMenuButtons";
        public static string CommandBlockDisableMenuButtonsOn => "The overlay menu buttons are hidden.";
        public static string CommandBlockDisableMenuButtonsOff => "The overlay menu buttons are shown.";
        public static string CommandOrangeSelectEveryNth => "SelectEveryNth";
        public static string CommandOrangeSelectEveryNthObjects => "Select objects";
        public static string CommandOrangeSelectEveryNthPrompt => "Selection pattern (Enter to accept)";
        public static string CommandOrangeSelectEveryNthAutoSort => "AutoSort";
        public static string CommandOrangeSelectEveryNthAutoSortOff => "Off";
        public static string CommandOrangeSelectEveryNthAutoSortOn => "On";
        public static string CommandOrangeSelectEveryNthNth => "Skip";
        public static string CommandOrangeObjectInfo => "ShowObjectInfo";
        public static string CommandOrangeObjectInfoDefaultText => "";
        public static string CommandOrangeObjectInfoBlock => "Block: {0}\n";
        public static string CommandOrangeObjectInfoRadius => "Circle, radius: {0}\n";
        public static string CommandOrangeObjectInfoArea => "Area: {0}\n";
        public static string CommandOrangeObjectInfoObjectTypeArcText => "Arc, radius: {0:0.###}, length: {1:0.###}\n";
        public static string CommandOrangeObjectInfoLineObjectTypeText => "Line, length: {0}\n";
        public static string CommandOrangeObjectInfoObjectTypePlanarText => "Planar ";
        public static string CommandOrangeObjectInfoObjectTypeClosedText => "Closed ";
        public static string CommandOrangeObjectInfoObjectTypeObjectTypePolylineText => "Polyline, {0} segments, length: {1}\n";
        public static string CommandOrangeObjectInfoObjectTypeCurveText => "Curve, length: {0}\n";
        public static string CommandOrangeObjectInfoObjectTypeSolidText => "Solid ";
        public static string CommandOrangeObjectInfoObjectTypeSolidOpen => "Open ";
        public static string CommandOrangeObjectInfoObjectTypeSolidExtrusion => "Extrusion, length: {0}\n";
        public static string CommandOrangeObjectInfoMeshObjectInfo => "Mesh: {0} faces, {1} vertices\n";
        public static string CommandOrangeObjectInfoObjectTypePointText => "Point\n";
        public static string CommandOrangeObjectInfoPointXYZFormat => "X: {0:0.###}, Y: {1:0.###}, Z: {2:0.###}\n";
        public static string CommandOrangeObjectInfoObjectTypeSurfaceText => "Surface\n";
        public static string CommandOrangeObjectInfoObjectTypeSinglePatchText => "Trimmed surface\n";
        public static string CommandOrangeObjectInfoObjectTypePolysurfaceText => "Polysurface\n";
        public static string CommandOrangeObjectInfoObjectTypeObjectText => "{0}\n";
        public static string CommandOrangeObjectInfoNameText => "Name: {0}\n";
        public static string CommandOrangeObjectInfoLayerText => "Layer: {0}\n";
        public static string CommandOrangeObjectInfoMaterialNone => "None";
        public static string CommandOrangeObjectInfoMaterialText => "Material: {0} ({1})\n";
        public static string CommandOrangeObjectInfoUserDataLabel => "User text:\n";
        public static string CommandOrangeObjectInfoUserDataText => "{0} = {1}\n";
        public static string CommandOrangeObjectInfoTurningOff => "Object info on screen is off.";
        public static string CommandOrangeObjectInfoTurningOn => "Object info on screen is on.";
        public static string CommandOrangeObjectInfoOptions => "Object info options (TextColor: 1 white, 2 black, 3 gray, 4 red)";
        public static string CommandOrangeObjectInfoInfo => "Select objects to see their info on screen. Run ShowObjectInfo again to turn it off.";
        public static string CommandOrangeObjectInfoTitle => "Object info";
        public static string CommandOrangeObjectInfoTooManyObjects => "(more objects are selected than are listed)";
        public static string CommandOptionObjectInfoFontSize => "FontSize";
        public static string CommandOptionObjectInfoNumberOfObjects => "MaxObjects";
        public static string CommandOptionObjectInfoInfoTextColor => "TextColor";
        public static string CommandOptionObjectInfoShowObjectLayer => "Layer";
        public static string CommandOptionObjectInfoShowMaterial => "Material";
        public static string CommandOptionObjectInfoShowObjectType => "ObjectType";
        public static string CommandOptionObjectInfoShowName => "Name";
        public static string CommandOptionObjectInfoShowUserData => "UserText";
        public static string CommandOptionObjectInfoHide => "Hide";
        public static string CommandOptionObjectInfoShow => "Show";
    }
}
