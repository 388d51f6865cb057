namespace AlnoNor
{
    internal enum Placement { Full = 1, Half = 2, HalfOther = 3, Side = 4, Hidden = 0 }
}
