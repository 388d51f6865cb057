namespace AlnoNor
{
    internal enum UsageId : ushort
    {
        Expand = 6,
        Hints = 1, Save = 2, Cancel = 3, Add = 4, Remove = 5, Rename = 7, Settings = 8, CPlane = 9, Origin = 10, Unique = 11,
        LockHideOutside = 12, Help = 13, Notice = 14, CompactMode = 15, DoubleClickClose = 16, DoubleClickSave = 17,
        GroupEditStarted = 102, GroupEditClosed = 103, NestedGroupEditStarted = 105, GroupEditUndone = 106,
        GroupEditReopened = 107, GroupEditBlocked = 108, BlockFocus = 109, BlockLockHideOutside = 110, BlockRemove = 111,
        BlockSave = 112, BlockShowParent = 113, BlockUnique = 114, BriroNoSettings = 115, DisableDoubleClickOpenGroup = 116,
        ShowSameBlock = 117, StartEditor = 118, BlockChangeLayer = 119,
        AlignCPlaneWithBlock = 120, AddBlock = 121, CloseBlock = 122, ChangeBlockName = 123, ChangeBlockOrigin = 124,
        HideToobarButtons = 125,
        BlockReset = 159, BlockToGroup = 160, DeleteLayerEnhance = 161, BlockSelectedObjects = 162, BlockInCPlane = 163,
        AlignGrid = 218, CurveToColumns = 219,
        GroundObjects = 221, IsolateLayer = 222, UnIsolateLayer = 223, GroupToBlock = 224,
        SelectEveryNth = 225, ShowObjectInfoOnScreen = 226, ExportNamedViews = 227, ExportPerLayer = 228,
        ExtractBlockMember = 229, GHLoadManager = 230, ExtendBothSide = 231, IsPlanar = 232
    }
}
