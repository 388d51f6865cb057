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

namespace 뵊
{
    /// <summary>How an object stands to the session opening, as read from its edit record.</summary>
    internal enum 봫 { 뵊, 봕, 봚, 뵆, 봪, 뵈, 볽 }

    /// <summary>The state an outside object had before the session: locked, normal, hidden.</summary>
    internal enum 뵑 { 뵊, 봕, 봚 }

    /// <summary>How the objects outside the edited block or group are shown.</summary>
    internal enum 봰 { 뵊, 봕, 봚, 뵆, 봪 }

    /// <summary>The preference keys; the value indexes the settings file's lines.</summary>
    internal enum 봁
    {
        뵊, 봕, 봚, 뵆, 봪, 뵈, 볽, 본, 봴, 볺, 뵔, 뵜, 뵣, 볨, 볪, 봁,
        봉, 볦, 봽, 봗, 봎, 뵀, 볧, 봢, 볱, 봏, 볹, 봣, 봿, 봍, 뵕
    }

    /// <summary>The kind of a command-line option of OptionGetter: number, integer, toggle.</summary>
    internal enum 볧 { 뵊, 봕, 봚 }
}
