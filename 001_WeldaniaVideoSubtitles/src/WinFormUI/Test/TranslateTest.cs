/*
 * Manual checks that translate a fixed Chinese sentence with the CN code through
 * ZYTranslateSession or YDTranslateSession and print the result.
 */
using System;

namespace Weldania.Video.Subtitles.WinFormUI.Test
{
    class TranslateTest
    {
        internal static void TestZY()
        {
            string result = new ZYTranslateSession().Translate("建成富强民主文明和谐的社会主义现代化国家的奋斗目标", "CN");
            Console.WriteLine(result);
        }

        internal static void TestYD()
        {
            string result = new YDTranslateSession().Translate("建成富强民主文明和谐的社会主义现代化国家的奋斗目标", "CN");
            Console.WriteLine(result);
        }
    }
}
