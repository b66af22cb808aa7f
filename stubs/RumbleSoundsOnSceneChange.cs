// Stand-in for the RumbleSoundsOnSceneChange library: there is no audio device, so it tells which file it would play.
using System.IO;
using MelonLoader;

namespace RumbleSoundsOnSceneChange
{
    public static class AdditionalSounds
    {
        public static void PlaySound(string path)
        {
            string file = Path.Combine("UserData", path.Replace('\\', '/').TrimStart('/'));
            if (File.Exists(file))
                MelonLogger.Msg("Playing " + file);
            else
                MelonLogger.Error("Sound file not found: " + file);
        }
    }
}
