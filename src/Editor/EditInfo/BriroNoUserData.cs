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
        private uint ChunkVersion1 = 1034458275;
        private int MajorVersion = 1;
        private int MinorVersion = 1;

        public static string UserStringKey = "BriroNoUserDataKey";

        public override string Description => Loc.EditDataDescription;

        public uint[] Masks
        {
            get => masks;
            set => masks = value;
        }
        public int[] PackedEntries
        {
            get => packedEntries;
            set => packedEntries = value;
        }
        public Guid ObjectId
        {
            get => objectId;
            set => objectId = value;
        }

        private uint[] masks = Array.Empty<uint>();
        private int[] packedEntries = Array.Empty<int>();
        private Guid objectId;

        #region Use Method
        public BriroNoUserData() { }

        protected override void OnDuplicate(UserData source)
        {
            CopyFrom(source as BriroNoUserData);
        }
        public override bool ShouldWrite => true;

        private void CopyFrom(BriroNoUserData source)
        {
            if (source is null)
                return;

            objectId = source.ObjectId;

            masks = source.Masks.ToArray();
            packedEntries = source.PackedEntries.ToArray();
        }
        #endregion

        #region Write/Read
        protected override bool Write(BinaryArchiveWriter archive)
        {
            bool success = archive.BeginWrite3dmChunk(ChunkVersion1, MajorVersion, MinorVersion);
            if (success)
            {
                archive.WriteGuid(ObjectId);
                archive.WriteInt(Masks.Length);

                foreach (var info in Masks)
                    archive.WriteUInt(info);

                archive.WriteIntArray(PackedEntries);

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
                    objectId = archive.ReadGuid();
                    int count = archive.ReadInt();
                    masks = new uint[count];
                    for (int i = 0; i < count; i++)
                        masks[i] = archive.ReadUInt();

                    packedEntries = archive.ReadIntArray();
                }
            }
            if (!archive.EndRead3dmChunk(true))
                success = false;

            return success;
        }
        #endregion
    }
}
