/*
 * Constants naming the mod, its version and author, fed into the assembly's MelonInfo attribute;
 * the description text also appears on the settings page that OnUIInit builds.
 */
using MelonLoader;

[assembly: MelonInfo(typeof(Park_dingdong.QualityOfLifeMod), Park_dingdong.BuildInfo.ModName, Park_dingdong.BuildInfo.ModVersion, Park_dingdong.BuildInfo.Author)]
[assembly: MelonGame("Buckethead Entertainment", "RUMBLE")]

namespace Park_dingdong
{
    public static class BuildInfo
    {
        public const string ModName = "QOL_improvements";
        public const string ModVersion = "1.0.14";
        public const string Description = "Quality of life improvements";
        public const string Author = "Meldara";
        public const string Company = "";
    }
}
