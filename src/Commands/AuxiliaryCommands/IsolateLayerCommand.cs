/*
 * Rhino command that records a usage entry and passes the active document to
 * IsolateLayerUtil.Isolate. It takes no input and returns Success without checking any outcome.
 */
using Rhino;
using Rhino.Commands;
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

        public override System.Guid Id => new System.Guid(Strings.IsolateLayerId());

        public static IsolateLayerCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => Strings.IsolateLayerName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.IsolateLayer);
            IsolateLayerUtil.Isolate(doc);

            return Result.Success;
        }
    }
}
