using AlnoNor.Editor.EditInfo;
using Rhino.Geometry;

namespace 뵊
{
    internal readonly struct EditEntry 
    {
        private readonly 볳 마스크;
        private readonly ushort 해쉬넘버;
        private readonly 봒 모드;
        public 볳 GetMask() => 마스크;
        public ushort GetHashNumber() => 해쉬넘버;
        public 봒 GetMode() => 모드;
        public bool IsEmpty() => GetHashNumber() == 0 && GetMode() == 봒.뵊 && GetMask() == 볳.뵊;
        public EditEntry(볳 mask, ushort hashnum, 봒 mode)
        {
            마스크 = mask;
            해쉬넘버 = hashnum;
            모드 = mode;
        }
        public static EditEntry Empty() => default(EditEntry);
        public EditEntry WithMask(볳 mask) => new EditEntry(mask, GetHashNumber(), GetMode());
    }
}
