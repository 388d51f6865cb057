namespace 뵊
{
    /// <summary>
    /// Where a widget of the overlay panel stands: the main column at full width (뵊) or half width (봕, 봚), the side
    /// column that shows while the panel is expanded (뵆), or nowhere (봪); (봴)(-1) marks a widget not offered in the
    /// session's mode. Widget.IsVisible takes the values above zero for shown.
    /// </summary>
    internal enum 봴 { 뵊 = 1, 봕 = 2, 봚 = 3, 뵆 = 4, 봪 = 0 }
}
