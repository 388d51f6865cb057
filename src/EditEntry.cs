using AlnoNor.Editor.EditInfo;
using Rhino.Geometry;

namespace AlnoNor
{
    internal readonly struct EditEntry 
    {
        private readonly EditFlags _mask;
        private readonly ushort _hashNumber;
        private readonly EditKind _kind;
        public EditFlags GetMask() => _mask;
        public ushort GetHashNumber() => _hashNumber;
        public EditKind GetKind() => _kind;
        public bool IsEmpty() => GetHashNumber() == 0 && GetKind() == EditKind.None && GetMask() == EditFlags.None;
        public EditEntry(EditFlags mask, ushort hashNumber, EditKind kind)
        {
            _mask = mask;
            _hashNumber = hashNumber;
            _kind = kind;
        }
        public static EditEntry Empty() => default(EditEntry);
        public EditEntry WithMask(EditFlags mask) => new EditEntry(mask, GetHashNumber(), GetKind());
    }
}
