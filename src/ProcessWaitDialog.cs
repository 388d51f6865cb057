using Eto.Forms;
using Rhino.UI;
using System.ComponentModel;
using System.Diagnostics;

namespace AlnoNor;

/// <summary>
/// Shows a blocking dialog over the Rhino main window until the started process exits
/// </summary>
internal class ProcessWaitDialog : Dialog
{
    private Process? process;
    private bool closeWindow;
    private TableLayout layout;
    private Label instructionsLabel;

    public static void ShowWhileRunning(Process runningProcess)
    {
        using ProcessWaitDialog dlg = new ProcessWaitDialog(runningProcess);
        dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    private ProcessWaitDialog(Process runningProcess)
    {
        process = runningProcess;
        Initialize();
        Closing += OnDialogClosing;


        runningProcess.EnableRaisingEvents = true;
        runningProcess.Exited += OnProcessExited;
    }

    private void OnDialogClosing(object? sender, CancelEventArgs e)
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
        Title = Localization.LocalizeString(Strings.ProcessWaitDialogTitle(), this, 65);
        Resizable = false;
        ShowInTaskbar = false;

        instructionsLabel = new Label();
        instructionsLabel.Text = Localization.LocalizeString(Strings.ProcessWaitInstructions(), this, 66);

        layout = new TableLayout
        {
            Padding = new Eto.Drawing.Padding(20, 40),
            Spacing = new Eto.Drawing.Size(5, 5)
        };

        layout.Rows.Add(new TableRow(instructionsLabel));

        Content = layout;
    }

    private void CloseDialog()
    {
        closeWindow = true;
        this.Close();
    }

    private void OnProcessExited(object? sender, System.EventArgs e)
    {
        Application.Instance.AsyncInvoke(CloseDialog);
    }
}
