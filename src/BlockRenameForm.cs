/*
 * A floating Eto window that renames Rhino block definitions, either by plain find/replace or by a
 * token template. Preview and Apply both call BuildRenamePairs, which reads the find and replace
 * boxes and the two options, computes new names, and writes an old → new listing into three
 * read-only boxes. Apply then stores the resulting pairs on PerformBlockRenameCommand.Instance and
 * runs that command by name, so the rename itself happens inside a Rhino command. InitializeLayout
 * creates every control field and must run before any handler uses them. The mouse handlers share
 * dragStart to move the window when it is dragged.
 */
using Eto.Forms;
using Rhino;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino.UI;
using Rhino.DocObjects;

namespace AlnoNor
{
    using AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock;

    internal class BlockRenameForm : Form
    {
        /// <summary>
        /// Source of block names for the preview and the document the rename command is run
        /// against.
        /// </summary>
        private readonly RhinoDoc doc;
        /// <summary>
        /// Read once at construction. Every message, header and font below picks its Korean variant
        /// when this is true.
        /// </summary>
        private readonly bool useLocalizedText = Messages.IsKorean();
        private TextBox arrowTextBox, oldNamesTextBox, newNamesTextBox;
        private CheckBox selectedOnlyCheckBox, tokenModeCheckBox;
        private TextBox findTextBox, replaceTextBox;
        /// <summary>
        /// (-1, -1) is the "no drag in progress" marker. Only X is tested, as X &gt; -1.
        /// </summary>
        private Eto.Drawing.PointF dragStart = new Eto.Drawing.PointF(-1, -1);
        private static readonly string NewLine = Environment.NewLine;

        public BlockRenameForm(RhinoDoc doc)
        {
            this.doc = doc;
            this.InitializeLayout();
            // These three handlers together let the user move the window by pressing and dragging
            // on the form.
            MouseDown += this.OnFormMouseDown;
            MouseUp += this.OnFormMouseUp;
            MouseMove += this.OnFormMouseMove;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Set before base.OnClosing raises the Closing event, so it is true even if a Closing
            // handler cancels via e.
            this.IsClosed = true;
            base.OnClosing(e);
        }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Builds the same pairs as Preview, so the listing is refreshed and validation messages
        /// appear before anything is renamed. An empty result returns without running a command.
        /// </summary>
        private void OnApplyClick(object sender, EventArgs args)
        {
            try
            {
                BlockRenameTemplateTranslation[] pairs;
                this.BuildRenamePairs(out pairs);
                if (pairs.Length == 0) return;

                // When a Rhino command is already running, this shows a message and stops before
                // the translations are stored, so nothing is queued.
                if (Rhino.Commands.Command.InCommand())
                {
                    MessageBox.Show(useLocalizedText ? Strings.CommandRunningMessageKorean() : Strings.CommandRunningMessage());
                    return;
                }
                // The pairs must be stored on the shared command instance before ExecuteCommand,
                // because the command run by its English name takes its work from that instance.
                PerformBlockRenameCommand.Instance.SetTranslations(pairs);
                RhinoApp.ExecuteCommand(doc, PerformBlockRenameCommand.Instance.EnglishName);
            }
            catch (Exception ex)
            {
                // The exception itself fills a format argument, so the message shows its full text
                // between line breaks.
                MessageBox.Show(string.Format(Strings.RenameErrorFormat(), NewLine, ex, NewLine));
            }
        }

