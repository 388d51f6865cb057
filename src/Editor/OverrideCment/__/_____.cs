using System;
using System.Linq;
using Rhino.DocObjects;

namespace 뵊
{
    #region Structs
    /// <summary>객체에 저장된 편집 데이터(객체 Guid와 깊이별 기록)를 다루는 구조체입니다.</summary>
    internal struct 볲
    {
        private readonly Guid obj_guid;
        private 볰[] logs;

        public Guid 뵊() => obj_guid;
        public 볰[] 봕() => logs;
        public void SetEntries(볰[] entries) => logs = entries;
        public bool 봚() => 뵊() != Guid.Empty && 봕() != null;
        public 볳 뵆()
        {
            if (봕() != null && 봕().Length != 0)
                return 봕()[봕().Length - 1].뵊();
            else
                return 볳.뵊;
        }
        public bool AllMasksEmpty() => 봕() != null && 봕().Length != 0 ? 봕().All(item => item.뵊() == 볳.뵊) : true;
        public 볲(Guid obj, 볰[] logs2)
        {
            obj_guid = obj;
            logs = logs2;
        }
        public bool IsSameObject(RhinoObject ob) => ob != null && ob.Id == 뵊();
        public bool MatchesPalette(뵝 pallette, out bool efe)
        {
            efe = false;
            if (pallette == null || 봕() == null)
                return false;

            var mark = pallette.봉();
            var hash = pallette.뵣();

            if (mark > -1 && mark < 봕().Length)
            {
                efe = 봕()[mark].봕() == hash;
                return efe;
            }

            return false;
        }

        public bool KeepUpTo(int 깊이)
        {
            if (봕() == null || 봕().Length < 깊이 + 2 || 깊이 < 0)
                return false;

            var par = new 볰[깊이 + 1];
            for (var i = 0; i < par.Length; i++)
            {
                par[i] = 봕()[i];
            }

            SetEntries(par);
            return true;
        }

        public bool KeepBelow(int 깊이)
        {
            if (봕() == null || 봕().Length < 깊이 + 1 || 깊이 < 0)
                return false;

            var par = new 볰[깊이];
            for (var i = 0; i < par.Length; i++)
            {
                par[i] = 봕()[i];
            }

            SetEntries(par);
            return true;
        }

        public bool SetMask(int 깊이, 볳 설정할것)
        {
            if (깊이 > -1 && 깊이 < 봕().Length)
            {
                봕()[깊이] = 봕()[깊이].WithMask(설정할것);
                return true;
            }

            return false;
        }
        public bool AddMask(int 깊이, 볳 설정할것, out 볳 결과)
        {
            if (깊이 > -1 && 깊이 < 봕().Length)
            {
                var old = 봕()[깊이].뵊();
                봕()[깊이] = 봕()[깊이].WithMask(설정할것 | old);

                결과 = 봕()[깊이].뵊();
                return true;
            }
            결과 = 볳.뵊;
            return false;
        }
        public bool RemoveMask(int 깊이, 볳 설정할것)
        {
            if (깊이 > -1 && 깊이 < 봕().Length)
            {
                var old = 봕()[깊이].뵊();

                봕()[깊이] = 봕()[깊이].WithMask(old & ~설정할것);

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            if (!봚())
                return Loc.볽;

            string ss = Loc.봑;
            for (int i = 0; i < 봕().Length; i++)
            {
                var part = 봕()[i].뵊().ToString();
                var lazy = string.Join(Loc.봎, Enumerable.Repeat('●', i + 1));

                ss += string.Format(Loc.볾, lazy, 봕()[i].봚(), part.Replace(Loc.봕, Loc.볼));
            }

            return ss;
        }
    }
    #endregion

    internal static class 봭
    {
        #region Helpers
        /// <summary>은근 조작하기 번거로운 데이터입니다. 이를 바꿔줍니다</summary>
        public static 볲 ToEditRecord(this AlnoNor.Editor.EditInfo.BriroNoUserData 유저데이터)
        {
            if (유저데이터 == null || 유저데이터.Ints_Info == null || 유저데이터.Ints_Hash == null || 유저데이터.Ints_Info.Length != 유저데이터.Ints_Hash.Length)
                return default(볲);

            var par = new 볰[유저데이터.Ints_Info.Length];
            for (int i = 0; i < par.Length; i++)
            {
                볳 v1 = (볳)유저데이터.Ints_Info[i];
                봒 v2;
                ushort v3;
                Decode(유저데이터.Ints_Hash[i], out v2, out v3);

                par[i] = new 볰(v1, v3, v2);
            }
            return new 볲(유저데이터.Obj_ID, par);
        }
        /// <summary>은근 조작하기 번거로운 데이터입니다. 이를 바꿔줍니다</summary>
        public static bool WriteTo(this 볲 틈새로터널을, AlnoNor.Editor.EditInfo.BriroNoUserData 유저데이터)
        {
            if (유저데이터 is null || !틈새로터널을.봚())
                return false;

            var par = 틈새로터널을.봕();
            if (par.Length == 0) return false;

            var v1 = new uint[par.Length];
            var v2 = new int[par.Length];

            for (int i = 0; i < par.Length; i++)
            {
                v1[i] = (uint)par[i].뵊();
                v2[i] = Encode(par[i].봚(), par[i].봕());
            }
            유저데이터.Obj_ID = 틈새로터널을.뵊();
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
        public static ushort 뵊() => (ushort)(Guid.NewGuid().GetHashCode() & 0xffff);
        #endregion
    }
}
