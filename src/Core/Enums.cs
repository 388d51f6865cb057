// The edit-state enums that the session code reads and writes (values in the obfuscator's alphabet order).
namespace 뵊
{
    /// <summary>What an object is to an edit session, per depth; stored as uint in BriroNoUserData.</summary>
    [System.Flags]
    internal enum 볳 : uint
    {
        뵊 = 0, 봕 = 1, 봚 = 2, 뵆 = 4, 봪 = 8, 뵈 = 16, 볽 = 32, 본 = 64, 봴 = 128,
        볺 = 256, 뵔 = 512, 뵜 = 1024, 뵣 = 2048, 볨 = 4096, 볪 = 8192, 봁 = 16384
    }

    /// <summary>The kind of an edit session: none, a block instance, a group.</summary>
    internal enum 봒 { 뵊, 봕, 봚 }
}
