using Eto.Forms;
using Rhino.UI;
using System.ComponentModel;
using System.Diagnostics;

namespace 뵊;

/// <summary>
/// Shows a blocking dialog over the Rhino main window until the started process exits
/// </summary>
internal class ProcessWaitDialog : Dialog
{
    private Process? process;
    private bool closeWindow;
    private TableLayout layout;
    private Label label_instructions;

    public static void ShowWhileRunning(Process p)
    {
        using ProcessWaitDialog dlg = new ProcessWaitDialog(p);
        dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    private ProcessWaitDialog(Process p)
    {
        process = p;
        Initialize();
        Closing += BlockingDlg_Closing;


        p.EnableRaisingEvents = true;
        p.Exited += P_Exited;
    }

    private void BlockingDlg_Closing(object? sender, CancelEventArgs e)
    {
        if (closeWindow == false)
        {
            if (process == null || process.HasExited == false)
            {
                e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// Initializes the dialog UI layout and components.
    /// </summary>
    private void Initialize()
    {
        Title = Localization.LocalizeString(a.bl.볽볤(), this, 65);
        Resizable = false;
        ShowInTaskbar = false;

        label_instructions = new Label();
        label_instructions.Text = Localization.LocalizeString(a.bl.볽볲(), this, 66);

        layout = new TableLayout
        {
            Padding = new Eto.Drawing.Padding(20, 40),
            Spacing = new Eto.Drawing.Size(5, 5)
        };

        layout.Rows.Add(new TableRow(label_instructions));

        Content = layout;
    }

    private void CloseDlg()
    {
        closeWindow = true;
        this.Close();
    }

    private void P_Exited(object? sender, System.EventArgs e)
    {
        Application.Instance.AsyncInvoke(CloseDlg);
    }
}
