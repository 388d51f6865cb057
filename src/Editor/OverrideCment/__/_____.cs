using System;
using System.Linq;
using Rhino.DocObjects;

namespace 뵊
{
    #region Structs
    /// <summary>객체에 저장된 편집 데이터(객체 Guid와 깊이별 기록)를 다루는 구조체입니다.</summary>
    internal struct EditRecord
    {
        private readonly Guid obj_guid;
        private EditEntry[] logs;

        public Guid GetObjectId() => obj_guid;
        public EditEntry[] GetEntries() => logs;
        public void SetEntries(EditEntry[] entries) => logs = entries;
        public bool IsValid() => GetObjectId() != Guid.Empty && GetEntries() != null;
        public 볳 GetLastMask()
        {
            if (GetEntries() != null && GetEntries().Length != 0)
                return GetEntries()[GetEntries().Length - 1].GetMask();
            else
                return 볳.뵊;
        }
        public bool AllMasksEmpty() => GetEntries() != null && GetEntries().Length != 0 ? GetEntries().All(item => item.GetMask() == 볳.뵊) : true;
        public EditRecord(Guid obj, EditEntry[] logs2)
        {
            obj_guid = obj;
            logs = logs2;
        }
        public bool IsSameObject(RhinoObject ob) => ob != null && ob.Id == GetObjectId();
        public bool MatchesPalette(뵝 pallette, out bool efe)
        {
            efe = false;
            if (pallette == null || GetEntries() == null)
                return false;

            var mark = pallette.봉();
            var hash = pallette.뵣();

            if (mark > -1 && mark < GetEntries().Length)
            {
                efe = GetEntries()[mark].GetHashNumber() == hash;
                return efe;
            }

            return false;
        }

        public bool KeepUpTo(int 깊이)
        {
            if (GetEntries() == null || GetEntries().Length < 깊이 + 2 || 깊이 < 0)
                return false;

            var par = new EditEntry[깊이 + 1];
            for (var i = 0; i < par.Length; i++)
            {
                par[i] = GetEntries()[i];
            }

            SetEntries(par);
            return true;
        }

        public bool KeepBelow(int 깊이)
        {
            if (GetEntries() == null || GetEntries().Length < 깊이 + 1 || 깊이 < 0)
                return false;

            var par = new EditEntry[깊이];
            for (var i = 0; i < par.Length; i++)
            {
                par[i] = GetEntries()[i];
            }

            SetEntries(par);
            return true;
        }

        public bool SetMask(int 깊이, 볳 설정할것)
        {
            if (깊이 > -1 && 깊이 < GetEntries().Length)
            {
                GetEntries()[깊이] = GetEntries()[깊이].WithMask(설정할것);
                return true;
            }

            return false;
        }
        public bool AddMask(int 깊이, 볳 설정할것, out 볳 결과)
        {
            if (깊이 > -1 && 깊이 < GetEntries().Length)
            {
                var old = GetEntries()[깊이].GetMask();
                GetEntries()[깊이] = GetEntries()[깊이].WithMask(설정할것 | old);

                결과 = GetEntries()[깊이].GetMask();
                return true;
            }
            결과 = 볳.뵊;
            return false;
        }
        public bool RemoveMask(int 깊이, 볳 설정할것)
        {
            if (깊이 > -1 && 깊이 < GetEntries().Length)
            {
                var old = GetEntries()[깊이].GetMask();

                GetEntries()[깊이] = GetEntries()[깊이].WithMask(old & ~설정할것);

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            if (!IsValid())
                return Loc.볽;

            string ss = Loc.봑;
            for (int i = 0; i < GetEntries().Length; i++)
            {
                var part = GetEntries()[i].GetMask().ToString();
                var lazy = string.Join(Loc.봎, Enumerable.Repeat('●', i + 1));

                ss += string.Format(Loc.볾, lazy, GetEntries()[i].GetMode(), part.Replace(Loc.봕, Loc.볼));
            }

            return ss;
        }
    }
    #endregion

    internal static class EditDataConverter
    {
        #region Helpers
        /// <summary>은근 조작하기 번거로운 데이터입니다. 이를 바꿔줍니다</summary>
        public static EditRecord ToEditRecord(this AlnoNor.Editor.EditInfo.BriroNoUserData 유저데이터)
        {
            if (유저데이터 == null || 유저데이터.Ints_Info == null || 유저데이터.Ints_Hash == null || 유저데이터.Ints_Info.Length != 유저데이터.Ints_Hash.Length)
                return default(EditRecord);

            var par = new EditEntry[유저데이터.Ints_Info.Length];
            for (int i = 0; i < par.Length; i++)
            {
                볳 v1 = (볳)유저데이터.Ints_Info[i];
                봒 v2;
                ushort v3;
                Decode(유저데이터.Ints_Hash[i], out v2, out v3);

                par[i] = new EditEntry(v1, v3, v2);
            }
            return new EditRecord(유저데이터.Obj_ID, par);
        }
        /// <summary>은근 조작하기 번거로운 데이터입니다. 이를 바꿔줍니다</summary>
        public static bool WriteTo(this EditRecord 틈새로터널을, AlnoNor.Editor.EditInfo.BriroNoUserData 유저데이터)
        {
            if (유저데이터 is null || !틈새로터널을.IsValid())
                return false;

            var par = 틈새로터널을.GetEntries();
            if (par.Length == 0) return false;

            var v1 = new uint[par.Length];
            var v2 = new int[par.Length];

            for (int i = 0; i < par.Length; i++)
            {
                v1[i] = (uint)par[i].GetMask();
                v2[i] = Encode(par[i].GetMode(), par[i].GetHashNumber());
            }
            유저데이터.Obj_ID = 틈새로터널을.GetObjectId();
            유저데이터.Ints_Info = v1;
            유저데이터.Ints_Hash = v2;

            return true;
        }

        /// <summary>하위 2비트에 모드를, 나머지 비트에 해쉬넘버를 저장합니다.</summary>
        private static int Encode(봒 mode, ushort hashnum)
        {
            return hashnum << 2 | (int)mode;
        }
        private static void Decode(int 해쉬넘버, out 봒 mode, out ushort hashnum)
        {
            mode = (봒)(해쉬넘버 & 0b_11);
            hashnum = (ushort)(해쉬넘버 >> 2);
        }
        #endregion
        #region 해쉬넘버 생성

        /// <summary>새 GUID의 해시코드 하위 16비트로 0~65535 사이 값을 만듭니다.</summary>
        public static ushort NewHashNumber() => (ushort)(Guid.NewGuid().GetHashCode() & 0xffff);
        #endregion
    }
}
