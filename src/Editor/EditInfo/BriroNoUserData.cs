using System;
using System.Linq;

using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;

namespace AlnoNor.Editor.EditInfo
{
    [System.Runtime.InteropServices.Guid("64850B94-6304-4D10-AEA0-1EB64C550921")]
    [ClassIdAttribute("9ECF7ED9-F5AA-4DE4-B4FB-9DBA2770127A")]
    public class BriroNoUserData : UserData
    {
        private UInt32 ChunkVersion1 = 1034458275;
        private int MajorVersion = 1;
        private int MinorVersion = 1;

        public static string UserStringKey = "BriroNoUserDataKey";

        public override string Description => Loc.볽蜝;

        public UInt32[] Ints_Info
        {
            get => ints_Info;
            set => ints_Info = value;
        }
        public int[] Ints_Hash
        {
            get => ints_Hash;
            set => ints_Hash = value;
        }
        public Guid Obj_ID
        {
            get => obj_ID;
            set => obj_ID = value;
        }

        private UInt32[] ints_Info = Array.Empty<UInt32>();
        private int[] ints_Hash = Array.Empty<int>();
        private Guid obj_ID;

        #region Use Method
        public BriroNoUserData() { }

        protected override void OnDuplicate(UserData source)
        {
            Set_Duplication(source as BriroNoUserData);
        }
        public override bool ShouldWrite => true;

        private void Set_Duplication(BriroNoUserData source)
        {
            if (source is null)
                return;

            obj_ID = source.Obj_ID;

            ints_Info = source.Ints_Info.ToArray();
            ints_Hash = source.Ints_Hash.ToArray();
        }
        #endregion

        #region Write/Read
        protected override bool Write(BinaryArchiveWriter archive)
        {
            bool success = archive.BeginWrite3dmChunk(ChunkVersion1, MajorVersion, MinorVersion);
            if (success)
            {
                archive.WriteGuid(Obj_ID);
                archive.WriteInt(Ints_Info.Length);

                foreach (var info in Ints_Info)
                    archive.WriteUInt(info);

                archive.WriteIntArray(Ints_Hash);

                if (!archive.EndWrite3dmChunk())
                    success = false;
            }
            return success;
        }
        protected override bool Read(BinaryArchiveReader archive)
        {
            bool success;
            success = archive.BeginRead3dmChunk(ChunkVersion1, out int checkmajor, out int checkminor);
            if (!success) return false;
            if (checkmajor == 1)
            {
                if (checkminor == 1)
                {
                    obj_ID = archive.ReadGuid();
                    int count = archive.ReadInt();
                    ints_Info = new UInt32[count];
                    for (int i = 0; i < count; i++)
                        ints_Info[i] = archive.ReadUInt();

                    ints_Hash = archive.ReadIntArray();
                }
            }
            if (!archive.EndRead3dmChunk(true))
                success = false;

            return success;
        }
        #endregion
    }
}
