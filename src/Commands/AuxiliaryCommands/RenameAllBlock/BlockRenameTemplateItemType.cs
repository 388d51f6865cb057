namespace AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock
{
    /// <summary>What a template item matches: character classes (below GreedyMatchThreshold), a wildcard, static text or a token reference.</summary>
    [System.Flags]
    internal enum BlockRenameTemplateItemType
    {
        None = 0, Number = 1, Whitespace = 2, Slash = 4, Letter = 8, Wildcard = 16, Static = 32, Index = 64
    }
}
