namespace BelleLix.Wiring
{
    /// <summary>
    /// Kinds of wire and pipe. The first eight values index ElectricTypeHelper's offsets;
    /// Pipe is Plumbing under a second name, and Count is a sentinel.
    /// </summary>
    public enum ElectricType
    {
        LightFixture,
        Switch,
        Outlet,
        AirConditioning,
        TV,
        Phone,
        Network,
        Plumbing,
        Pipe = Plumbing,
        Count = Plumbing + 1
    }
}
