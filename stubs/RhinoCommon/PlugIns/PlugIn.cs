// Stand-in for the host's API (RhinoCommon): the plug-in base class that the host creates and loads.
using System;
using System.Reflection;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { Disabled = 0, AtStartup = 1, WhenNeeded = 2, WhenNeededIgnoreDockingBars = 6, WhenNeededOrOptionsDialog = 10, WhenNeededOrTabbedDockBar = 18 }

    public enum LoadReturnCode { ErrorShowDialog = 0, Success = 1, ErrorNoDialog = -1 }

    public abstract class PlugIn
    {
        public string Name => GetType().Assembly.GetName().Name;
        public Guid Id => Guid.TryParse(GetType().Assembly.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>()?.Value, out var g) ? g : GetType().GUID;

        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }

        internal LoadReturnCode CallOnLoad(ref string errorMessage) => OnLoad(ref errorMessage);
        internal bool CallShouldWrite(FileWriteOptions options) => ShouldCallWriteDocument(options);
        internal void CallWrite(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) => WriteDocument(doc, archive, options);
        internal void CallRead(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) => ReadDocument(doc, archive, options);
    }
}
