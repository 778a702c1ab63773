namespace BelleLix.HomePresenter2D.Tools
{
    /// <summary>
    /// What a left drag does to the view in Trackball2D.
    /// </summary>
    public enum TrackMode
    {
        None,
        Zoom,
        Translate,
        Rotate
    }
}
