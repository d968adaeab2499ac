/*
 * Static helpers shared across the app: random alphanumeric strings, color lookup in application
 * resources, null-tolerant JObject field access, little-endian conversion between byte arrays and
 * numbers or DateTimes, hex formatting of a six-byte id, dotted version comparison and e-mail
 * syntax checks. They hold no state, so call order doesn't matter. The byte readers assemble
 * values from the bytes directly, while the writers use BitConverter and reverse only on
 * big-endian hosts, so both sides use least-significant-byte-first layout on any platform.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Mail;

namespace BelriTro.Helpers
{
    public static class DataFunctions
    {
        /// <summary>
        /// Each character is drawn on its own from the 62 letters and digits. A length of 0 gives
        /// an empty string, and a negative length makes Enumerable.Repeat throw.
        /// </summary>
        public static string RandomString(int length)
        {
            Random random = new Random();
            return new string(Enumerable.Repeat("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray());
        }

        public static Xamarin.Forms.Color TryGetColor(string key, Xamarin.Forms.Color fallback)
        {
            // TryGetValue leaves color null when the key is missing, and the pattern match also
            // rejects a resource under that key that isn't a Color, so both cases return fallback.
            Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out object color);

            if (color is Xamarin.Forms.Color foundColor)
                return foundColor;

            return fallback;
        }

        /// <summary>
        /// Sets or replaces field and returns the object. A null obj is replaced by a new JObject,
        /// so callers must use the return value. ContainsKey picks indexer or Add because
        /// JObject.Add throws on a duplicate name.
        /// </summary>
        public static JObject AddJsonField(this JObject obj, string field, object value)
        {
            if (obj == null)
            {
                obj = new JObject();
            }

            if (obj.ContainsKey(field))
            {
                obj[field] = value == null ? null : JToken.FromObject(value);
            }
            else
            {
                obj.Add(field, value == null ? null : JToken.FromObject(value));
            }

            return obj;
        }

        /// <summary>
        /// Returns default(T) when obj is null, the field is missing or it holds JSON null, so a
        /// missing int field reads as 0. Arrays go through ToObject so they can deserialize into
        /// collection types; other tokens use Value&lt;T&gt;.
        /// </summary>
        public static T GetJsonFieldValue<T>(this JObject obj, string field)
        {
            if (obj == null || !obj.ContainsKey(field) || obj[field] == null || obj[field].Type == JTokenType.Null)
            {
                return default(T);
            }
            else
            {
                if (obj[field].Type == JTokenType.Array)
                {
                    return obj[field].ToObject<T>();
                }
                else
                {
                    return obj.Value<T>(field);
                }
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string, never null; otherwise only the first
        /// character changes, so "hello" gives "Hello".
        /// </summary>
        public static string UppercaseFirst(string s)
        {
            // Check for empty string.  
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Return char and concat substring.  
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Low byte first: bytes {0x34, 0x12} give 0x1234, and the short cast makes values from
        /// 0x8000 upward negative. startIndex + 1 must be inside the array.
        /// </summary>
        public static short BytesLE2Short(byte[] bytes, int startIndex)
        {
            return (short)(bytes[startIndex] + (bytes[startIndex + 1] << 8));
        }

        public static ushort BytesLE2Ushort(byte[] bytes, int startIndex)
        {
            return (ushort)(bytes[startIndex] + (bytes[startIndex + 1] << 8));
        }

        /// <summary>
        /// Four bytes, lowest first. A last byte of 0x80 or more lands in the sign bit, so the
        /// result is negative, and BytesLE2DateTime then gives a time before its epoch.
        /// </summary>
        public static int BytesLE2Int(byte[] bytes, int startIndex)
        {
            return bytes[startIndex] + (bytes[startIndex + 1] << 8) + (bytes[startIndex + 2] << 16) + (bytes[startIndex + 3] << 24);
        }

        /// <summary>
        /// BitConverter follows host byte order, so reversing only on big-endian hosts always
        /// yields the least significant byte first. Int2BytesLE and Short2BytesLE below do the
        /// same.
        /// </summary>
        public static byte[] UInt322BytesLE(uint value)
        {
            byte[] result = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(result);
            }

            return result;
        }

        public static byte[] Int2BytesLE(int value)
        {
            byte[] result = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(result);
            }

            return result;
        }

        public static byte[] Short2BytesLE(short value)
        {
            byte[] result = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(result);
            }

            return result;
        }


        public static byte[] SubArray(byte[] data, int index, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static byte[] DateTime2BytesLE(DateTime dateTime)
        {
            return Int2BytesLE((int)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local)).TotalSeconds);
        }

        /// <summary>
        /// Inverse of DateTime2BytesLE: the signed int at startIndex is added as seconds to the
        /// same Local-kind epoch. The encoder's int cast drops fractional seconds, so a round trip
        /// loses them.
        /// </summary>
        public static DateTime BytesLE2DateTime(byte[] bytes, int startIndex)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(BytesLE2Int(bytes, startIndex));
        }

        /// <summary>
        /// Takes six bytes, reverses them so the last byte comes first, and joins them as
        /// upper-case two-digit hex with hyphens; bytes 01 02 03 04 05 06 give "06-05-04-03-02-01".
        /// </summary>
        public static string BytesLE2DevicesLogId(byte[] bytes, int startIndex)
        {
            byte[] unreversedArray = SubArray(bytes, startIndex, 6);
            Array.Reverse(unreversedArray);

            string[] deviceLogIdList = new string[unreversedArray.Length];

            for (int i = 0; i < deviceLogIdList.Length; i++)
            {
                deviceLogIdList[i] = unreversedArray[i].ToString("X2");
            }

            return string.Join("-", deviceLogIdList);
        }

        public static byte[] ConcatBytes(byte[] bytes1, byte[] bytes2)
        {
            byte[] bytesConcat = new byte[bytes1.Length + bytes2.Length];

            Buffer.BlockCopy(bytes1, 0, bytesConcat, 0, bytes1.Length);
            Buffer.BlockCopy(bytes2, 0, bytesConcat, bytes1.Length, bytes2.Length);

            return bytesConcat;
        }

        /// <summary>
        /// Compares the first three dot-separated parts: 1 when firmware2 is higher, -1 when
        /// firmware1 is higher, 0 when they are equal. Null or empty input returns 97, fewer than
        /// three parts 98, and a differing pair that isn't numeric 99, so check for these before
        /// reading the result as an order. Example: "1.2.10" vs "1.3.0" stops at the second part, 2
        /// &lt; 3, giving 1.
        /// </summary>
        public static int FirmwareComparator(string firmware1, string firmware2)
        {
            if (string.IsNullOrEmpty(firmware1) || string.IsNullOrEmpty(firmware2))
                return 97;

            string[] firmware1Data = firmware1.Split('.');
            string[] firmware2Data = firmware2.Split('.');

            if (firmware1Data.Length < 3 || firmware2Data.Length < 3)
                return 98;

            int firmware1_Data = 0;
            int firmware2_Data = 0;

            for (int i = 0; i < 3; i++)
            {
                bool firmware1_IntParsed = int.TryParse(firmware1Data[i], out firmware1_Data);
                bool firmware2_IntParsed = int.TryParse(firmware2Data[i], out firmware2_Data);

                if (!firmware1_IntParsed || !firmware2_IntParsed)
                {
                    if (!firmware1Data[i].Equals(firmware2Data[i]))
                    {
                        return 99;
                    }
                }

                if (firmware1_IntParsed && firmware2_IntParsed && (firmware1_Data != firmware2_Data))
                {
                    if (firmware1_Data <= firmware2_Data)
                    {
                        return 1;
                    }

                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// A trailing dot is rejected first. MailAddress must then parse the input, and its Address
        /// must equal the whole string, so inputs with a display name or extra spaces fail. A null
        /// email throws at Trim, outside the try.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (email.Trim().EndsWith("."))
            {
                return false;
            }
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
