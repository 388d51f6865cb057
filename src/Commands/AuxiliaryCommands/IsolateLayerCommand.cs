using Rhino;
using Rhino.Commands;
using 뵊;
using Utils;




namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class IsolateLayerCommand : Command
    {
        static IsolateLayerCommand _instance;
        public IsolateLayerCommand()
        {
            Instance = this;
        }

        public override System.Guid Id => new System.Guid(a.bl.봴봷());

        public static IsolateLayerCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => a.bl.봴봾();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵡.뵊(볺.IsolateLayer);
            IsolateLayerUtil.Isolate(doc);

            return Result.Success;
        }
    }
}
