// The stand-in host's own commands (not part of RhinoCommon): Save and Open, in Rhino's words, for the stand-in's document file.
using System;
using System.Linq;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.Runtime.HostCommands
{
    /// <summary>Save path (or Enter to save to the document's file): writes the active document and makes the file its own.</summary>
    [CommandStyle(Style.NotUndoable)]
    class SaveCommand : Command
    {
        public override string EnglishName => "Save";
        public override Guid Id { get; } = new Guid("b86aee5d-ba3f-437b-a9e5-7de247456c19");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gs = new GetString();
            gs.SetCommandPrompt(doc.Path == null ? "Name of the file to save" : $"Name of the file to save <{doc.Path}>");
            gs.AcceptNothing(doc.Path != null);
            var got = gs.Get();
            string path = got == GetResult.Nothing ? doc.Path : got == GetResult.String ? gs.StringResult() : null;
            if (path == null) return gs.CommandResult();
            if (!System.IO.Path.HasExtension(path)) path += ".3dm";
            if (!DocumentFile.Write(doc, path, new FileWriteOptions { UpdateDocumentPath = true }, out string summary))
                return Result.Failure;
            RhinoApp.WriteLine($"Saved {doc.Path}: {summary}.");
            return Result.Success;
        }
    }

    /// <summary>Import path: the file's layers, groups, block definitions and objects are added to the active document.</summary>
    class ImportCommand : Command
    {
        public override string EnglishName => "Import";
        public override Guid Id { get; } = new Guid("3f0c6a52-9d4e-4b8a-8f3e-6b1d2c7e5a90");

        protected virtual bool Read(RhinoDoc doc, string path) => DocumentFile.Import(doc, path);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gs = new GetString();
            gs.SetCommandPrompt($"Name of the file to {EnglishName.ToLowerInvariant()}");
            if (gs.Get() != GetResult.String) return gs.CommandResult();
            if (!Read(doc, gs.StringResult())) return Result.Failure;
            var opened = RhinoDoc.ActiveDoc;
            RhinoApp.WriteLine($"{EnglishName}ed {gs.StringResult()}: now {opened.Objects.Count} objects, {opened.Layers.Count()} layers, " +
                $"{opened.Groups.Count()} groups, {opened.InstanceDefinitions.Count()} block definitions.");
            return Result.Success;
        }
    }

    /// <summary>Open path: the active document closes and the file's document takes its place.</summary>
    [CommandStyle(Style.NotUndoable)]
    class OpenCommand : ImportCommand
    {
        public override string EnglishName => "Open";
        public override Guid Id { get; } = new Guid("8bea8f8c-6993-4cc8-a714-b5e9064811c7");

        protected override bool Read(RhinoDoc doc, string path) => DocumentFile.Open(path);
    }
}