        /// <summary>
        /// The returned pairs are discarded. Only the side effect of filling the three preview
        /// boxes matters here.
        /// </summary>
        private void OnPreviewClick(object sender, EventArgs args)
        {
            try
            {
                BlockRenameTemplateTranslation[] pairs;
                this.BuildRenamePairs(out pairs);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Strings.RenameErrorFormat(), NewLine, ex, NewLine));
            }
        }

        /// <summary>
        /// Leaves pairs empty on every early exit: blank find text, bad template, no blocks, or a
        /// name that cannot be renamed. It yields only names that actually change.
        /// </summary>
        private void BuildRenamePairs(out BlockRenameTemplateTranslation[] pairs)
        {
            pairs = Array.Empty<BlockRenameTemplateTranslation>();
            if (!this.ValidateFindText()) return;

            string find = findTextBox.Text;
            string replace = replaceTextBox.Text;
            // Checked is a nullable bool. An indeterminate (null) state counts as unchecked here
            // and in the options below.
            bool tokenMode = tokenModeCheckBox.Checked ?? false;
            BlockRenameTemplate token = null;
            // The template is built once from find and replace before the loop. If building fails,
            // its error is shown and the build stops.
            if (tokenMode && !BlockRenameTemplate.Create(find, replace, useLocalizedText, out token, out string tokenError))
            {
                MessageBox.Show(tokenError);
                return;
            }
            bool selectedOnly = selectedOnlyCheckBox.Checked ?? false;
            string[] oldNames = this.GetBlockNames(selectedOnly);
            // newNames starts as a copy, so oldNames keeps the originals for the later comparison
            // while TryApplyToken rewrites entries of newNames in place.
            string[] newNames = oldNames.ToArray();
            if (oldNames.Length == 0)
            {
                if (selectedOnly) MessageBox.Show(useLocalizedText ? Strings.NoBlocksSelectedKorean() : Strings.NoBlocksSelected());
                else MessageBox.Show(useLocalizedText ? Strings.NoBlockDefinitionsKorean() : Strings.NoBlockDefinitions());
                return;
            }
            for (int i = 0; i < newNames.Length; i++)
            {
                string message;
                if (tokenMode)
                {
                    // In token mode, one failing name aborts the whole build: the message names
                    // that block and appends the reason, and pairs stays empty.
                    if (this.TryApplyToken(token, newNames, i, out message)) continue;
                    MessageBox.Show(useLocalizedText ? Strings.CannotRenamePrefixKorean() + newNames[i] + Strings.ClosingParenthesis() + Environment.NewLine + message : Strings.CannotRenamePrefix() + newNames[i] + Strings.ClosingParenthesis() + Environment.NewLine + message);
                    return;
                }
                // Ordinal, case-sensitive replacement of every occurrence. For example, find "A"
                // and replace "B" turn "A_A" into "B_B", and an empty replace removes the found
                // text.
                string replaced = newNames[i].Replace(find, replace);
                newNames[i] = replaced;
            }
            List<BlockRenameTemplateTranslation> changed = new List<BlockRenameTemplateTranslation>();
            // Names that came out identical are dropped, so only real renames become pairs.
            for (int i = 0; i < oldNames.Length; i++)
            {
                if (oldNames[i] != newNames[i]) changed.Add(new BlockRenameTemplateTranslation(oldNames[i], newNames[i]));
            }
            pairs = changed.ToArray();
            // When nothing changes, the old-names box reports how many names were examined and the
            // other two boxes are cleared.
            if (pairs.Length == 0)
            {
                if (selectedOnly) oldNamesTextBox.Text = useLocalizedText ? string.Format(Strings.NoNameChangesSelectedFormatKorean(), NewLine, oldNames.Length) : string.Format(Strings.NoNameChangesSelectedFormat(), NewLine, oldNames.Length);
                else oldNamesTextBox.Text = useLocalizedText ? string.Format(Strings.NoNameChangesAllFormatKorean(), NewLine, oldNames.Length) : string.Format(Strings.NoNameChangesAllFormat(), NewLine, oldNames.Length);
                newNamesTextBox.Text = Strings.Empty();
                arrowTextBox.Text = Strings.Empty();
                return;
            }
            // The left header counts every examined name, while the right header counts only
            // changes. For example, 10 blocks with 3 renamed give headers showing 10 and 3.
            List<string> oldLines = changed.Select(pair => pair.OldName).ToList();
            if (selectedOnly) oldLines.Insert(0, useLocalizedText ? string.Format(Strings.SelectedBlocksHeaderFormatKorean(), oldNames.Length, NewLine) : string.Format(Strings.SelectedBlocksHeaderFormat(), oldNames.Length, NewLine));
            else oldLines.Insert(0, useLocalizedText ? string.Format(Strings.AllBlocksHeaderFormatKorean(), oldNames.Length, NewLine) : string.Format(Strings.AllBlocksHeaderFormat(), oldNames.Length, NewLine));
            oldNamesTextBox.Text = string.Join(NewLine, oldLines);
            List<string> newLines = changed.Select(pair => pair.NewName).ToList();
            newLines.Insert(0, useLocalizedText ? string.Format(Strings.NamesToChangeHeaderFormatKorean(), changed.Count, NewLine) : string.Format(Strings.NamesToChangeHeaderFormat(), changed.Count, NewLine));
            newNamesTextBox.Text = string.Join(NewLine, newLines);
            // One arrow per changed pair. The two leading line breaks push the arrows below the
            // header lines, whose format strings also take a NewLine argument.
            arrowTextBox.Text = NewLine + NewLine + string.Join(NewLine, changed.Select(pair => Strings.RenameArrow()));
        }

        /// <summary>
        /// Returns true both when the name was renamed and when the template does not match it, in
        /// which case the name is left as is and Match's message is ignored. Returns false when
        /// GetNewName fails or the new name collides.
        /// </summary>
        private bool TryApplyToken(BlockRenameTemplate token, string[] names, int index, out string message)
        {
            if (!token.Match(names[index], useLocalizedText, out message, out InstanceName matchedName))
                return true;

            if (!token.GetNewName(matchedName, useLocalizedText, out string newName, out message))
                return false;

            // The collision check looks at the current array, which holds already-renamed earlier
            // entries and still-original later ones. For example, ["A1", "B1"] with A1 → B1 is
            // rejected. A result equal to the name itself is allowed.
            if (newName != names[index] && names.Contains(newName))
            {
                message = useLocalizedText ? Strings.NameExistsPrefixKorean() + newName + Strings.NameExistsSuffixKorean() : Strings.NameExistsPrefix() + newName + Strings.NameExistsSuffix();
                return false;
            }
            names[index] = newName;
            return true;
        }

        /// <summary>
        /// With selectedOnly, the HashSet collapses several selected instances of one definition
        /// into a single name and skips non-instance objects, so the order is unspecified.
        /// Otherwise every definition is listed.
        /// </summary>
        private string[] GetBlockNames(bool selectedOnly)
        {
            if (selectedOnly)
            {
                HashSet<string> names = new HashSet<string>();
                // The two false arguments exclude lights and grips from the selection.
                foreach (RhinoObject rhinoObject in doc.Objects.GetSelectedObjects(false, false))
                {
                    InstanceObject instance = rhinoObject as InstanceObject;
                    if (instance != null) names.Add(instance.InstanceDefinition.Name);
                }
                return names.ToArray();
            }
            // true means deleted definitions are ignored.
            return doc.InstanceDefinitions.GetList(true).Select(definition => definition.Name).ToArray();
        }

        private bool ValidateFindText()
        {
            // Null, empty or whitespace-only find text is rejected, since replacing an empty
            // string is not possible.
            if (string.IsNullOrWhiteSpace(findTextBox.Text))
            {
                MessageBox.Show(useLocalizedText ? Strings.EnterFindTextKorean() : Strings.EnterFindText());
                return false;
            }
            return true;
        }

        private void OnFormMouseDown(object sender, MouseEventArgs args) => dragStart = args.Location;
        private void OnFormMouseUp(object sender, MouseEventArgs args)
        {
            // A release after a press applies any last movement, then resets the marker so later
            // mouse moves do nothing.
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

        /// <summary>
        /// Moves the window by the offset between the press point and the current point. Because
        /// the window moves with the cursor, the cursor returns to about the press point relative
        /// to the form, so dragStart stays fixed. For example, a press at (10, 10) and a move to
        /// (15.7, 8) give dx 5 and dy -2.
        /// </summary>
        private void DragTo(Eto.Drawing.PointF point)
        {
            int dx = (int)(point.X - dragStart.X);
            int dy = (int)(point.Y - dragStart.Y);
            // Offsets of less than a pixel truncate to zero and cause no move.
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
            // Components are 0–1 floats, so 50/255 ≈ 0.196 gives a dark grey. Alpha is 1, fully
            // opaque.
            Eto.Drawing.Color formBackground = new Eto.Drawing.Color(50f / 255, 50f / 255, 50f / 255, 1);
            Eto.Drawing.Color lightText = new Eto.Drawing.Color(210f / 255, 210f / 255, 210f / 255, 1);
            Eto.Drawing.Color brightText = new Eto.Drawing.Color(250f / 255, 250f / 255, 250f / 255, 1);
            Eto.Drawing.Color boxBackground = new Eto.Drawing.Color(30f / 255, 30f / 255, 30f / 255, 1);
            BackgroundColor = formBackground;

            string localFontName = Strings.RenameFormKoreanFontName();
            string defaultFontName = Strings.RenameFormFontName();
            // Three sizes of one family: 10 for text boxes, 12 bold for the title and controls,
            // and 8 for help. The family follows the language flag.
            Eto.Drawing.Font normalFont = useLocalizedText ? new Eto.Drawing.Font(localFontName, 10f) : new Eto.Drawing.Font(defaultFontName, 10f);
            Eto.Drawing.Font boldFont = useLocalizedText ? new Eto.Drawing.Font(localFontName, 12f, Eto.Drawing.FontStyle.Bold) : new Eto.Drawing.Font(defaultFontName, 12f, Eto.Drawing.FontStyle.Bold);
            Eto.Drawing.Font smallFont = useLocalizedText ? new Eto.Drawing.Font(localFontName, 8f) : new Eto.Drawing.Font(defaultFontName, 8f);

            Label titleLabel = new Label
            {
                Text = useLocalizedText ? Strings.RenameFormTitleKorean() : Strings.RenameFormTitle(),
                Font = boldFont,
                BackgroundColor = formBackground,
                TextColor = brightText
            };
            // Built once and swapped into helpLabel by the token checkbox handler. The Korean
            // version has one more placeholder line than the English one.
            string tokenHelpText = useLocalizedText ? 
Strings.TokenHelpIntroKorean() + NewLine +
Strings.TokenHelpLiteralTextKorean() + NewLine +
Strings.TokenHelpCaptureKorean() + NewLine +
Strings.TokenHelpReplacePlaceholdersKorean() + NewLine +
Strings.TokenHelpReplacePlaceholdersEndKorean() + NewLine +
Strings.TokenHelpUnmatchedNamesKorean() + NewLine + NewLine +
Strings.TokenHelpExampleFindKorean() + NewLine +
Strings.TokenHelpExampleReplaceKorean() + NewLine +
Strings.TokenHelpExampleResultKorean() + NewLine + NewLine +
Strings.TokenHelpTokensHeaderKorean() + NewLine +
Strings.TokenHelpAnyCharactersKorean() + NewLine +
Strings.TokenHelpDigitsKorean() + NewLine +
Strings.TokenHelpWhiteSpaceKorean() + NewLine +
Strings.TokenHelpSymbolsKorean() + NewLine +
Strings.TokenHelpLettersKorean() + NewLine +
Strings.TokenHelpCombineKorean() + NewLine + NewLine +
Strings.TokenHelpPreviewFirstKorean()
 :
Strings.TokenHelpIntro() + NewLine + 
Strings.TokenHelpLiteralText() + NewLine +
Strings.TokenHelpCapture() + NewLine + 
Strings.TokenHelpReplacePlaceholders() + NewLine +
Strings.TokenHelpUnmatchedNames() + NewLine + NewLine +
Strings.TokenHelpExampleFind() + NewLine +
Strings.TokenHelpExampleReplace() + NewLine +
Strings.TokenHelpExampleResult() + NewLine + NewLine +
Strings.TokenHelpTokensHeader() + NewLine +
Strings.TokenHelpAnyCharacters() + NewLine +
Strings.TokenHelpDigits() + NewLine +
Strings.TokenHelpWhiteSpace() + NewLine +
Strings.TokenHelpSymbols() + NewLine +
Strings.TokenHelpLetters() + NewLine +
Strings.TokenHelpCombine() + NewLine + NewLine +
Strings.TokenHelpPreviewFirst()
;
            // Plain find/replace help, shown first because token mode starts unchecked.
            string replaceHelpText = useLocalizedText ?
Strings.ReplaceHelpIntroKorean() + NewLine +
Strings.ReplaceHelpIntroEndKorean() + NewLine +
Strings.ReplaceHelpCaseSensitiveKorean() + NewLine +
Strings.ReplaceHelpSelectedOnlyKorean() + NewLine + NewLine +
Strings.ReplaceHelpStepTypeTextKorean() + NewLine +
Strings.ReplaceHelpStepPreviewKorean() + NewLine +
Strings.ReplaceHelpStepApplyKorean() + NewLine +
Strings.ReplaceHelpTokenModeHintKorean() + NewLine +
Strings.ReplaceHelpWindowStaysOpenKorean()
 :
Strings.ReplaceHelpIntro() + NewLine +
Strings.ReplaceHelpIntroEnd() + NewLine +
Strings.ReplaceHelpCaseSensitive() + NewLine +
Strings.ReplaceHelpSelectedOnly() + NewLine + NewLine +
Strings.ReplaceHelpStepTypeText() + NewLine +
Strings.ReplaceHelpStepPreview() + NewLine +
Strings.ReplaceHelpStepApply() + NewLine +
Strings.ReplaceHelpTokenModeHint() + NewLine +
Strings.ReplaceHelpWindowStaysOpen()
;
            // Wrapping is off so the help keeps exactly the line breaks joined above.
            Label helpLabel = new Label
            {
                Font = smallFont,
                Text = replaceHelpText,
                TextColor = lightText,
                Wrap = WrapMode.None
            };

            // Starts with a hint that the first build overwrites with the listing or the no-change
            // message.
            oldNamesTextBox = new TextBox { ReadOnly = true, Font = normalFont, Text = useLocalizedText ? Strings.PreviewHintKorean() : Strings.PreviewHint(), BackgroundColor = boxBackground, TextColor = brightText, ShowBorder = false };
            newNamesTextBox = new TextBox { ReadOnly = true, Font = normalFont, BackgroundColor = boxBackground, TextColor = brightText, ShowBorder = false };
            // Fixed narrow column between the two name boxes that holds only the arrows.
            arrowTextBox = new TextBox { ReadOnly = true, Font = normalFont, BackgroundColor = boxBackground, TextColor = brightText, ShowBorder = false, Width = 30 };

            // The old and new boxes expand to share the width, while the arrow box keeps its 30
            // width.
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
            // Only the preview stretches vertically. The title and help keep their natural height.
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
            tokenModeCheckBox = new CheckBox { Checked = false, Text = useLocalizedText ? Strings.TokenModeCheckBoxTextKorean() : Strings.TokenModeCheckBoxText(), Font = boldFont, TextColor = lightText };
            // Toggling swaps the help text. Turning token mode on raises the height to 600 only
            // when it is lower, and the height never shrinks back.
            tokenModeCheckBox.CheckedChanged += (sender, args) =>
            {
                bool tokenMode = tokenModeCheckBox.Checked ?? false;
                helpLabel.Text = tokenMode ? tokenHelpText : replaceHelpText;
                if (tokenMode && Height < 600) Height = 600;
            };
            selectedOnlyCheckBox = new CheckBox { Font = boldFont, TextColor = lightText, Text = useLocalizedText ? Strings.SelectedOnlyCheckBoxTextKorean() : Strings.SelectedOnlyCheckBoxText() };

            findTextBox = new TextBox { PlaceholderText = useLocalizedText ? Strings.FindPlaceholderKorean() : Strings.FindPlaceholder(), Font = normalFont, TextColor = brightText, BackgroundColor = boxBackground };
            replaceTextBox = new TextBox { PlaceholderText = useLocalizedText ? Strings.ReplacePlaceholderKorean() : Strings.ReplacePlaceholder(), Font = normalFont, TextColor = brightText, BackgroundColor = boxBackground };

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

            Button previewButton = new Button { Text = useLocalizedText ? Strings.PreviewButtonTextKorean() : Strings.PreviewButtonText(), Size = new Eto.Drawing.Size(100, 40), Font = boldFont, TextColor = lightText, BackgroundColor = boxBackground };
            previewButton.Click += this.OnPreviewClick;
            Button applyButton = new Button { Text = useLocalizedText ? Strings.ApplyButtonTextKorean() : Strings.ApplyButtonText(), Size = new Eto.Drawing.Size(100, 40), Font = boldFont, TextColor = lightText, BackgroundColor = boxBackground };
            applyButton.Click += this.OnApplyClick;
            // The scaled empty middle cell takes the free width, pushing Preview to the left edge
            // and Apply to the right.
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
            // Scaled in both directions, so the top block absorbs all resizing while the inputs,
            // options and buttons keep their height.
            content.Add(topLayout, true, true);
            content.Add(findTextBox);
            content.Add(replaceTextBox);
            content.Add(optionsLayout);
            content.Add(buttonLayout);
            Content = content;

            MinimumSize = new Eto.Drawing.Size(500, 500);
            WindowStyle = WindowStyle.Default;
            Eto.Forms.Window window = RhinoEtoApp.MainWindow;
            // Offsets from the Rhino main window's corner by half its size minus 200. For example,
            // a main window at (0, 0) sized 1600×900 places this form at (600, 250).
            Location = window.Location + new Eto.Drawing.Point(window.Width / 2 - 200, window.Height / 2 - 200);
            // Keeps the form above other windows while it stays open.
            Topmost = true;
        }
    }
}
