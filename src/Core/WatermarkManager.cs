namespace AlnoNor.Commands.BelvoRix
{
    using 뵊;

    internal static class WatermarkManager
    {
        public static void CheckCommand(Commands id)
        {
            switch (id)
            {
                case Commands.BelvoRix_ExportNamedViews: 뵡.뵊(볺.ExportNamedViews); break;
                case Commands.BelvoRix_ExportPerLayer: 뵡.뵊(볺.ExportPerLayer); break;
                case Commands.BelvoRix_ExtractBlockMember: 뵡.뵊(볺.ExtractBlockMember); break;
                case Commands.BelvoRix_GHLoadManager: 뵡.뵊(볺.GHLoadManager); break;
                case Commands.BelvoRix_ExtendBothSide: 뵡.뵊(볺.ExtendBothSide); break;
                case Commands.BelvoRix_IsPlanar: 뵡.뵊(볺.IsPlanar); break;
            }
        }
    }
}
