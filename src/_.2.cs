using Eto.Forms;
using Rhino;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino.UI;
using Rhino.DocObjects;

namespace 뵊
{
    using Strings = a.bl;
    using LanguageHelper = 볱;
    using RenamePair = AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock.BlockRenameTemplateTranslation;
    using RenameToken = AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock.BlockRenameTemplate;
    using TokenError = AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock.InstanceName;
    using PerformBlockRenameCommand = AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock.PerformBlockRenameCommand;

    internal class BlockRenameForm : Form
    {
        private readonly RhinoDoc doc;
        private readonly bool useLocalizedText = LanguageHelper.뵊();
        private TextBox arrowTextBox, oldNamesTextBox, newNamesTextBox;
        private CheckBox selectedOnlyCheckBox, tokenModeCheckBox;
        private TextBox findTextBox, replaceTextBox;
        private Eto.Drawing.PointF dragStart = new Eto.Drawing.PointF(-1, -1);
        private static readonly string NewLine = Environment.NewLine;

        public BlockRenameForm(RhinoDoc doc)
        {
            this.doc = doc;
            this.InitializeLayout();
            MouseDown += this.OnFormMouseDown;
            MouseUp += this.OnFormMouseUp;
            MouseMove += this.OnFormMouseMove;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            this.IsClosed = true;
            base.OnClosing(e);
        }

        public bool IsClosed { get; private set; }

        private void OnApplyClick(object sender, EventArgs args)
        {
            try
            {
                RenamePair[] pairs;
                this.BuildRenamePairs(out pairs);
                if (pairs.Length == 0) return;

                if (Rhino.Commands.Command.InCommand())
                {
                    MessageBox.Show(useLocalizedText ? Strings.볺뵡() : Strings.볺뵖());
                    return;
                }
                PerformBlockRenameCommand.Instance.뵊(pairs);
                RhinoApp.ExecuteCommand(doc, PerformBlockRenameCommand.Instance.EnglishName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Strings.볺볻(), NewLine, ex, NewLine));
            }
        }

