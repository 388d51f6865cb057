using System;
using System.Linq;
using Rhino.DocObjects;

namespace AlnoNor
{
    #region Structs
    /// <summary>객체에 저장된 편집 데이터(객체 Guid와 깊이별 기록)를 다루는 구조체입니다.</summary>
    internal struct EditRecord
    {
        private readonly Guid _objectId;
        private EditEntry[] _entries;

        public Guid GetObjectId() => _objectId;
        public EditEntry[] GetEntries() => _entries;
        public void SetEntries(EditEntry[] entries) => _entries = entries;
        public bool IsValid() => GetObjectId() != Guid.Empty && GetEntries() != null;
        public EditFlags GetLastMask()
        {
            if (GetEntries() != null && GetEntries().Length != 0)
                return GetEntries()[GetEntries().Length - 1].GetMask();
            else
                return EditFlags.None;
        }
        public bool AllMasksEmpty() => GetEntries() != null && GetEntries().Length != 0 ? GetEntries().All(item => item.GetMask() == EditFlags.None) : true;
        public EditRecord(Guid objectId, EditEntry[] entries)
        {
            _objectId = objectId;
            _entries = entries;
        }
        public bool IsSameObject(RhinoObject ob) => ob != null && ob.Id == GetObjectId();
        public bool MatchesSession(EditSession session, out bool matches)
        {
            matches = false;
            if (session == null || GetEntries() == null)
                return false;

            var depth = session.GetDepth();
            var hash = session.GetSessionId();

            if (depth > -1 && depth < GetEntries().Length)
            {
                matches = GetEntries()[depth].GetHashNumber() == hash;
                return matches;
            }

            return false;
        }

        public bool KeepUpTo(int depth)
        {
            if (GetEntries() == null || GetEntries().Length < depth + 2 || depth < 0)
                return false;

            var kept = new EditEntry[depth + 1];
            for (var i = 0; i < kept.Length; i++)
            {
                kept[i] = GetEntries()[i];
            }

            SetEntries(kept);
            return true;
        }

        public bool KeepBelow(int depth)
        {
            if (GetEntries() == null || GetEntries().Length < depth + 1 || depth < 0)
                return false;

            var kept = new EditEntry[depth];
            for (var i = 0; i < kept.Length; i++)
            {
                kept[i] = GetEntries()[i];
            }

            SetEntries(kept);
            return true;
        }

        public bool SetMask(int depth, EditFlags mask)
        {
            if (depth > -1 && depth < GetEntries().Length)
            {
                GetEntries()[depth] = GetEntries()[depth].WithMask(mask);
                return true;
            }

            return false;
        }
        public bool AddMask(int depth, EditFlags mask, out EditFlags result)
        {
            if (depth > -1 && depth < GetEntries().Length)
            {
                var old = GetEntries()[depth].GetMask();
                GetEntries()[depth] = GetEntries()[depth].WithMask(mask | old);

                result = GetEntries()[depth].GetMask();
                return true;
            }
            result = EditFlags.None;
            return false;
        }
        public bool RemoveMask(int depth, EditFlags mask)
        {
            if (depth > -1 && depth < GetEntries().Length)
            {
                var old = GetEntries()[depth].GetMask();

                GetEntries()[depth] = GetEntries()[depth].WithMask(old & ~mask);

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            if (!IsValid())
                return Loc.InvalidEditRecord;

            string text = Loc.EditRecordHeader;
            for (int i = 0; i < GetEntries().Length; i++)
            {
                var maskText = GetEntries()[i].GetMask().ToString();
                var depthMarker = string.Join(Loc.DepthMarkerSeparator, Enumerable.Repeat('●', i + 1));

                text += string.Format(Loc.EditEntryLineFormat, depthMarker, GetEntries()[i].GetKind(), maskText.Replace(Loc.FlagListSeparator, Loc.FlagDisplaySeparator));
            }

            return text;
        }
    }
    #endregion

    internal static class EditDataConverter
    {
        #region Helpers
        /// <summary>은근 조작하기 번거로운 데이터입니다. 이를 바꿔줍니다</summary>
        public static EditRecord ToEditRecord(this Editor.EditInfo.BriroNoUserData userData)
        {
            if (userData == null || userData.Masks == null || userData.PackedEntries == null || userData.Masks.Length != userData.PackedEntries.Length)
                return default(EditRecord);

            var entries = new EditEntry[userData.Masks.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                EditFlags mask = (EditFlags)userData.Masks[i];
                EditKind kind;
                ushort hashNumber;
                Decode(userData.PackedEntries[i], out kind, out hashNumber);

                entries[i] = new EditEntry(mask, hashNumber, kind);
            }
            return new EditRecord(userData.ObjectId, entries);
        }
        /// <summary>은근 조작하기 번거로운 데이터입니다. 이를 바꿔줍니다</summary>
        public static bool WriteTo(this EditRecord record, Editor.EditInfo.BriroNoUserData userData)
        {
            if (userData is null || !record.IsValid())
                return false;

            var entries = record.GetEntries();
            if (entries.Length == 0) return false;

            var masks = new uint[entries.Length];
            var packedEntries = new int[entries.Length];

            for (int i = 0; i < entries.Length; i++)
            {
                masks[i] = (uint)entries[i].GetMask();
                packedEntries[i] = Encode(entries[i].GetKind(), entries[i].GetHashNumber());
            }
            userData.ObjectId = record.GetObjectId();
            userData.Masks = masks;
            userData.PackedEntries = packedEntries;

            return true;
        }

        /// <summary>하위 2비트에 모드를, 나머지 비트에 해쉬넘버를 저장합니다.</summary>
        private static int Encode(EditKind kind, ushort hashNumber)
        {
            return hashNumber << 2 | (int)kind;
        }
        private static void Decode(int packed, out EditKind kind, out ushort hashNumber)
        {
            kind = (EditKind)(packed & 0b_11);
            hashNumber = (ushort)(packed >> 2);
        }
        #endregion
        #region 해쉬넘버 생성

        /// <summary>새 GUID의 해시코드 하위 16비트로 0~65535 사이 값을 만듭니다.</summary>
        public static ushort NewHashNumber() => (ushort)(Guid.NewGuid().GetHashCode() & 0xffff);
        #endregion
    }
}
