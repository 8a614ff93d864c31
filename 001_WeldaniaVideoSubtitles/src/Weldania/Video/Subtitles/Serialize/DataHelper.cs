using System;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// Base64 text form of protobuf payloads; text that is not Base64 decodes to null.
    /// </summary>
    public static class DataHelper
    {
        public static string ConvertToBase64String(byte[] data)
        {
            if (data == null) return null;
            return Convert.ToBase64String(data);
        }

        public static byte[] ConvertFromBase64String(string str)
        {
            if (str == null) return null;
            try
            {
                return Convert.FromBase64String(str.Trim());
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
