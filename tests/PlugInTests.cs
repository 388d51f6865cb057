using System.Linq;
using Rhino.Commands;
using Rhino.Runtime;
using Xunit;

namespace AlnoNor.Tests
{
    public class PlugInTests
    {
        /// <summary>The plug-in's commands, as a user types them.</summary>
        static readonly string[] Commands =
        {
            "AlignCPlaneWithBlock", "BlockAdd", "BlockCancel", "BlockChangeName", "BlockChangeOrigin", "BlockDisableMenuButtons",
            "BriroNoBlock", "BriroNoBlockOverride", "BlockFocus", "BlockLockHideOutside", "BlockRemove", "BlockSave",
            "BlockShowParent", "BlockUnique", "BriroNoSettings", "DisableDoubleClickOpenGroup", "GroupEdit", "ShowSameBlock",
            "ProjectMesh", "RandomLayerColor", "RandomObjectColor", "RandomRotate", "RandomSelect", "ReplaceObject",
            "ExportNamedViews", "ExportPerLayer", "ExtractBlockMember", "GHLoadManager", "ExtendBothSide", "IsPlanar",
            "AlignGrid", "SelContain", "SelectEveryNth", "ShowObjectInfo", "Scatter", "CurveToColumns", "BlockSelectedObjects",
            "DeleteLayerEnhance", "BlockReset", "BlockToGroup", "SelSameBlock", "UniqueBlocks", "GroundObjects", "BlockInCPlane",
            "GroupToBlock", "IsolateLayer", "UnIsolateLayer", "LayerToBlock", "LayerVisibleInvert", "BlockChangeLayer",
            "PerformBlockRename", "RenameAllBlocks", "BriroNoStartEditor",
        };

        [Fact]
        public void LoadingCreatesThePlugInAndEnablesItsMouseCallback()
        {
            TestHost.NewDoc();
            Assert.Contains(AlnoNor_Plugin.Instance, Host.PlugIns);
            Assert.True(InstanceEditMC.Get().Enabled);
        }

        [Fact]
        public void EveryPublicCommandClassIsRegisteredUnderItsOwnEnglishName()
        {
            TestHost.NewDoc();
            var assembly = typeof(AlnoNor_Plugin).Assembly;
            foreach (var name in Commands)
            {
                var command = Host.FindCommand(name);
                Assert.True(command != null && command.GetType().Assembly == assembly, name + " is not registered");
                Assert.Same(AlnoNor_Plugin.Instance, command.PlugIn);
            }
            var classes = assembly.GetExportedTypes().Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract).Select(t => t.FullName);
            var registered = Host.Commands.Where(c => c.GetType().Assembly == assembly).Select(c => c.GetType().FullName);
            Assert.Equal(classes.OrderBy(n => n), registered.OrderBy(n => n));
            Assert.Equal(Commands.Length, registered.Count());
        }
    }
}
