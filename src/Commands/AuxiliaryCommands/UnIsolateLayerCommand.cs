using Rhino;
using Rhino.Commands;
using 뵊;
using Utils;


namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class UnIsolateLayerCommand : Command
    {
        static UnIsolateLayerCommand _instance;
        public UnIsolateLayerCommand()
        {
            Instance = this;
        }

        public override System.Guid Id => new System.Guid(a.bl.봴뵃());

        public static UnIsolateLayerCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => a.bl.봴봅();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵡.뵊(볺.UnIsolateLayer);

            IsolateLayerUtil.Restore(doc);
            return Result.Success;
        }
    }
}
