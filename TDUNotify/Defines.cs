namespace Solvimex.Display.MessageWindow.Defines
{
    /// <summary>The output devices of the notice's port lists.</summary>
    public enum DisplayDevice
    {
        RGB,
        DVI,
        HDMI,
        Miracast,
        DisplayPort
    }
}
