/*
 * Holds string constants that other code passes around as keys; nothing here reads them, so what
 * each one selects depends on the code that looks it up. Every constant except zh_chs and en_us
 * has a value that repeats its own identifier character for character. Identifiers within a class
 * are unique, and the two exceptions hold different text from all the rest, so no two constants
 * share a value.
 */
namespace Weldania.Video.Subtitles.WinFormUI.Language
{
    /// <summary>
    /// The class is not marked static, but it has no instance members. Its constants are reached
    /// through the type name, as in ContentKeys.ConfirmKey, so an instance would carry nothing.
    /// </summary>
    public class ContentKeys
    {
        /// <summary>
        /// Because these are const fields, each value is copied into every compiled caller.
        /// Changing a value takes effect in another assembly only after that assembly is rebuilt.
        /// When adding a key, give it a value equal to its name so it keeps the pattern the rest of
        /// the class follows.
        /// </summary>
        public const string ProgramRunningKey = "ProgramRunningKey";
        public const string RepetitiveProgramKey = "RepetitiveProgramKey";
        public const string ConfirmKey = "ConfirmKey";
        public const string SubmitKey = "SubmitKey";
        public const string MessageKey = "MessageKey";
        public const string CancelKey = "CancelKey";
        public const string YesKey = "YesKey";
        public const string NoKey = "NoKey";
        public const string RetryKey = "RetryKey";


        public const string NetworkAddressKey = "NetworkAddressKey";

        /// <summary>
        /// These three values are separate, unrelated strings here; nothing in this class groups
        /// them as a set of alternatives, so any such grouping lives with the code that uses them.
        /// </summary>
        public const string IntelligentSubtitleClosedKey = "IntelligentSubtitleClosedKey";
        public const string IntelligentSubtitleEn2CnKey = "IntelligentSubtitleEn2CnKey";
        public const string IntelligentSubtitleCn2EnKey = "IntelligentSubtitleCn2EnKey";

        public const string NeedLogKey = "NeedLogKey";
        public const string MemberLogKey = "MemberLogKey";
        public const string PersonalCenterKey = "PersonalCenterKey";

        public const string AccountKey = "AccountKey";
        public const string PasswordKey = "PasswordKey";
        public const string SignInKey = "SignInKey";
        public const string ForgotPasswordKey = "ForgotPasswordKey";
        public const string RegisterAccountKey = "RegisterAccountKey";
        public const string AutomaticLogonKey = "AutomaticLogonKey";

        public const string EngineSettingsKey = "EngineSettingsKey";
        public const string AccountNullKey = "AccountNullKey";
        public const string PasswordNullKey = "PasswordNullKey";
        /// <summary>
        /// The value keeps the identifier's exact casing, with a lowercase run after the first
        /// letter, so a lookup that compares strings case-sensitively must use this exact text.
        /// </summary>
        public const string UsernotexistKey = "UsernotexistKey";
        public const string IncorrectUserPasswordKey = "IncorrectUserPasswordKey";
        public const string ServerNotRespondKey = "ServerNotRespondKey";

        /// <summary>
        /// SpeecEngineKey is used exactly as spelled, and its value matches that spelling. Whatever
        /// is keyed by it must carry the same text. The same holds for every other key whose
        /// spelling looks unusual, such as SpeecRecoKey, LangeuageNotSameKey and
        /// SynchronizationFaildKey.
        /// </summary>
        public const string SpeecEngineKey = "SpeecEngineKey";
        public const string TranslationEngineKey = "TranslationEngineKey";
        public const string ZYSpeechKey = "ZYSpeechKey";
        public const string ZYTranslateKey = "ZYTranslateKey";

        public const string OpenFileKey = "OpenFileKey";
        public const string OpenFileListKey = "OpenFileListKey";

        public const string ShortcutSettingsKey = "ShortcutSettingsKey";
        public const string ExtractAudioFeaturesKey = "ExtractAudioFeaturesKey";
        public const string SensitiveContentDetectionKey = "SensitiveContentDetectionKey";
        public const string OpenVideoKey = "OpenVideoKey";
        public const string OpenNetworkVideoKey = "OpenNetworkVideoKey";

        public const string SubtitleSettingsKey = "SubtitleSettingsKey";


        /// <summary>
        /// These two names end in "Keys" rather than "Key", and their values keep that plural form.
        /// A lookup that builds the text from the singular pattern would not match them.
        /// </summary>
        public const string UploadCloudKeys = "UploadCloudKeys";
        public const string VideoAddressKeys = "VideoAddressKeys";
        public const string VideoLoadingFailedKey = "VideoLoadingFailedKey";

        public const string PunctuationSettingsKey = "PunctuationSettingsKey";

