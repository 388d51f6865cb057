using AlnoNor.Commands.EditorCommands;
using AlnoNor.Properties;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.PlugIns;
using Rhino.UI;

namespace AlnoNor
{
    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    ///</summary>
    public class AlnoNor_Plugin : PlugIn
    {
        private static AlnoNor_Plugin _instance;

        private const uint BRIRONO_CHUNK_TYPECODE = 0x3DA894A3;
        private const int BRIRONO_DATA = 1, BRIRONO_START_SESSION = 0;

        public AlnoNor_Plugin()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the BriroNo plug-in.</summary>
        public static AlnoNor_Plugin Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override PlugInLoadTime LoadTime => StartupHelper.LoadAtStartup() ? PlugInLoadTime.AtStartup : PlugInLoadTime.WhenNeeded;

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            InstanceEditMC.Get().Enabled = true;
            return LoadReturnCode.Success;
        }

        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            if (doc == null || options.WriteSelectedObjectsOnly)
                return;
            //write active session or cache objects
            if (StateStack.HasAny())
            {
                bool success = archive.BeginWrite3dmChunk(BRIRONO_CHUNK_TYPECODE, BRIRONO_DATA, BRIRONO_START_SESSION);
                if (success)
                {
                    archive.WriteInt(StateStack.Count());
                    if (!archive.EndWrite3dmChunk())
                        success = false;
                }
                if (!success)
                {
                    RhinoApp.WriteLine(Properties.Resources.ERROR_WritingPluginData);
                    return;
                }
            }
            else
            {
                ObjectDataExtensions.ClearEditData(doc.Objects.GetObjectList(new ObjectEnumeratorSettings
                {
                    HiddenObjects = true,
                    LockedObjects = true,
                    IncludeLights = true,
                    ReferenceObjects = true
                }));
            }
        }

        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            if (!options.OpenMode || doc == null)
                return;

            bool success = archive.BeginRead3dmChunk(BRIRONO_CHUNK_TYPECODE, out int dataVersion, out int saveVersion);
            if (!success)
            {
                RhinoApp.WriteLine(Properties.Resources.ERROR_ReadingPluginData);
                return;
            }

            if (dataVersion == BRIRONO_DATA && saveVersion == BRIRONO_START_SESSION)
            {
                int sessionCount = archive.ReadInt();
                if (sessionCount != 0)
                    new SessionRestorer(doc).Restore(sessionCount);
            }

            if (!archive.EndRead3dmChunk(true))
                success = false;

            if (!success)
                RhinoApp.WriteLine(Properties.Resources.ERROR_ReadingPluginData);
        }

        protected override bool ShouldCallWriteDocument(FileWriteOptions options) =>
            StateStack.HasAny();
    }
}
