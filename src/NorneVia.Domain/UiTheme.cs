namespace NorneVia.Domain;

/// <summary>
/// A visual theme definition with three preview swatch colors.
/// </summary>
public sealed record UiTheme(
    string Id,
    string Name,
    string Description,
    bool IsLight,
    string PreviewBg,        // hex without leading '#'
    string PreviewPrimary,   // hex without leading '#'
    string PreviewSurface2)  // hex without leading '#'
{
    /// <summary>
    /// Adds the '#' for display; a stored value that already starts with '#' would come out
    /// doubled.
    /// </summary>
    public string HashPreviewBg => "#" + PreviewBg;
    public string HashPreviewPrimary => "#" + PreviewPrimary;
    public string HashPreviewSurface2 => "#" + PreviewSurface2;
}
