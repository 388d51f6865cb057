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

        public ExportNamedViews()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(LanguageManager.n(Commands.kө妵殭办永伹));

        public static ExportNamedViews Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => LanguageManager.n(Commands.kө妱张伹);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            _abortFlag = false;

            if (0 == doc.NamedViews.Count)
            {
                RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妵殴张伹));
                return Result.Failure;
            }

            WatermarkManager.CheckCommand(Commands.BelvoRix_ExportNamedViews);

            RhinoApp.EscapeKeyPressed -=RhinoApp_EscapeKeyPressedd;
            RhinoApp.EscapeKeyPressed += RhinoApp_EscapeKeyPressedd;

            try
            {
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                desktopPath = Path.Combine(desktopPath, LanguageManager.n(Commands.kө妱张伹));
                var parentPath = Settings.GetString(LanguageManager.n(Commands.kө妳殤伹), desktopPath);
                var scaleMult = Settings.GetDouble(LanguageManager.n(Commands.kө殧殤伹), 2.0);
                var exportEach = Settings.GetBool(LanguageManager.n(Commands.kө张殤伹), true);

                doc.Views.Redraw();

                var scaleMultOption = new OptionDouble(scaleMult, 0.2, 10);
                var exportEachOption = new OptionToggle(false, LanguageManager.n(Commands.kө妶張伹), LanguageManager.n(Commands.kө妵殘永伹));
                var seperateLayerOption = new OptionToggle(exportEach, LanguageManager.n(Commands.kө霈殤伹), LanguageManager.n(Commands.kө殿殤伹));
                var go = new GetOption();

                go.SetCommandPrompt(LanguageManager.n(Commands.kө永殫伹));
                go.AcceptNothing(true);
                while (true)
                {
                    go.ClearCommandOptions();

                    var scaleMultOptionIndex = go.AddOptionDouble(LanguageManager.n(Commands.kө殧殤伹), ref scaleMultOption);
                    var seperateLayersOptioIndex = go.AddOptionToggle(LanguageManager.n(Commands.kө殺张伹), ref seperateLayerOption);
                    var getDirOptionIndex = go.AddOptionToggle(LanguageManager.n(Commands.kө霈永伹), ref exportEachOption);

                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妳殤永伹) + parentPath);

                    var size = doc.Views.ActiveView.Size;
                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妾殤废永伹), 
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
                        else if (opt.Index == seperateLayersOptioIndex)
                        {
                            exportEach = seperateLayerOption.CurrentValue;
                        }
                        else if (opt.Index == getDirOptionIndex)
                        {
                            if (exportEachOption.CurrentValue)
                            {
                                var dialog = new SelectFolderDialog { Title = LanguageManager.n(Commands.kө永殺伹)};
                                if (dialog.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow) == DialogResult.Ok)
                                {
                                    parentPath = Path.Combine(dialog.Directory, LanguageManager.n(Commands.kө妱张伹));
                                }
                                else
                                {
                                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妶殧伹));
                                }
                            }

                            exportEachOption.CurrentValue = false;
                        }

                        doc.Views.Redraw();
                    }
                    else
                    {
                        Settings.SetString(LanguageManager.n(Commands.kө妳殤伹), parentPath);
                        Settings.SetDouble(LanguageManager.n(Commands.kө殧殤伹), scaleMult);
                        Settings.SetBool(LanguageManager.n(Commands.kө张殤伹), exportEach);

                        exportEachOption.Dispose();
                        scaleMultOption.Dispose();
                        seperateLayerOption.Dispose();
                        go.Dispose();

                        if (false == Directory.Exists(parentPath))
                            Directory.CreateDirectory(parentPath);

                        var now = DateTime.Now.ToString(LanguageManager.n(Commands.kө标伹));
                        ExportNamedViewsCore(doc, parentPath, scaleMult, exportEach, now);

                        if (_abortFlag)
                            RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妵废张伹));
                        else
                            RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妾殫张伹));
                        break;
                    }
                }
            }
            finally
            {
                RhinoApp.EscapeKeyPressed -=RhinoApp_EscapeKeyPressedd;
            }

            return Result.Success;
        }

        private void RhinoApp_EscapeKeyPressedd(object sender, EventArgs e) => _abortFlag = true;

        private void ExportNamedViewsCore(RhinoDoc doc, string parentPath, double scaleMult, bool exportEach, string now)
        {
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

            for (var i = 0; i < doc.NamedViews.Count; i++)
            {
                if (_abortFlag)
                    break;

                var namedView = doc.NamedViews[i].Viewport;
                doc.NamedViews.Restore(i, doc.Views.ActiveView.ActiveViewport);
                var image = viewCapture.CaptureToBitmap(doc.Views.ActiveView);
                var fileName = string.Join("_", doc.NamedViews[i].Name.Split(Path.GetInvalidFileNameChars()));

                if (exportEach)
                {
                    var filePath = Path.Combine(parentPath, fileName + LanguageManager.n(Commands.kө霉殿伹));
                        image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妾废伹) + filePath);
                }
                else
                {
                    var filePath = Path.Combine(parentPath, fileName + LanguageManager.n(Commands.kө妱霈永伹) + now + LanguageManager.n(Commands.kө霉殿伹));
                        image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    RhinoApp.CommandLineOut.WriteLine(LanguageManager.n(Commands.kө妾废伹) + filePath);
                }
                image.Dispose();

                doc.Views.Redraw();
                System.Threading.Thread.Sleep(500);
            }

            doc.Views.ActiveView.ActiveViewport.SetViewProjection(originalView, true);
            doc.Views.ActiveView.ActiveViewport.PushViewProjection();
            doc.Views.Redraw();

            if (!_abortFlag)
                System.Diagnostics.Process.Start(parentPath);
        }
    }
}
