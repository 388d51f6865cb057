using Rhino;
using Rhino.UI;

namespace AlnoNor.Editing;

internal class RenameDefinitionStep : NameHandler
{
    private readonly BlockEditSession _session;
    public override string CurrentName() => _session.GetEditedBlock().GetDefinitionName();

    public RenameDefinitionStep(BlockEditSession session) : base(session)
    {
        _session = session;
    }

    protected override bool TryAskNewName(out string output)
    {
        output = null;
        if (!Dialogs.ShowEditBox(Messages.RenameTitle(), Messages.NewBlockNamePrompt(), CurrentName(), false, out var newName))
            return false;
        
        if (newName == CurrentName()) // name unchanged
        {
            output = null;
            return true;
        }
        var instDef = _session.GetDocument().InstanceDefinitions.Find(newName);
        if (instDef != null)
        {
            Dialogs.ShowMessage(Messages.BlockNameExists(), Messages.DialogTitle());
            return false;
        }

        output = newName;
        RhinoApp.WriteLine(Messages.NewBlockNamePrompt());
        return true;
    }

    protected override bool ApplyName(string input)
    {
        int defIndex = _session.GetEditedBlock().GetDefinitionIndex();
        return _session.GetDocument().InstanceDefinitions.Modify(
                           defIndex,
                           input,
                           _session.GetDocument().InstanceDefinitions[defIndex].Description,
                           true);
    }
}
