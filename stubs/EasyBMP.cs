// Stand-in for the parts of the EasyBMP bitmap library that Module1.EasyBMPAndStd.cs calls but does not hold.
internal unsafe partial class Module1
{
    /// <summary>Whether EasyBMP prints its warnings; on until a caller turns them off.</summary>
    internal static bool EasyBMPwarnings = true;

    /// <summary>
    /// Copies pixel (FromX, FromY) of From to (ToX, ToY) of To, unless its red, green and blue all
    /// equal Transparent's.
    /// </summary>
    internal static void PixelToPixelCopyTransparent(BMP* From, int FromX, int FromY, BMP* To, int ToX, int ToY, RGBApixel* Transparent)
    {
        RGBApixel* source = &From->Pixels[FromX][FromY];
        if (source->Red == Transparent->Red && source->Green == Transparent->Green && source->Blue == Transparent->Blue)
            return;
        To->Pixels[ToX][ToY] = *source;
    }
}
