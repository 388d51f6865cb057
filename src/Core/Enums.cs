namespace 뵊
{
    [System.Flags]
    internal enum 볳 : uint
    {
        뵊 = 0, 봕 = 1, 봚 = 2, 뵆 = 4, 봪 = 8, 뵈 = 16, 볽 = 32, 본 = 64, 봴 = 128,
        볺 = 256, 뵔 = 512, 뵜 = 1024, 뵣 = 2048, 볨 = 4096, 볪 = 8192, 봁 = 16384
    }

    internal enum 봒 { 뵊, 봕, 봚 }

    internal enum 봫 { 뵊, 봕, 봚, 뵆, 봪, 뵈, 볽 }

    internal enum 뵑 { 뵊, 봕, 봚 }

    internal enum 봰 { 뵊, 봕, 봚, 뵆, 봪 }

    internal enum 봁
    {
        뵊, 봕, 봚, 뵆, 봪, 뵈, 볽, 본, 봴, 볺, 뵔, 뵜, 뵣, 볨, 볪, 봁,
        봉, 볦, 봽, 봗, 봎, 뵀, 볧, 봢, 볱, 봏, 볹, 봣, 봿, 봍, 뵕
    }

    internal enum 볧 { 뵊, 봕, 봚 }
}
