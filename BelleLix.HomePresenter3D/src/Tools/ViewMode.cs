/*
 * These enums choose solid or wireframe rendering and a bird or first-person camera.
 */
namespace BelleLix.HomePresenter3D.Tools
{
    public enum ViewMode
    {
        Solid, Wireframe
    }

    public enum CameraViewMode
    {
        Bird, FirstPerson
    }
}
