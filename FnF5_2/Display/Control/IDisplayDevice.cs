namespace Solvimex.Display.Control
{
    /// <summary>The display device interface the device chain implements.</summary>
    internal interface IDisplayDevice
    {
    }
}
