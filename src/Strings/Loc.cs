internal static class Loc
{
    public const string 볽蜝 = "BriroNo edit data";
    public const string 뵐蜝 = "Cannot get the edit data: the object is null.";
    public const string 볾蜝 = "Cannot create the edit data: the object is null.";
    public const string 볽 = "(invalid edit record)";
    public const string 봑 = "EditRecord\n";
    public const string 봎 = "";
    public const string 볾 = "{0} {1}: {2}\n";
    public const string 봕 = ", ";
    public const string 볼 = " | ";
}
