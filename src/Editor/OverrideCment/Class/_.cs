using AlnoNor.Editor.EditInfo;
using Rhino.Geometry;

namespace 뵊
{
    internal readonly struct 볰 
    {
        private readonly 볳 마스크;
        private readonly ushort 해쉬넘버;
        private readonly 봒 모드;
        public 볳 뵊() => 마스크;
        public ushort 봕() => 해쉬넘버;
        public 봒 봚() => 모드;
        public bool IsEmpty() => 봕() == 0 && 봚() == 봒.뵊 && 뵊() == 볳.뵊;
        public 볰(볳 mask, ushort hashnum, 봒 mode)
        {
            마스크 = mask;
            해쉬넘버 = hashnum;
            모드 = mode;
        }
        public static 볰 Empty() => default(볰);
        public 볰 WithMask(볳 mask) => new 볰(mask, 봕(), 봚());
    }
}
