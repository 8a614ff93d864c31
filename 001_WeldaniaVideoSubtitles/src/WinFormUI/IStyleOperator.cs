/*
 * Declares a generic no-argument function delegate, four update-confirmation outcomes, and a
 * language choice callback that takes a display name and a value.
 */
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public delegate T InvokeFunc<T>();

    public enum UpdateConfirmResult
    {
        None,
        OpenOld,
        OverWrite,
        Create
    }

    public delegate void LanguageChooseHandler(string langDisplay, string langValue);

}