        public const string QuickSettingKey = "QuickSettingKey";
        public const string SubtitleKey = "SubtitleKey";
        public const string NewsKey = "NewsKey";
        public const string FastSpeechKey = "FastSpeechKey";
        public const string SlowSpeechKey = "SlowSpeechKey";
        public const string MuteThresholdKey = "MuteThresholdKey";
        public const string SentenceIntervalKey = "SentenceIntervalKey";
        public const string BackwardInterceptionKey = "BackwardInterceptionKey";
        public const string ForwardInterceptionKey = "ForwardInterceptionKey";
        public const string SubtitleDisplayKey = "SubtitleDisplayKey";
        /// <summary>
        /// The lowercase "d" inside these two names is carried into their values as well. Two
        /// strings that differ only in case count as different keys under ordinal comparison.
        /// </summary>
        public const string SubtitlesdisplayedInKey = "SubtitlesdisplayedInKey";
        public const string SubtitlesdisplayedBelowKey = "SubtitlesdisplayedBelowKey";
        public const string MuteThresholdInfoKey = "MuteThresholdInfoKey";
        public const string SentenceInfoKey = "SentenceInfoKey";
        public const string ForwardInfoKey = "ForwardInfoKey";
        public const string BackwardInfoKey = "BackwardInfoKey";

        public const string UserInfoKey = "UserInfoKey";

        public const string MsgCenterKey = "MsgCenterKey";
        public const string SubtitleTaskKey = "SubtitleTaskKey";
        public const string LogoutKey = "LogoutKey";
        public const string QuitKey = "QuitKey";
        public const string CloseKey = "CloseKey";
        public const string UserNameKey = "UserNameKey";
        public const string AccountSuccessfullyExitedKey = "AccountSuccessfullyExitedKey";


        public const string QuitWarnKey = "QuitWarnKey";
        /// <summary>
        /// WelcomKey and Welcom2Key, further down, are two distinct values. Code that selects one
        /// does not get the other.
        /// </summary>
        public const string WelcomKey = "WelcomKey";
        public const string MinimizeKey = "MinimizeKey";
        public const string MaximizeKey = "MaximizeKey";
        public const string RestoreKey = "RestoreKey";

        public const string SystemMsgKey = "SystemMsgKey";
        public const string FileNotExistKey = "FileNotExistKey";
        public const string FunctionUnderDevKey = "FunctionUnderDevKey";

        public const string AllFilesKey = "AllFilesKey";
        public const string ImageFilesKey = "ImageFilesKey";
        public const string VideoFilesKey = "VideoFilesKey";
        public const string SubFilesKey = "SubFilesKey";
        public const string MediaFilesKey = "MediaFilesKey";

        public const string DefaultFontNameKey = "DefaultFontNameKey";

        public const string PatModeKey = "PatModeKey";
        public const string StartKey = "StartKey";
        public const string PatInfoKey = "PatInfoKey";


        public const string VideoParsingFailedKey = "VideoParsingFailedKey";
        public const string LoadingvideoKey = "LoadingvideoKey";
        public const string GetVideoFailedKey = "GetVideoFailedKey";
        public const string VideoNullKey = "VideoNullKey";
        public const string OriginalTextKey = "OriginalTextKey";
        public const string TranslationKey = "TranslationKey";
        public const string PhoneticlanguageKey = "PhoneticlanguageKey";

        public const string OverlayVideoKey = "OverlayVideoKey";

        public const string OpenNewVideoKey = "OpenNewVideoKey";
        public const string OpenKey = "OpenKey";
        public const string ExistKey = "ExistKey";
        public const string ReBindKey = "ReBindKey";
        public const string SameNameKey = "SameNameKey";
        public const string SameContentKey = "SameContentKey";
        public const string OrKey = "OrKey";
        public const string VideoKey = "VideoKey";
        public const string BindSuccessKey = "BindSuccessKey";
        public const string InitVideoKey = "InitVideoKey";
        public const string OriLangKey = "OriLangKey";
        public const string TransLangKey = "TransLangKey";
        public const string VideoNameKey = "VideoNameKey";
        public const string WhiteSubKey = "WhiteSubKey";
        public const string VideoNameNotNullKey = "VideoNameNotNullKey";
        public const string ChangeVideoNameKey = "ChangeVideoNameKey";


        public const string ExtractSoundKey = "ExtractSoundKey";
        public const string UploadWrongKey = "UploadWrongKey";
        public const string CompressedSoundKey = "CompressedSoundKey";
        public const string AnalyseSoundKey = "AnalyseSoundKey";
        public const string CanNotOpenVideoKey = "CanNotOpenVideoKey";

