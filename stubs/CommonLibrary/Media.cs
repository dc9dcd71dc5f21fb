// Plain stand-in for CommonLibrary.Media: DSSound drives the sound device, which this library has none of; Play does nothing.
namespace CommonLibrary.Media
{
    public static class DSSound
    {
        public static void Play(string soundFile)
        {
        }
    }
}
