namespace 뵊
{
    internal enum 봴 { 뵊 = 1, 봕 = 2, 봚 = 3, 뵆 = 4, 봪 = 0 }
}
