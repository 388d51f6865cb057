/*
 * Lets the user turn automatic loading of Grasshopper assemblies on or off through a checklist
 * window. GHLoadManager opens OP_GHPlugInManager, which builds its list from
 * OP_GHLoadItem.GetLoadItems. An item counts as disabled when a marker file with extension .no6 or
 * .no8 sits beside its assembly. On OK, each item's checked state goes to SetAutoLoading, which
 * creates or deletes those markers. The number of real changes decides whether the user is told
 * about them or, with a canvas open, offered the unload command. The window can also be dragged
 * with the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;

namespace AlnoNor.Commands.BelvoRix
{
    public class GHLoadManager : Rhino.Commands.Command
    {
        private static GHLoadManager _instance;

        public GHLoadManager()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(LanguageManager.Get(Commands.GHLoadManagerId));

        public static GHLoadManager Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => LanguageManager.Get(Commands.GHLoadManagerName);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.ReportUsage(Commands.BelvoRix_GHLoadManager);
            // The form is shown modelessly, so the command returns at once while the window stays
            // open.
            var form = new OP_GHPlugInManager();
            form.Show();
            return Result.Success;
        }
    }

    class OP_GHPlugInManager : Form
    {
        private CheckBoxList itemList;
        private readonly OP_GHLoadItem[] items;
        /// <summary>
        /// (-1, -1) means no drag is in progress. A mouse press stores the press point and a
        /// release resets it.
        /// </summary>
        private PointF prevMouseLocation = new PointF(-1, -1);

        public OP_GHPlugInManager()
        {
            this.items = OP_GHLoadItem.GetLoadItems();

            this.InitializeComponent();

            this.MouseDown += OnMouseDown;
            this.MouseUp += OnMouseUp;
            this.MouseMove += OnMouseMove;
        }

        void OnMouseDown(object sender, MouseEventArgs e)
        {
            this.prevMouseLocation = e.Location;
        }

        void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Release applies the last offset and ends the drag.
            if (this.prevMouseLocation.X > -1)
            {
                this.MoveFormBy(e.Location);
                this.prevMouseLocation = new Eto.Drawing.Point(-1, -1);
            }
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.prevMouseLocation.X > -1)
            {
                this.MoveFormBy(e.Location);
            }
        }

        /// <summary>
        /// Moves the window by the pointer's offset from the press point, truncated to whole
        /// pixels. A zero offset on both axes changes nothing.
        /// </summary>
        void MoveFormBy(PointF location)
        {
            int dX = (int)(location.X - this.prevMouseLocation.X);
            int dY = (int)(location.Y - this.prevMouseLocation.Y);
            if (Math.Abs(dX) > 0 || Math.Abs(dY) > 0)
            {
                var pos = this.Location;
                pos.X += dX;
                pos.Y += dY;
                this.Location = pos;
            }
        }

        void DoCommit(object sender, EventArgs e)
        {
            var changedCount = 0;
            // The checked keys are assembly paths, so each item is enabled when its path is
            // checked and disabled otherwise.
            var selectedSet = new System.Collections.Generic.HashSet<string>(this.itemList.SelectedKeys);
            foreach (var item in this.items)
            {
                var selected = selectedSet.Contains(item.DllPath);
                // Only items whose marker files were actually created or deleted are counted, so
                // confirming an unchanged list reports nothing.
                if (item.SetAutoLoading(selected))
                    changedCount++;
            }

            if (0 < changedCount)
            {
                // Picks the singular or plural word to match the count.
                var pluginNoun = changedCount > 1 ? LanguageManager.Get(Commands.GHLoadManagerPlugIns) : LanguageManager.Get(Commands.GHLoadManagerPlugIn);
                // When a Grasshopper canvas exists, the user may confirm running the unload
                // command. Otherwise only the count is shown.
                if (Instances.ActiveCanvas != null)
                {
                    if (MessageBox.Show(string.Format(LanguageManager.Get(Commands.GHLoadManagerChangedFormat), changedCount, pluginNoun)
                                        + LanguageManager.Get(Commands.GHLoadManagerUnloadQuestion), LanguageManager.Get(Commands.GHLoadManagerGrasshopper),
                                        MessageBoxButtons.OKCancel, MessageBoxType.Information, MessageBoxDefaultButton.Default) == DialogResult.Ok)
                    {
                        Grasshopper.Plugin.Commands.Run_GrasshopperUnloadPlugin();
                    }
                }
                else
                {
                    MessageBox.Show(string.Format(LanguageManager.Get(Commands.GHLoadManagerChangedFormat), changedCount, pluginNoun));
                }
            }
            // The window closes whether or not anything changed.
            this.Close();
        }

        /// <summary>
        /// Builds a 400 by 800 window with a scrollable checklist above OK and Cancel buttons that
        /// split the width. The list's keys and tooltips are assembly paths, and items currently
        /// loaded at startup start checked. The window opens 200 pixels right of and below Rhino's
        /// main window and stays on top.
        /// </summary>
        void InitializeComponent()
        {
            this.Title = LanguageManager.Get(Commands.GHLoadManagerTitle);
            this.Size = new Size(400, 800);

            this.itemList = new CheckBoxList
            {
                Orientation = Orientation.Vertical,
                ItemToolTipBinding = Binding.Delegate<ListItem, string>(i => i.Key)
            };
            foreach (var item in this.items)
                this.itemList.Items.Add(new ListItem
                {
                    Text = item.DisplayName,
                    Key = item.DllPath,
                    Tag = item
                });

            this.itemList.SelectedKeys = this.items.Where(item => item.IsLoadedStartup)
                                                .Select(item => item.DllPath);
            var scrollView = new Scrollable { Content = this.itemList };

            var commitButton = new Button { Text = LanguageManager.Get(Commands.GHLoadManagerOk) };
            commitButton.Click += DoCommit;
            var cancelButton = new Button { Text = LanguageManager.Get(Commands.GHLoadManagerCancel) };
            cancelButton.Click += DoCancel;
            var buttonHolder = new StackLayout(new StackLayoutItem(commitButton, true), new StackLayoutItem(cancelButton, true))
            {
                Orientation = Orientation.Horizontal,
                Spacing = 50,
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            };

            this.Content = new StackLayout(new StackLayoutItem(scrollView, true), buttonHolder)
            {
                Spacing = 20,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
            };

            var mainWindow = RhinoEtoApp.MainWindow;
            this.Location = mainWindow.Location + new Eto.Drawing.Point(200, 200);
            this.Topmost = true;
        }


        void DoCancel(object sender, EventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// One assembly file, plus whether markers beside it keep it from loading.
    /// </summary>
    class OP_GHLoadItem
    {
        /// <summary>
        /// Either marker extension beside an assembly is enough to mark it as not loaded.
        /// </summary>
        const string rhino6MarkerExt = ".no6";
        const string rhino8MarkerExt = ".no8";

        public string DisplayName { get; private set; }
        public string DllPath { get; private set; }
        public bool IsLoadedStartup { get; private set; }

        /// <summary>
        /// Marker contents are a configured prefix, the display name and a suffix specific to each
        /// marker.
        /// </summary>
        string GetRhino6MarkerText() => LanguageManager.Get(Commands.GHLoadManagerLoaderTextStart) + this.DisplayName + LanguageManager.Get(Commands.GHLoadManagerRhino6Suffix);
        string GetRhino8MarkerText() => LanguageManager.Get(Commands.GHLoadManagerLoaderTextStart) + this.DisplayName + LanguageManager.Get(Commands.GHLoadManagerRhino8Suffix);

        /// <summary>
        /// Returns true only if it created or deleted a marker. Enabling deletes both markers,
        /// while disabling writes whichever one is missing. For example, disabling an item with
        /// only the .no6 marker writes the .no8 one and returns true, but enabling an item with no
        /// markers returns false. A missing assembly also returns false, and any exception is
        /// written to the command line and returns false.
        /// </summary>
        public bool SetAutoLoading(bool on)
        {
            try
            {
                if (!System.IO.File.Exists(this.DllPath))
                    return false;

                var rhino6Marker = System.IO.Path.ChangeExtension(this.DllPath, rhino6MarkerExt);
                var rhino8Marker = System.IO.Path.ChangeExtension(this.DllPath, rhino8MarkerExt);
                var isProcessed = false;
                if (on)
                {
                    if (System.IO.File.Exists(rhino6Marker))
                    {
                        System.IO.File.Delete(rhino6Marker);
                        isProcessed = true;
                    }
                    if (System.IO.File.Exists(rhino8Marker))
                    {
                        System.IO.File.Delete(rhino8Marker);
                        isProcessed = true;
                    }
                }
                else
                {
                    if (!System.IO.File.Exists(rhino6Marker))
                    {
                        System.IO.File.WriteAllText(rhino6Marker, this.GetRhino6MarkerText());
                        isProcessed = true;
                    }
                    if (!System.IO.File.Exists(rhino8Marker))
                    {
                        System.IO.File.WriteAllText(rhino8Marker, this.GetRhino8MarkerText());
                        isProcessed = true;
                    }
                }

                return isProcessed;
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine(string.Format(LanguageManager.Get(Commands.GHLoadManagerChangeFailedFormat), this.DisplayName, on ? LanguageManager.Get(Commands.GHLoadManagerEnable) : LanguageManager.Get(Commands.GHLoadManagerDisable), e));
                return false;
            }
        }

        /// <summary>
        /// A linear scan by exact path, used to skip files already listed.
        /// </summary>
        static bool ExistsIn(IEnumerable<OP_GHLoadItem> items, string dllPath)
        {
            foreach (var item in items)
                if (item.DllPath == dllPath)
                    return true;

            return false;
        }

        /// <summary>
        /// Scans two sets of folders. The custom folder list is copied, and each assembly folder is
        /// removed from the copy, so the second pass sees only custom folders not already covered.
        /// Assembly folders whose path starts with the configured prefix are skipped, but they are
        /// still removed from the custom list.
        /// </summary>
        public static OP_GHLoadItem[] GetLoadItems()
        {
            var loadedItems = new List<OP_GHLoadItem>();

            var customFolders = new System.Collections.Generic.List<string>(Folders.CustomAssemblyFolders);
            foreach (var assemblyFolder in Folders.AssemblyFolders)
            {
                customFolders.Remove(assemblyFolder.Folder);
                if (assemblyFolder.Folder.StartsWith(LanguageManager.Get(Commands.GHLoadManagerProgramFiles)))
                    continue;
                // Files matching the search pattern are kept only when their extension equals the
                // configured extension exactly. Each assembly folder uses its own search option.
                foreach (var file in System.IO.Directory.GetFiles(assemblyFolder.Folder, LanguageManager.Get(Commands.GHLoadManagerGhaPattern), assemblyFolder.SearchOption).Where(file => System.IO.Path.GetExtension(file) == LanguageManager.Get(Commands.GHLoadManagerGhaExtension)))
                {
                    if (ExistsIn(loadedItems, file))
                        continue;

                    var rhino6Marker = System.IO.Path.ChangeExtension(file, rhino6MarkerExt);
                    var rhino8Marker = System.IO.Path.ChangeExtension(file, rhino8MarkerExt);
                    // Either marker makes the item start unchecked and gives its name the
                    // not-loaded suffix.
                    var hasMarker = System.IO.File.Exists(rhino6Marker) || System.IO.File.Exists(rhino8Marker);

                    var endWith = LanguageManager.Get(Commands.GHLoadManagerLoadedSuffix);
                    if (hasMarker)
                        endWith = LanguageManager.Get(Commands.GHLoadManagerNotLoadedSuffix);
                    loadedItems.Add(new OP_GHLoadItem()
                    {
                        DisplayName = System.IO.Path.GetFileNameWithoutExtension(file) + endWith,
                        DllPath = file,
                        IsLoadedStartup = !hasMarker,
                    });
                }
            }

            foreach (var dir in customFolders)
            {
                if (!System.IO.Directory.Exists(dir))
                    continue;
                // Custom folders that no longer exist are skipped, and the rest are searched
                // through all subdirectories.
                foreach (var file
                         in System.IO.Directory.GetFiles(dir, LanguageManager.Get(Commands.GHLoadManagerGhaPattern), System.IO.SearchOption.AllDirectories).Where(file => System.IO.Path.GetExtension(file) == LanguageManager.Get(Commands.GHLoadManagerGhaExtension)))
                {
                    if (ExistsIn(loadedItems, file))
                        continue;

                    var hasMarker = System.IO.File.Exists(System.IO.Path.ChangeExtension(file, rhino6MarkerExt)) || System.IO.File.Exists(System.IO.Path.ChangeExtension(file, rhino8MarkerExt));

                    var endWith = LanguageManager.Get(Commands.GHLoadManagerLoadedSuffix);
                    if (hasMarker)
                        endWith = LanguageManager.Get(Commands.GHLoadManagerNotLoadedSuffix);
                    loadedItems.Add(new OP_GHLoadItem()
                    {
                        DisplayName = System.IO.Path.GetFileNameWithoutExtension(file) + endWith,
                        DllPath = file,
                        IsLoadedStartup = !hasMarker,
                    });
                }
            }

            return loadedItems.ToArray();
        }
    }
}
