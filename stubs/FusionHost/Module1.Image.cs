// A stand-in for the Fusion host's image export: a catalogue image is written as a blank PNG of its size.
using FusionHost;

public static unsafe partial class Module1
{
    public static void cgImageSaveAs(CcgSSImage* image, string fileName)
    {
        var hostImage = NativeHeap.Get<HostImage>(image);
        BlankPng.Write(fileName, hostImage.Width, hostImage.Height);
    }
}
