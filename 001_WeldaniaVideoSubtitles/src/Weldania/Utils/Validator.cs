using System.Text.RegularExpressions;

namespace Weldania.Utils
{
    public static class Validator
    {
        private static readonly Regex EmailRegex = new Regex(@"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");

        /// <summary>
        /// name@domain.tld; null and empty text are no e-mail.
        /// </summary>
        public static bool IsEmail(string txt)
        {
            return !string.IsNullOrEmpty(txt) && EmailRegex.IsMatch(txt);
        }
    }
}
