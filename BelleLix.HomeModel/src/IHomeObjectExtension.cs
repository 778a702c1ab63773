namespace BelleLix.HomeModel
{
    /// <summary>
    /// Something attached to a home object, such as its popup window.
    /// </summary>
    public interface IHomeObjectExtension
    {
        HomeObject HomeObject { get; }
    }
}
