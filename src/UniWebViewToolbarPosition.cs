/// <summary>
/// Where a web view toolbar sits: top or bottom.
/// </summary>
public enum UniWebViewToolbarPosition
{
    Top = 0,
    Bottom = 1
}
