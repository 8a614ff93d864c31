/*
 * Loads the language texts through SR in separate AppDomains whose base folder is either the test
 * output folder or a new empty temp folder. Probe derives from MarshalByRefObject, so calls run
 * inside that domain and only strings come back to the test. The tests check the chosen language,
 * one text, the listed languages, the error raised when no language folder exists, and that every
 * string property of SR is filled.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// SR looks for "language" in the base folder of its domain and caches every text for good, so
    /// each case loads in a domain of its own.
    /// </summary>
    public class LanguageTests
    {
        public class Probe : MarshalByRefObject
        {
            /// <summary>
            /// A failure comes back as its message, so the test compares strings in every case.
            /// </summary>
            public string Load()
            {
                try
                {
                    SR.Load();
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                return SR.CurrentLang.Lang + "|" + SR.RepetitiveProgramSR + "|"
                    + string.Join(",", SR.Langs.Select(l => l.Key + "=" + l.Title));
            }

            /// <summary>
            /// The SR texts the language file lacks.
            /// </summary>
            public string MissingTexts(string lang)
            {
                SR.Load(lang);
                // Lists by name, comma-separated, each public static string property of SR that is
                // still null or empty after loading the language; an empty result means the file
                // has every text.
                return string.Join(",", typeof(SR).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty((string)p.GetValue(null)))
                    .Select(p => p.Name));
            }
        }

        /// <summary>
        /// CodeBase is a file URI; LocalPath turns it into a path, used both as the base folder of
        /// the new domain and to load Probe's assembly into it.
        /// </summary>
        private static readonly string TestDll = new Uri(typeof(Probe).Assembly.CodeBase).LocalPath;

        private static T InDomain<T>(string baseDir, Func<Probe, T> work)
        {
            // Probe is created in the new domain from the test assembly's path and reached through
            // a proxy; unloading the domain in finally throws away the texts SR cached there.
            AppDomain domain = AppDomain.CreateDomain("language", null, new AppDomainSetup { ApplicationBase = baseDir });
            try
            {
                return work((Probe)domain.CreateInstanceFromAndUnwrap(TestDll, typeof(Probe).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void Load_TakesTheConfiguredLanguageAndListsTheOthers()
        {
            Assert.Equal("zh-chs|重复运行程序，请先关闭正在运行的程序!|zh-chs=简体中文,en-us=英文",
                InDomain(Path.GetDirectoryName(TestDll), p => p.Load()));
        }

        [Fact]
        public void Load_WithoutLanguageFolder_FailsWithLackOfLanguageFile()
        {
            // A new empty folder has no language folder; it is removed with its contents
            // afterwards.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Assert.Equal("Lack of language file", InDomain(dir, p => p.Load()));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData("zh-chs")]
        [InlineData("en-us")]
        public void LanguageFile_HoldsEveryText(string lang)
        {
            Assert.Equal("", InDomain(Path.GetDirectoryName(TestDll), p => p.MissingTexts(lang)));
        }
    }
}
