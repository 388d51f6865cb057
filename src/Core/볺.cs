namespace 뵊
{
    internal enum 볺 : ushort
    {
        볽 = 6,
        Hints = 1, Save = 2, Cancel = 3, Add = 4, Remove = 5, Rename = 7, Settings = 8, CPlane = 9, Origin = 10, Reset = 11,
        LockHideOutside = 12, Resize = 13, Notice = 14, CompactMode = 15, DoubleClickClose = 16, DoubleClickSave = 17,
        GroupEditStarted = 102, GroupEditClosed = 103, NestedGroupEditStarted = 105, GroupEditUndone = 106,
        GroupEditReopened = 107, GroupEditBlocked = 108, 객체포커스 = 109, 바깥객체잠금 = 110, 블록제거 = 111,
        블록저장 = 112, 빠른상위표시 = 113, 블록고유화 = 114, 블록편집설정 = 115, 더블클릭그룹편집 = 116,
        동일블록표시 = 117, 편집기시작 = 118, 블록레이어변경 = 119,
        AlignCPlaneWithBlock = 120, AddBlock = 121, CloseBlock = 122, ChangeBlockName = 123, ChangeBlockOrigin = 124,
        HideToobarButtons = 125,
        BlockReset = 159, BlockToGroup = 160, DeleteLayerEnhance = 161, BlockSelectedObjects = 162, BlockInCPlane = 163,
        AlignGrid = 218, CurveToColumns = 219,
        GroundObjects = 221, IsolateLayer = 222, UnIsolateLayer = 223, GroupToBlock = 224,
        SelectEveryNth = 225, ShowObjectInfoOnScreen = 226, ExportNamedViews = 227, ExportPerLayer = 228,
        ExtractBlockMember = 229, GHLoadManager = 230, ExtendBothSide = 231, IsPlanar = 232
    }
}
