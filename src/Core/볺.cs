// The usage ids that the usage reporter counts, which also name the overlay widgets.
namespace 뵊
{
    /// <summary>Usage ids (sent by the usage reporter) that also name the overlay widgets.</summary>
    internal enum 볺 : ushort
    {
        볽 = 6,
        GroupEditStarted = 102, GroupEditClosed = 103, NestedGroupEditStarted = 105, GroupEditUndone = 106,
        GroupEditReopened = 107, GroupEditBlocked = 108, 객체포커스 = 109, 바깥객체잠금 = 110, 블록제거 = 111,
        블록저장 = 112, 빠른상위표시 = 113, 블록고유화 = 114, 블록편집설정 = 115, 더블클릭그룹편집 = 116,
        동일블록표시 = 117, 편집기시작 = 118, 블록레이어변경 = 119,
        GroundObjects = 221, IsolateLayer = 222, UnIsolateLayer = 223, GroupToBlock = 224
    }
}