        public const string SynchronizationFaildKey = "SynchronizationFaildKey";
        public const string LangeuageNotSameKey = "LangeuageNotSameKey";
        public const string LanguageSetKey = "LanguageSetKey";

        public const string FirstOpenVideoKey = "FirstOpenVideoKey";

        public const string AllInOneWarnKey = "AllInOneWarnKey";
        public const string AutoAllInOneKey = "AutoAllInOneKey";
        public const string AllInOneOverrideKey = "AllInOneOverrideKey";

        public const string BeginProcessingKey = "BeginProcessingKey";
        public const string BeingProcessedKey = "BeingProcessedKey";
        public const string SetKey = "SetKey";
        public const string OperationKey = "OperationKey";
        public const string ApplyResultKey = "ApplyResultKey";
        public const string DetailedParametersKey = "DetailedParametersKey";
        public const string SpeechAutoTimelineKey = "SpeechAutoTimelineKey";
        public const string CutHeadEndKey = "CutHeadEndKey";
        public const string CutEndKey = "CutEndKey";
        public const string ImageAutoTimeLineKey = "ImageAutoTimeLineKey";
        public const string AudioCutKey = "AudioCutKey";
        public const string BeingAnalysedKey = "BeingAnalysedKey";
        public const string BeginAnalyseKey = "BeginAnalyseKey";
        public const string SubtitleCutKey = "SubtitleCutKey";
        public const string CutOneKey = "CutOneKey";
        public const string SpeecRecoKey = "SpeecRecoKey";
        public const string SubRecoKey = "SubRecoKey";
        public const string RecoHeadEndKey = "RecoHeadEndKey";
        public const string RecoCurrentKey = "RecoCurrentKey";
        public const string NotOpenedKey = "NotOpenedKey";
        public const string AudioWarnKey = "AudioWarnKey";
        public const string TimelineWarnKey = "TimelineWarnKey";
        public const string BeingRecognizeKey = "BeingRecognizeKey";
        public const string BeginRecognizeKey = "BeginRecognizeKey";

        public const string SubWarnKey = "SubWarnKey";
        public const string ImportSubKey = "ImportSubKey";
        public const string ImportContainBothKey = "ImportContainBothKey";
        public const string ImportContainTransKey = "ImportContainTransKey";
        public const string ImportContainOriKey = "ImportContainOriKey";

        public const string ImportFileOptKey = "ImportFileOptKey";
        public const string ImportChooseKey = "ImportChooseKey";
        public const string ImportOptKey = "ImportOptKey";
        public const string ImportOverwriteSubKey = "ImportOverwriteSubKey";
        public const string ImportInsertSubKey = "ImportInsertSubKey";
        public const string ImportSubErrorKey = "ImportSubErrorKey";
        public const string NotCorrectASSFileKey = "NotCorrectASSFileKey";

        public const string AutomaticTranslationKey = "AutomaticTranslationKey";
        public const string TranslationWarnKey = "TranslationWarnKey";
        public const string BeingTransKey = "BeingTransKey";
        public const string BeginTransKey = "BeginTransKey";

        public const string ExportSubKey = "ExportSubKey";

        public const string ExportOptKey = "ExportOptKey";
        public const string ExportSettingKey = "ExportSettingKey";
        public const string ExportVideoKey = "ExportVideoKey";
        public const string VideoFormatKey = "VideoFormatKey";
        public const string TxtKey = "TxtKey";
        public const string ExcelKey = "ExcelKey";
        public const string SubKey = "SubKey";
        public const string EndKey = "EndKey";
        public const string HeadKey = "HeadKey";
        public const string ExportSuccessKey = "ExportSuccessKey";

        public const string ExportAsSubKey = "ExportAsSubKey";
        public const string NoOriSubKey = "NoOriSubKey";
        public const string NoTransSubKey = "NoTransSubKey";
        public const string NoSubKey = "NoSubKey";
        public const string VideoChannelSubKey = "VideoChannelSubKey";
        public const string VideoLocationSubKey = "VideoLocationSubKey";
        public const string VideoExportCompleteKey = "VideoExportCompleteKey";
        public const string ExportAsKey = "ExportAsKey";
        public const string ShareKey = "ShareKey";
        public const string SaveKey = "SaveKey";
        public const string SaveSuccessKey = "SaveSuccessKey";
        public const string NoDataSaveKey = "NoDataSaveKey";


        /// <summary>
        /// AddSubFailedKey here and AddSubFailed2Key further down are separate keys with separate
        /// values, even though the names differ only by the digit.
        /// </summary>
        public const string AddSubFailedKey = "AddSubFailedKey";
        public const string AddSubKey = "AddSubKey";
        public const string BeginTimeKey = "BeginTimeKey";
        public const string EndTimeKey = "EndTimeKey";
        public const string CreateKey = "CreateKey";
        public const string BeingRecoKey = "BeingRecoKey";
        public const string OriKey = "OriKey";
        public const string ToTheEndKey = "ToTheEndKey";

