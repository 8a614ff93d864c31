/*
 * Holds an account's identifier and password as two settable strings.
 */
using System;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class Account
    {
        public String Id { get; set; }

        public String Pwd { get; set; }
    }
}
