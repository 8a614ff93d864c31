/*
 * Exposes three localized account prompts from the language resources as static fields, set once
 * when the type initializes.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class Strings
    {
        public static string NeedLogin = Weldania.Video.Subtitles.WinFormUI.Language.SR.NeedLogSR;

        public static string SignUpIn = Weldania.Video.Subtitles.WinFormUI.Language.SR.MemberLogSR;

        public static string UserCenter = Weldania.Video.Subtitles.WinFormUI.Language.SR.PersonalCenterSR;
    }
}
