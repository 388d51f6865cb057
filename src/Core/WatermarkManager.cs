namespace AlnoNor.Commands.BelvoRix
{

    internal static class WatermarkManager
    {
        public static void ReportUsage(Commands id)
        {
            switch (id)
            {
                case Commands.BelvoRix_ExportNamedViews: UsageReporter.Record(UsageId.ExportNamedViews); break;
                case Commands.BelvoRix_ExportPerLayer: UsageReporter.Record(UsageId.ExportPerLayer); break;
                case Commands.BelvoRix_ExtractBlockMember: UsageReporter.Record(UsageId.ExtractBlockMember); break;
                case Commands.BelvoRix_GHLoadManager: UsageReporter.Record(UsageId.GHLoadManager); break;
                case Commands.BelvoRix_ExtendBothSide: UsageReporter.Record(UsageId.ExtendBothSide); break;
                case Commands.BelvoRix_IsPlanar: UsageReporter.Record(UsageId.IsPlanar); break;
            }
        }
    }
}
