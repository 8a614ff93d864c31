/*
 * Checks an email string and reports failure by throwing ValidateException with a message for the
 * user.
 */
using System;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    class ValidateException : Exception
    {
        public ValidateException(string msg) : base(msg)
        {
        }
    }

    class ValidateHelper
    {
        public void CheckEmail(string txt, bool cantBeEmpty)
        {
            if (cantBeEmpty)
            {
                if (string.IsNullOrEmpty(txt))
                {
                    throw new ValidateException("邮箱不能为空");
                }
            }
            // This check also runs when empty input is allowed.
            if (!Validator.IsEmail(txt))
            {
                throw new ValidateException("邮箱格式不正确");
            }
        }
    }
}
