/*
 * Gives session classes shared helpers: protobuf deserialization from bytes or from a base64
 * string, each returning the type's default for null input, and a fixed request-failed message
 * box.
 */
using System;
using System.IO;
using ProtoBuf;

namespace Weldania.Video.Subtitles.WinFormUI {
    public class BaseSession {
        public T Deserialize<T>(byte[] data) {
            if (data == null) return default(T);
            using (MemoryStream ms = new MemoryStream(data)) {
                return Serializer.Deserialize<T>(ms);
            }
        }

        public T DeserializeFromBase64String<T>(String dataStr) {
            if (dataStr == null) return default(T);

            byte[] data = Serialize.DataHelper.ConvertFromBase64String(dataStr);

            return Deserialize<T>(data);
        }

        public void ShowWebRequestError() {
            FrmMessageBox.Show("服务器请求失败，请重试！", false);
        }
    }
}