        private void OnPreviewClick(object sender, EventArgs args)
        {
            try
            {
                RenamePair[] pairs;
                this.BuildRenamePairs(out pairs);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Strings.볺볻(), NewLine, ex, NewLine));
            }
        }

        private void BuildRenamePairs(out RenamePair[] pairs)
        {
            pairs = Array.Empty<RenamePair>();
            if (!this.ValidateFindText()) return;

            string find = findTextBox.Text;
            string replace = replaceTextBox.Text;
            bool tokenMode = tokenModeCheckBox.Checked ?? false;
            RenameToken token = null;
            if (tokenMode && !RenameToken.Create(find, replace, useLocalizedText, out token, out string tokenError))
            {
                MessageBox.Show(tokenError);
                return;
            }
            bool selectedOnly = selectedOnlyCheckBox.Checked ?? false;
            string[] oldNames = this.GetBlockNames(selectedOnly);
            string[] newNames = oldNames.ToArray();
            if (oldNames.Length == 0)
            {
                if (selectedOnly) MessageBox.Show(useLocalizedText ? Strings.볺봒() : Strings.볺뵞());
                else MessageBox.Show(useLocalizedText ? Strings.볺뵑() : Strings.볺봫());
                return;
            }
            for (int i = 0; i < newNames.Length; i++)
            {
                string message;
                if (tokenMode)
                {
                    if (this.TryApplyToken(token, newNames, i, out message)) continue;
                    MessageBox.Show(useLocalizedText ? Strings.볺볶() + newNames[i] + Strings.뵆봆() + Environment.NewLine + message : Strings.볺봰() + newNames[i] + Strings.뵆봆() + Environment.NewLine + message);
                    return;
                }
                string replaced = newNames[i].Replace(find, replace);
                newNames[i] = replaced;
            }
            List<RenamePair> changed = new List<RenamePair>();
            for (int i = 0; i < oldNames.Length; i++)
            {
                if (oldNames[i] != newNames[i]) changed.Add(new RenamePair(oldNames[i], newNames[i]));
            }
            pairs = changed.ToArray();
            if (pairs.Length == 0)
            {
                if (selectedOnly) oldNamesTextBox.Text = useLocalizedText ? string.Format(Strings.볺뵂(), NewLine, oldNames.Length) : string.Format(Strings.볺뵝(), NewLine, oldNames.Length);
                else oldNamesTextBox.Text = useLocalizedText ? string.Format(Strings.볺뵠(), NewLine, oldNames.Length) : string.Format(Strings.볺봸(), NewLine, oldNames.Length);
                newNamesTextBox.Text = Strings.뵊();
                arrowTextBox.Text = Strings.뵊();
                return;
            }
            List<string> oldLines = changed.Select(pair => pair.OldName).ToList();
            if (selectedOnly) oldLines.Insert(0, useLocalizedText ? string.Format(Strings.볺봂(), oldNames.Length, NewLine) : string.Format(Strings.볺볮(), oldNames.Length, NewLine));
            else oldLines.Insert(0, useLocalizedText ? string.Format(Strings.볺봌(), oldNames.Length, NewLine) : string.Format(Strings.볺봹(), oldNames.Length, NewLine));
            oldNamesTextBox.Text = string.Join(NewLine, oldLines);
            List<string> newLines = changed.Select(pair => pair.NewName).ToList();
            newLines.Insert(0, useLocalizedText ? string.Format(Strings.볺봧(), changed.Count, NewLine) : string.Format(Strings.볺봼(), changed.Count, NewLine));
            newNamesTextBox.Text = string.Join(NewLine, newLines);
            arrowTextBox.Text = NewLine + NewLine + string.Join(NewLine, changed.Select(pair => Strings.뵔뵜()));
        }

        private bool TryApplyToken(RenameToken token, string[] names, int index, out string message)
        {
            if (!token.Match(names[index], useLocalizedText, out message, out TokenError error))
                return true;

            if (!token.GetNewName(error, useLocalizedText, out string newName, out message))
                return false;

            if (newName != names[index] && names.Contains(newName))
            {
                message = useLocalizedText ? Strings.볺뵙() + newName + Strings.볺봐() : Strings.볺봱() + newName + Strings.볺뵉();
                return false;
            }
            names[index] = newName;
            return true;
        }

        private string[] GetBlockNames(bool selectedOnly)
        {
            if (selectedOnly)
            {
                HashSet<string> names = new HashSet<string>();
                foreach (RhinoObject rhinoObject in doc.Objects.GetSelectedObjects(false, false))
                {
                    InstanceObject instance = rhinoObject as InstanceObject;
                    if (instance != null) names.Add(instance.InstanceDefinition.Name);
                }
                return names.ToArray();
            }
            return doc.InstanceDefinitions.GetList(true).Select(definition => definition.Name).ToArray();
        }

        private bool ValidateFindText()
        {
            if (string.IsNullOrWhiteSpace(findTextBox.Text))
            {
                MessageBox.Show(useLocalizedText ? Strings.볺뵁() : Strings.볺뵒());
                return false;
            }
            return true;
        }

        private void OnFormMouseDown(object sender, MouseEventArgs args) => dragStart = args.Location;
        private void OnFormMouseUp(object sender, MouseEventArgs args)
        {
            if (dragStart.X > -1)
            {
                this.DragTo(args.Location);
                dragStart = new Eto.Drawing.PointF(-1, -1);
            }
        }
        private void OnFormMouseMove(object sender, MouseEventArgs args)
        {
            if (dragStart.X > -1) this.DragTo(args.Location);
        }

        private void DragTo(Eto.Drawing.PointF point)
        {
            int dx = (int)(point.X - dragStart.X);
            int dy = (int)(point.Y - dragStart.Y);
            if (Math.Abs(dx) > 0 || Math.Abs(dy) > 0)
            {
                Eto.Drawing.Point location = Location;
                location.X += dx;
                location.Y += dy;
                Location = location;
            }
        }

        private void InitializeLayout()
        {
            Eto.Drawing.Color formBackground = new Eto.Drawing.Color(50f / 255, 50f / 255, 50f / 255, 1);
            Eto.Drawing.Color lightText = new Eto.Drawing.Color(210f / 255, 210f / 255, 210f / 255, 1);
            Eto.Drawing.Color brightText = new Eto.Drawing.Color(250f / 255, 250f / 255, 250f / 255, 1);
            Eto.Drawing.Color boxBackground = new Eto.Drawing.Color(30f / 255, 30f / 255, 30f / 255, 1);
            BackgroundColor = formBackground;

            string localFontName = Strings.볺봺();
            string defaultFontName = Strings.볺뵎();
            Eto.Drawing.Font normalFont = useLocalizedText ? new Eto.Drawing.Font(localFontName, 10f) : new Eto.Drawing.Font(defaultFontName, 10f);
            Eto.Drawing.Font boldFont = useLocalizedText ? new Eto.Drawing.Font(localFontName, 12f, Eto.Drawing.FontStyle.Bold) : new Eto.Drawing.Font(defaultFontName, 12f, Eto.Drawing.FontStyle.Bold);
            Eto.Drawing.Font smallFont = useLocalizedText ? new Eto.Drawing.Font(localFontName, 8f) : new Eto.Drawing.Font(defaultFontName, 8f);

            Label titleLabel = new Label
            {
                Text = useLocalizedText ? Strings.볺볳() : Strings.볺볬(),
                Font = boldFont,
                BackgroundColor = formBackground,
                TextColor = brightText
            };
            string tokenHelpText = useLocalizedText ? 
Strings.볺뵗() + NewLine +
Strings.볺봜() + NewLine +
Strings.볺뵛() + NewLine +
Strings.볺봻() + NewLine +
Strings.볺봑() + NewLine +
Strings.볺봥() + NewLine + NewLine +
Strings.볺봛() + NewLine +
Strings.볺뵢() + NewLine +
Strings.볺봡() + NewLine + NewLine +
Strings.볺볫() + NewLine +
Strings.볺봄() + NewLine +
Strings.볺봙() + NewLine +
Strings.볺봖() + NewLine +
Strings.볺봶() + NewLine +
Strings.볺볾() + NewLine +
Strings.볺뵐() + NewLine + NewLine +
Strings.볺볥()
 :
Strings.볺볤() + NewLine + 
Strings.볺볲() + NewLine +
Strings.볺봭() + NewLine + 
Strings.볺볰() + NewLine +
Strings.볺뵍() + NewLine + NewLine +
Strings.볺뵏() + NewLine +
Strings.볺복() + NewLine +
Strings.볺봠() + NewLine + NewLine +
Strings.볺볭() + NewLine +
Strings.볺뵚() + NewLine +
Strings.볺뵌() + NewLine +
Strings.볺볷() + NewLine +
Strings.볺뵟() + NewLine +
Strings.볺봤() + NewLine +
Strings.볺봆() + NewLine + NewLine +
Strings.볺볿()
;
            string replaceHelpText = useLocalizedText ?
Strings.볺봦() + NewLine +
Strings.볺봇() + NewLine +
Strings.볺뵇() + NewLine +
Strings.볺봈() + NewLine + NewLine +
Strings.볺봳() + NewLine +
Strings.볺봞() + NewLine +
Strings.볺봓() + NewLine +
Strings.볺봀() + NewLine +
Strings.볺봊()
 :
Strings.볺볼() + NewLine +
Strings.볺봃() + NewLine +
Strings.볺봩() + NewLine +
Strings.볺볯() + NewLine + NewLine +
Strings.볺봷() + NewLine +
Strings.볺봾() + NewLine +
Strings.볺뵃() + NewLine +
Strings.볺봅() + NewLine +
Strings.볺봮()
;
            Label helpLabel = new Label
            {
                Font = smallFont,
                Text = replaceHelpText,
                TextColor = lightText,
                Wrap = WrapMode.None
            };

            oldNamesTextBox = new TextBox { ReadOnly = true, Font = normalFont, Text = useLocalizedText ? Strings.볺봔() : Strings.볺뵄(), BackgroundColor = boxBackground, TextColor = brightText, ShowBorder = false };
            newNamesTextBox = new TextBox { ReadOnly = true, Font = normalFont, BackgroundColor = boxBackground, TextColor = brightText, ShowBorder = false };
            arrowTextBox = new TextBox { ReadOnly = true, Font = normalFont, BackgroundColor = boxBackground, TextColor = brightText, ShowBorder = false, Width = 30 };

            Scrollable previewScrollable = new Scrollable
            {
                BackgroundColor = boxBackground,
                Content = new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Items =
                    {
                        new StackLayoutItem(oldNamesTextBox, true),
                        new StackLayoutItem(arrowTextBox, false),
                        new StackLayoutItem(newNamesTextBox, true)
                    },
                    Spacing = 0
                }
            };
            var topLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    titleLabel,
                    new StackLayoutItem(helpLabel, false),
                    new StackLayoutItem(previewScrollable, true)
                },
                Spacing = 10
            };
            tokenModeCheckBox = new CheckBox { Checked = false, Text = useLocalizedText ? Strings.볺봟() : Strings.볺보(), Font = boldFont, TextColor = lightText };
            tokenModeCheckBox.CheckedChanged += (sender, args) =>
            {
                bool tokenMode = tokenModeCheckBox.Checked ?? false;
                helpLabel.Text = tokenMode ? tokenHelpText : replaceHelpText;
                if (tokenMode && Height < 600) Height = 600;
            };
            selectedOnlyCheckBox = new CheckBox { Font = boldFont, TextColor = lightText, Text = useLocalizedText ? Strings.볺뵓() : Strings.볺봋() };

            findTextBox = new TextBox { PlaceholderText = useLocalizedText ? Strings.볺볩() : Strings.볺봵(), Font = normalFont, TextColor = brightText, BackgroundColor = boxBackground };
            replaceTextBox = new TextBox { PlaceholderText = useLocalizedText ? Strings.볺뵋() : Strings.볺봝(), Font = normalFont, TextColor = brightText, BackgroundColor = boxBackground };

            StackLayout optionsLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    tokenModeCheckBox,
                    new StackLayoutItem(selectedOnlyCheckBox, true)
                    {
                        HorizontalAlignment = HorizontalAlignment.Right
                    }
                },
                Spacing = 50
            };

            Button previewButton = new Button { Text = useLocalizedText ? Strings.볺봯() : Strings.볺봬(), Size = new Eto.Drawing.Size(100, 40), Font = boldFont, TextColor = lightText, BackgroundColor = boxBackground };
            previewButton.Click += this.OnPreviewClick;
            Button applyButton = new Button { Text = useLocalizedText ? Strings.볽봾() : Strings.볺뵅(), Size = new Eto.Drawing.Size(100, 40), Font = boldFont, TextColor = lightText, BackgroundColor = boxBackground };
            applyButton.Click += this.OnApplyClick;
            var buttonLayout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(10, 0),
                Rows =
                {
                    new TableRow
                    {
                        Cells =
                        {
                            new TableCell(previewButton, false),
                            new TableCell(null, true),
                            new TableCell(applyButton, false)
                        }
                    }
                },
            };
            var content = new DynamicLayout()
            {
                Padding = new Eto.Drawing.Padding(10),
                Spacing = new Eto.Drawing.Size(5, 10)
            };
            content.Add(topLayout, true, true);
            content.Add(findTextBox);
            content.Add(replaceTextBox);
            content.Add(optionsLayout);
            content.Add(buttonLayout);
            Content = content;

            MinimumSize = new Eto.Drawing.Size(500, 500);
            WindowStyle = WindowStyle.Default;
            Eto.Forms.Window window = RhinoEtoApp.MainWindow;
            Location = window.Location + new Eto.Drawing.Point(window.Width / 2 - 200, window.Height / 2 - 200);
            Topmost = true;
        }
    }
}
