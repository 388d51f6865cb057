namespace AlnoNor.Common
{
    using System.Collections.Generic;
    using System.Linq;
    using Eto.Drawing;
    using Eto.Forms;
    using Rhino.UI;

    internal class Reporter
    {
        Form form;
        Label label;
        bool enabled;

        public bool Enabled
        {
            get => enabled;
            set { enabled = value; if (!value) DisableEtoDialog(); }
        }
        public bool ShowTooManyObjectsMessage { get; set; }
        public int FontSize { get; set; } = 20;
        public System.Drawing.Color TextColorOfText { get; set; } = System.Drawing.Color.White;

        public void UpdateEtoInfo(IEnumerable<string> lines)
        {
            if (!enabled) return;
            var text = string.Join("\n", lines.Select(line => line.Replace("<br>", "\n")));
            if (ShowTooManyObjectsMessage) text += "\n" + Localization.CommandOrangeObjectInfoTooManyObjects;
            bool open = form != null;
            if (!open)
            {
                label = new Label();
                form = new Form { Title = Localization.CommandOrangeObjectInfoTitle, Content = label, Topmost = true, WindowStyle = WindowStyle.None, Resizable = false, ShowInTaskbar = false, Padding = new Padding(8), Location = RhinoEtoApp.MainWindow.Location + new Point(40, 80) };
                form.Closed += (sender, e) => form = null;
            }
            var c = TextColorOfText;
            label.Text = text.Trim('\n');
            label.Font = new Font("Segoe UI", FontSize);
            label.TextColor = new Color(c.R / 255f, c.G / 255f, c.B / 255f);
            form.BackgroundColor = c.GetBrightness() > 0.5f ? new Color(0.15f, 0.15f, 0.15f, 0.9f) : new Color(0.95f, 0.95f, 0.95f, 0.9f);
            if (open) form.BringToFront();
            else form.Show();
        }

        public void DisableEtoDialog()
        {
            ShowTooManyObjectsMessage = false;
            form?.Close();
            form = null;
        }
    }
}
