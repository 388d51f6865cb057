/*
 * Renders each named view of the document to a JPEG file. RunCommand loads the saved folder, scale
 * and overwrite settings. It then loops on a command-line prompt so the user can change them,
 * saves them and hands them to ExportNamedViewsCore. The core restores each named view into the
 * active viewport, captures it at the scaled size and saves it, and afterwards puts the original
 * viewport back. An Escape handler sets _abortFlag, which the core reads to stop early and
 * RunCommand reads to pick its closing message.
 */
using System;
using System.Drawing;
using System.IO;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace AlnoNor.Commands.BelvoRix
{
    public class ExportNamedViews : Rhino.Commands.Command
    {
        private static ExportNamedViews _instance;
        private bool _abortFlag;

        /// <summary>
        /// The constructor publishes the most recently created instance through Instance.
        /// </summary>
        public ExportNamedViews()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(LanguageManager.Get(Commands.ExportNamedViewsId));

        public static ExportNamedViews Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => LanguageManager.Get(Commands.ExportNamedViewsName);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Set by the Escape handler while an export runs. It is cleared at the start of each
            // run and checked before each named view is captured.
            _abortFlag = false;

            // With no named views there is nothing to export, so the command fails before it reads
            // settings or subscribes to Escape.
            if (0 == doc.NamedViews.Count)
            {
                RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsNoNamedViews));
                return Result.Failure;
            }

            WatermarkManager.ReportUsage(Commands.BelvoRix_ExportNamedViews);

            // Removing before adding keeps exactly one subscription even if the handler is still
            // attached. The finally block removes it again however the method exits.
            RhinoApp.EscapeKeyPressed -=OnEscapeKeyPressed;
            RhinoApp.EscapeKeyPressed += OnEscapeKeyPressed;

            try
            {
                // The default folder is a subfolder named after the command on the desktop. A
                // folder saved by an earlier run takes precedence over it.
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                desktopPath = Path.Combine(desktopPath, LanguageManager.Get(Commands.ExportNamedViewsName));
                var parentPath = Settings.GetString(LanguageManager.Get(Commands.ExportNamedViewsFolderSetting), desktopPath);
                var scaleMult = Settings.GetDouble(LanguageManager.Get(Commands.ExportNamedViewsScaleOption), 2.0);
                var overwrite = Settings.GetBool(LanguageManager.Get(Commands.ExportNamedViewsOverwriteSetting), true);

                doc.Views.Redraw();

                // The scale option accepts values from 0.2 to 10.
                var scaleMultOption = new OptionDouble(scaleMult, 0.2, 10);
                // This toggle works like a button: choosing it sets it true, the handler below
                // opens a folder dialog, and then the toggle is reset to false.
                var browseFolderOption = new OptionToggle(false, LanguageManager.Get(Commands.ExportNamedViewsFolderCurrent), LanguageManager.Get(Commands.ExportNamedViewsFolderBrowse));
                var overwriteOption = new OptionToggle(overwrite, LanguageManager.Get(Commands.ExportNamedViewsNo), LanguageManager.Get(Commands.ExportNamedViewsYes));
                var go = new GetOption();

                go.SetCommandPrompt(LanguageManager.Get(Commands.ExportNamedViewsPrompt));
                go.AcceptNothing(true);
                // Each pass re-adds the options to get fresh indices for telling which one was
                // picked. It also reprints the folder and the resulting image size.
                while (true)
                {
                    go.ClearCommandOptions();

                    var scaleMultOptionIndex = go.AddOptionDouble(LanguageManager.Get(Commands.ExportNamedViewsScaleOption), ref scaleMultOption);
                    var overwriteOptionIndex = go.AddOptionToggle(LanguageManager.Get(Commands.ExportNamedViewsOverwriteOption), ref overwriteOption);
                    var getDirOptionIndex = go.AddOptionToggle(LanguageManager.Get(Commands.ExportNamedViewsFolderOption), ref browseFolderOption);

                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsFolderLabel) + parentPath);

                    // Width and height are truncated after scaling, the same way the capture
                    // computes them. For example, a 1000 by 600 viewport at scale 2.0 gives 2000
                    // by 1200.
                    var size = doc.Views.ActiveView.Size;
                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsImageSizeFormat), 
                        (int) (size.Width*scaleMult), (int) (size.Height*scaleMult));

                    var res = go.Get();
                    if (res == GetResult.Option)
                    {
                        var opt = go.Option();
                        if (opt == null)
                            continue;
                        if (opt.Index == scaleMultOptionIndex)
                        {
                            scaleMult = scaleMultOption.CurrentValue;
                        }
                        else if (opt.Index == overwriteOptionIndex)
                        {
                            overwrite = overwriteOption.CurrentValue;
                        }
                        else if (opt.Index == getDirOptionIndex)
                        {
                            if (browseFolderOption.CurrentValue)
                            {
                                var dialog = new SelectFolderDialog { Title = LanguageManager.Get(Commands.ExportNamedViewsSelectFolderTitle)};
                                if (dialog.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow) == DialogResult.Ok)
                                {
                                    // The chosen directory gets a subfolder named after the
                                    // command, matching the desktop default.
                                    parentPath = Path.Combine(dialog.Directory, LanguageManager.Get(Commands.ExportNamedViewsName));
                                }
                                else
                                {
                                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsFolderUnchanged));
                                }
                            }

                            browseFolderOption.CurrentValue = false;
                        }

                        doc.Views.Redraw();
                    }
                    else
                    {
                        // Any result other than an option click, such as pressing Enter, lands
                        // here. The current values are saved for the next run, the option objects
                        // are disposed and the export starts.
                        Settings.SetString(LanguageManager.Get(Commands.ExportNamedViewsFolderSetting), parentPath);
                        Settings.SetDouble(LanguageManager.Get(Commands.ExportNamedViewsScaleOption), scaleMult);
                        Settings.SetBool(LanguageManager.Get(Commands.ExportNamedViewsOverwriteSetting), overwrite);

                        browseFolderOption.Dispose();
                        scaleMultOption.Dispose();
                        overwriteOption.Dispose();
                        go.Dispose();

                        if (false == Directory.Exists(parentPath))
                            Directory.CreateDirectory(parentPath);

                        // One timestamp is taken per run, so every file of this run gets the same
                        // suffix when overwrite is off.
                        var timestamp = DateTime.Now.ToString(LanguageManager.Get(Commands.ExportNamedViewsTimestampFormat));
                        ExportNamedViewsCore(doc, parentPath, scaleMult, overwrite, timestamp);

                        if (_abortFlag)
                            RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsStopped));
                        else
                            RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsFinished));
                        break;
                    }
                }
            }
            finally
            {
                RhinoApp.EscapeKeyPressed -=OnEscapeKeyPressed;
            }

            return Result.Success;
        }

        private void OnEscapeKeyPressed(object sender, EventArgs e) => _abortFlag = true;

        /// <summary>
        /// All images share one capture size, taken from the active view before any named view is
        /// restored into it.
        /// </summary>
        private void ExportNamedViewsCore(RhinoDoc doc, string parentPath, double scaleMult, bool overwrite, string timestamp)
        {
            // A copy of the active viewport is kept so the view can be put back after the loop has
            // changed it.
            var originalView = new ViewportInfo(doc.Views.ActiveView.ActiveViewport);
            var size = doc.Views.ActiveView.Size;
            var viewCapture = new ViewCapture
            {
                Width = (int) (size.Width*scaleMult),
                Height = (int) (size.Height*scaleMult),
                ScaleScreenItems = false,
                DrawAxes = false,
                DrawGrid = false,
                DrawGridAxes = false,
                TransparentBackground = false,
                RealtimeRenderPasses = 500
            };

            // The abort flag is checked before each view, so Escape lets the current image finish
            // and stops before the next one.
            for (var i = 0; i < doc.NamedViews.Count; i++)
            {
                if (_abortFlag)
                    break;

                var namedView = doc.NamedViews[i].Viewport;
                // Restoring writes the named view into the active viewport, which is then captured
                // at the fixed size.
                doc.NamedViews.Restore(i, doc.Views.ActiveView.ActiveViewport);
                var image = viewCapture.CaptureToBitmap(doc.Views.ActiveView);
                // Each character not allowed in file names is replaced by an underscore, so "A/B"
                // becomes "A_B".
                var fileName = string.Join("_", doc.NamedViews[i].Name.Split(Path.GetInvalidFileNameChars()));

                // With overwrite on, the name has no timestamp, so a later run replaces this
                // view's earlier file. Otherwise a separator and the run's timestamp are appended.
                if (overwrite)
                {
                    var filePath = Path.Combine(parentPath, fileName + LanguageManager.Get(Commands.ExportNamedViewsJpgExtension));
                        image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsSaved) + filePath);
                }
                else
                {
                    var filePath = Path.Combine(parentPath, fileName + LanguageManager.Get(Commands.ExportNamedViewsTimestampSeparator) + timestamp + LanguageManager.Get(Commands.ExportNamedViewsJpgExtension));
                        image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.Get(Commands.ExportNamedViewsSaved) + filePath);
                }
                image.Dispose();

                doc.Views.Redraw();
                // After redrawing, the loop waits half a second before moving on to the next view.
                System.Threading.Thread.Sleep(500);
            }

            // The saved projection is reapplied and pushed onto the view history. The output
            // folder is opened only when the run was not stopped.
            doc.Views.ActiveView.ActiveViewport.SetViewProjection(originalView, true);
            doc.Views.ActiveView.ActiveViewport.PushViewProjection();
            doc.Views.Redraw();

            if (!_abortFlag)
                System.Diagnostics.Process.Start(parentPath);
        }
    }
}
