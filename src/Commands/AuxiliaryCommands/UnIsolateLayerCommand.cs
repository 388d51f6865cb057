/*
 * Rhino command that records a usage entry and calls IsolateLayerUtil.Restore on the active
 * document, as the counterpart to the isolate command. It has no prompt and always returns
 * Success.
 */
using Rhino;
using Rhino.Commands;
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

        public override System.Guid Id => new System.Guid(Strings.UnIsolateLayerId());

        public static UnIsolateLayerCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => Strings.UnIsolateLayerName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.UnIsolateLayer);

            IsolateLayerUtil.Restore(doc);
            return Result.Success;
        }
    }
}