        public const string InputNewShortcutKey = "InputNewShortcutKey";

        public const string SaveAudioFileKey = "SaveAudioFileKey";

        public const string SwordsWarnKey = "SwordsWarnKey";
        public const string SwordsInfoKey = "SwordsInfoKey";
        public const string OnlySupportEnCnKey = "OnlySupportEnCnKey";

        public const string NoSensitiveKey = "NoSensitiveKey";

        public const string SubStyleNameKey = "SubStyleNameKey";
        public const string StyleHaveKey = "StyleHaveKey";
        public const string WhetherToDeleteStyleKey = "WhetherToDeleteStyleKey";
        public const string DeleteConfirmKey = "DeleteConfirmKey";
        public const string ApplyGlobalStyleKey = "ApplyGlobalStyleKey";
        public const string TestStyleKey = "TestStyleKey";
        public const string AddStyleKey = "AddStyleKey";
        public const string AddGlobalStyleKey = "AddGlobalStyleKey";
        public const string EnterNewStyleKey = "EnterNewStyleKey";
        public const string ResetKey = "ResetKey";
        public const string NEditStyleKey = "NEditStyleKey";
        public const string ApplyStyleKey = "ApplyStyleKey";
        public const string DeleteStyleKey = "DeleteStyleKey";
        /// <summary>
        /// This is the only identifier that starts with a lowercase letter, and its value starts
        /// the same way. Any matching entry elsewhere must also begin with a lowercase "p".
        /// </summary>
        public const string previewKey = "previewKey";
        public const string FontKey = "FontKey";
        public const string StrokeKey = "StrokeKey";
        public const string MarginKey = "MarginKey";
        public const string AlignmentKey = "AlignmentKey";
        public const string LeftAndRightKey = "LeftAndRightKey";
        public const string TopAndBottomKey = "TopAndBottomKey";
        public const string WidthKey = "WidthKey";
        public const string FontSizeKey = "FontSizeKey";
        public const string TestKey = "TestKey";
        public const string EditStyleInfoKey = "EditStyleInfoKey";
        public const string NotLowerKey = "NotLowerKey";
        public const string NotMoreKey = "NotMoreKey";
        public const string PromptKey = "PromptKey";

        public const string DeleteOneSubKey = "DeleteOneSubKey";
        public const string AddSubFailed2Key = "AddSubFailed2Key";

        public const string Welcom2Key = "Welcom2Key";

        public const string SearchSubKey = "SearchSubKey";
        public const string TimeKey = "TimeKey";
        public const string BilingualSwitchKey = "BilingualSwitchKey";
        public const string ClearOriKey = "ClearOriKey";
        public const string ClearTransKey = "ClearTransKey";
        public const string ClearTimelineKey = "ClearTimelineKey";
        public const string NotLoadTimelineKey = "NotLoadTimelineKey";
        public const string AdjustTimelineKey = "AdjustTimelineKey";
        public const string SecondKey = "SecondKey";
        public const string DelVideoKey = "DelVideoKey";
        public const string MyMediaKey = "MyMediaKey";
        public const string BindTimeKey = "BindTimeKey";
        public const string PreviousPageKey = "PreviousPageKey";
        public const string FirstPageKey = "FirstPageKey";
        public const string CurrentPageKey = "CurrentPageKey";
        public const string NextPageKey = "NextPageKey";
        public const string LastPageKey = "LastPageKey";
        public const string GoKey = "GoKey";
        public const string VideoNotQueryKey = "VideoNotQueryKey";


        public const string DeleteKey = "DeleteKey";

        public const string TotalPageKey = "TotalPageKey";
        public const string BindVideoListInfoKey = "BindVideoListInfoKey";
        public const string VideoListNullKey = "VideoListNullKey";
        public const string GetSubWrongKey = "GetSubWrongKey";
        public const string DownloadSubToKey = "DownloadSubToKey";
        public const string LanguageKey = "LanguageKey";
        /// <summary>
        /// These two constants break the name-equals-value pattern. Their identifiers use an
        /// underscore, because a hyphen cannot appear in a C# identifier, while their values hold
        /// the hyphenated lowercase codes "zh-chs" and "en-us".
        /// </summary>
        public const string zh_chs = "zh-chs";
        public const string en_us = "en-us";
        /// <summary>
        /// From here the usual pattern resumes, with each value equal to its identifier.
        /// </summary>
        public const string SwitchLangKey = "SwitchLangKey";
        public const string RecordKey = "RecordKey";

    }
}
