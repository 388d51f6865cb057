namespace AlnoNor.Resources
{
    internal static class StringResources
    {
        public static string Message_EditObj_EditObjectState_Head => "The edit state of ";
        public static string Message_EditObj_EditObjectState_Miss => " could not be applied.";
        public static string Message_EditObj_ColumnChange => "\n";
        public static string Message_EditObj_None => "(none)";
        public static string UI_Ellipsis => "…";
        public static string Message_EditObj_SetName => "Set the name of ";
        public static string Name_BriroNo => " (BriroNo)";
        public static string Message_EditObj_UnprepareUndoRedo => "No edit session is open; Esc no longer closes the editor.";
        public static string Message_EditObj_FocusSelected => "Focus the selected objects in ";
        public static string Message_EditObj_ClearFocus => "Clear the focus in ";
    }
}
