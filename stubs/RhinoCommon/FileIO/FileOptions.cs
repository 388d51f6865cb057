// Stand-in for the host's API (RhinoCommon): the options of writing and reading a document file.
namespace Rhino.FileIO
{
    /// <summary>How a document is written. The stand-in's file has no history, preview image, render meshes or bitmaps.</summary>
    public class FileWriteOptions
    {
        public bool WriteSelectedObjectsOnly { get; set; }
        public bool IncludeHistory { get; set; } = true;
        public bool IncludePreviewImage { get; set; } = true;
        public bool IncludeRenderMeshes { get; set; } = true;
        public bool IncludeBitmapTable { get; set; } = true;
        /// <summary>The document's path and name become the file's.</summary>
        public bool UpdateDocumentPath { get; set; }
    }

    /// <summary>Why a file is read: opened as the document, or imported into it.</summary>
    public class FileReadOptions
    {
        public bool OpenMode { get; set; }
        public bool ImportMode { get; set; }
    }
}
