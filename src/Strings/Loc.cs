internal static class Loc
{
    public const string EditDataDescription = "BriroNo edit data";
    public const string NullObjectOnGetEditData = "Cannot get the edit data: the object is null.";
    public const string NullObjectOnCreateEditData = "Cannot create the edit data: the object is null.";
    public const string InvalidEditRecord = "(invalid edit record)";
    public const string EditRecordHeader = "EditRecord\n";
    public const string DepthMarkerSeparator = "";
    public const string EditEntryLineFormat = "{0} {1}: {2}\n";
    public const string FlagListSeparator = ", ";
    public const string FlagDisplaySeparator = " | ";
}
