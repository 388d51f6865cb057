using Rhino;
using Rhino.UI;

namespace 봕;

internal class 볪 : 뵊.봧
{
    private readonly ai _runner;
    public override string 뵊() => _runner.뵣().본();

    public 볪(ai runner) : base(runner)
    {
        _runner = runner;
    }

    protected override bool 뵊(out string output)
    {
        output = null;
        if (!Dialogs.ShowEditBox(global::뵊.볱.볼(), global::뵊.볱.봧(), 뵊(), false, out var newName))
            return false;
        
        if (newName == 뵊()) // name unchanged
        {
            output = null;
            return true;
        }
        var instDef = ((global::뵊.뵝)_runner).봁().InstanceDefinitions.Find(newName);
        if (instDef != null)
        {
            Dialogs.ShowMessage(global::뵊.볱.봹(), global::뵊.볱.봻());
            return false;
        }

        output = newName;
        RhinoApp.WriteLine(global::뵊.볱.봧());
        return true;
    }

    protected override bool 뵊(string input)
    {
        int defIndex = _runner.뵣().뵆();
        return ((global::뵊.뵝)_runner).봁().InstanceDefinitions.Modify(
                           defIndex,
                           input,
                           ((global::뵊.뵝)_runner).봁().InstanceDefinitions[defIndex].Description,
                           true);
    }
}
