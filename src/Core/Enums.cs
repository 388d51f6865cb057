namespace AlnoNor
{
    [System.Flags]
    internal enum EditFlags : uint
    {
        None = 0, BlockMember = 1, Created = 2, Modified = 4, Outside = 8, Hidden = 16, Locked = 32, EditedInstance = 64, Temporary = 128,
        Removed = 256, MovedOriginal = 512, OutsideNormal = 1024, OutsideHidden = 2048, OutsideLocked = 4096, Added = 8192, GroupMember = 16384
    }

    internal enum EditKind { None, Block, Group }

    internal enum EditRecordStatus { NoRecord, NoSession, Invalid, OtherObject, NoEntryAtDepth, OtherSession, Valid }

    internal enum ObjectVisibility { Locked, Normal, Hidden }

    internal enum OutsideMode { Locked, Hidden, Shown, SameBlocksOnly, SameBlocksHidden }

    internal enum Preference
    {
        ShowAddCancelLabels, ShowOutsideModeLabel, ShowRemoveRenameLabels, ShowOriginState, ShowUniqueState, DisableDoubleClickGroupEdit, CompactMode, DoubleClickCloses, ShowStatusDetails, ShowInstanceNames, DimOutside, HideOutside, OutsideModeUnlocked, OutsideModeShown, AddObjectsMove, PinPanelTopLeft,
        PinPanelTopRight, Reserved17, Reserved18, ThickBoundingBoxLines, AllowFullDisplayMode, OfferHiddenOutsideOnAdd, Reserved22, Reserved23, ShowSaveHint, LargePanel, Reserved26, HideBoundingBox, AlignCPlaneWithBlock, ShowCPlaneState, ReservedC
    }

    internal enum OptionKind { Double, Integer, Toggle }
}
