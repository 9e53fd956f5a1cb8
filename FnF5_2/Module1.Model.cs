/// <summary>Model values of the machine, as the native module keeps them; nothing here sets them.</summary>
internal partial class Module1
{
    internal static uint boy;
    internal static uint box;
}
