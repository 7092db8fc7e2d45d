/*
 * Static helpers with no shared mutable state except a device id kept in PlayerPrefs. Text fitting
 * is a chain: FitTextToWidth asks GetTextScale, which asks GetTextWidth, and that forces a mesh
 * rebuild before measuring. The device id, user name and password each take a fresh SafeGUID,
 * which falls back to a random number plus a timestamp. The comma-separated converters come in
 * write and read pairs for storing arrays as text, and the timestamp methods count from the Unix
 * epoch in UTC.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace Ixtefen {
    public static class Utils {
        private static DateTime timeStampStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        //==============================
        // PUBLIC FUNCTIONS
        //==============================
        //SWAP
        public static void Swap<T>(ref T a, ref T b) {
            T temp = a;
            a = b;
            b = temp;
        }

        //ARRAY
        public static T[] CopyArray<T>(ref T[] source) {
            // A null source throws, and an empty one returns null rather than an empty array.
            // Elements are copied by assignment, so reference-type entries are shared.
            int length = source.Length;
            if(length == 0) {
                return null;
            }
            
            T[] dest = new T[length];
            for(int i = 0; i < length; i++) {
                dest[i] = source[i];
            }
            return dest;
        }

        //Source: http://answers.unity3d.com/answers/332813/view.html
        public static void CopyMesh(ref Mesh from, ref Mesh to) {
            // With a null source the target is left untouched; with a null target a new Mesh is
            // created and handed back through ref. Only vertices, triangles, uv and normals are
            // copied, vertices first so the triangle indices refer to the new vertex array.
            if(from == null) {
                Debug.LogWarning("From Mesh is null!");
                return;
            }

            if(to == null) {
                to = new Mesh();
            }
            
            to.vertices = from.vertices;
            to.triangles = from.triangles;
            to.uv = from.uv;
            to.normals = from.normals;
        }

        public static void SetLayerRecursively(GameObject obj, int newLayer)
        {
            obj.layer = newLayer;
             
            // Transform enumeration includes inactive children, so every object below obj gets the
            // layer, depth first.
            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }
         
        //SHUFFER
        public static void Shuffle<T>(this List<T> list) {
            int i = list.Count;  
            // Shuffles from the end. The int form of Range excludes its maximum, so i + 1 lets an
            // element stay put. For 3 items, i=2 swaps with index 0..2, then i=1 with index 0..1;
            // lists of 0 or 1 items are unchanged.
            while(i > 1) {
                i--;
                int randomIndex = UnityEngine.Random.Range(0, i + 1);
                T temp = list[randomIndex];
                list[randomIndex] = list[i];
                list[i] = temp;
            };
        }

        //TIME STAMP
        public static long GetGMTInSeconds() {
            TimeSpan t = DateTime.Now.ToUniversalTime() - timeStampStartTime;
            return (long)t.TotalSeconds;
        }

        public static long GetGMTInMilliseconds() {
            TimeSpan t = DateTime.Now.ToUniversalTime() - timeStampStartTime;
            return (long)t.TotalMilliseconds;
        }

        public static long GetTimeStampInSeconds(DateTime dateTime) {
            TimeSpan t = dateTime.ToUniversalTime() - timeStampStartTime;
            return (long)t.TotalSeconds;
        }

        //TEXT FIT SCREEN
        public static float GetTextWidth(this TextMeshPro text, bool hasBorder = true) {
            float maxX = 0f;
            // Forcing the mesh update makes textInfo match the current text before its lines are
            // measured. The widest line's length is returned, plus a fixed 0.07 when hasBorder is
            // set.
            text.ForceMeshUpdate();
            
            foreach(TMP_LineInfo lineInfo in text.textInfo.lineInfo) {
                float x = lineInfo.lineLength;
                if(x > maxX) {
                    maxX = x;
                }
            }

            if(hasBorder) {
                maxX += 0.07f;
            }

            return maxX;
        }

        public static float GetTextScale(TextMeshPro text, float maxWidth) {
            float maxX = GetTextWidth(text);

            // Only shrinks, never enlarges: a text 5 units wide with maxWidth 4 gives 0.8, and one
            // 3 units wide gives 1. The border margin is always included here.
            return maxX > maxWidth ? maxWidth / maxX : 1f;
        }

        public static void FitTextToWidth(TextMeshPro text, float maxWidth) {
            float scale = GetTextScale(text, maxWidth);
            text.transform.localScale = new Vector3(scale, scale, 1f);
        }

        //Wait for seconds ignore timeScale
        public static IEnumerator WaitForSecondsIgnoreTimeScale(float time){
            // realtimeSinceStartup ignores timeScale, so the wait also runs while paused. It must
            // be started as a coroutine, and a time of zero or less ends without yielding.
            float targetTime = Time.realtimeSinceStartup + time;
            while(Time.realtimeSinceStartup < targetTime){
                yield return new WaitForEndOfFrame();
            }
        }
        
        public static Color ParseColor(string color, bool max255 = false) {
            if(string.IsNullOrEmpty(color)) {
                return new Color();
            }

            //(232,234,238,255)
            string[] strs = color.Split(new char[]{','});
            // Needs at least four comma-separated numbers: fewer parts throw an index exception
            // and unparsable ones a format exception. With max255, "255,128,0,255" becomes (1,
            // 0.502, 0, 1), and empty input returns a Color with all components 0.
            float r = float.Parse(strs[0], CultureInfo.InvariantCulture);
            float g = float.Parse(strs[1], CultureInfo.InvariantCulture);
            float b = float.Parse(strs[2], CultureInfo.InvariantCulture);
            float a = float.Parse(strs[3], CultureInfo.InvariantCulture);
            if(max255) {
                r /= 255f;
                g /= 255f;
                b /= 255f;
                a /= 255f;
            }

            return new Color(r, g, b, a);
        }

        public static Color32 ParseColor32(string color32) {
            if(string.IsNullOrEmpty(color32)) {
                return new Color32();
            }

            //(232,234,238,255)
            string[] strs = color32.Split(new char[]{','});
            // Each part must be an integer from 0 to 255, since byte.Parse throws for anything
            // outside that range.
            byte r = byte.Parse(strs[0]);
            byte g = byte.Parse(strs[1]);
            byte b = byte.Parse(strs[2]);
            byte a = byte.Parse(strs[3]);
            return new Color32(r, g, b, a);
        }

        public static Vector2 ParseVector2(string vector2) {
            if(string.IsNullOrEmpty(vector2)) {
                return Vector2.zero;
            }

            //(x,y)
            string[] strs = vector2.Split(new char[]{','});
            float x = float.Parse(strs[0], CultureInfo.InvariantCulture);
            float y = float.Parse(strs[1], CultureInfo.InvariantCulture);
            return new Vector2(x, y);
        }

        //This use for playerprefs < Not call directlry on playerprefs
        public static string ConvertToString(int[] arr) {
            // Writes "1,2,3" for {1,2,3}, which ConvertToIntArray reads back. An empty array gives
            // "", which reads back as null.
            string convertedString = string.Empty;
            for(int i = 0; i < arr.Length; ++i) {
                if(i > 0) {
                    convertedString += ",";
                }
                convertedString += arr[i].ToString();
            }

            return convertedString;
        }

        public static string ConvertToString(bool[] arr) {
            string convertedString = string.Empty;
            for(int i = 0; i < arr.Length; ++i) {
                if(i > 0) {
                    convertedString += ",";
                }
                // Writes 1 and 0 so that ConvertToBoolArray, which treats only "1" as true, can
                // read the text back.
                convertedString += arr[i] == true ? "1" : "0";
            }

            return convertedString;
        }

        //This use for playerprefs < Not call directlry on playerprefs
        public static int[] ConvertToIntArray(string str) {
            if(string.IsNullOrEmpty(str)) {
                return null; //Invalid string
            }
            
            string[] strs = str.Split(new char[]{','});
            if(strs.Length == 0) {
                return null; //Invalid string
            }

            int[] arr = new int[strs.Length];
            for(int i = 0; i < strs.Length; ++i) {
                arr[i] = int.Parse(strs[i]);
            }

            return arr;
        }

        public static float[] ConvertToFloatArray(string str) {
            // The caller must pass non-empty text: null throws on Split, and "" becomes one empty
            // part that float.Parse rejects.
            string[] strs = str.Split(new char[]{','});
            if(strs.Length == 0) {
                return null; //Invalid string
            }

            float[] arr = new float[strs.Length];
            for(int i = 0; i < strs.Length; ++i) {
                arr[i] = float.Parse(strs[i], CultureInfo.InvariantCulture);
            }

            return arr;
        }
        
        public static bool[] ConvertToBoolArray(string str) {
            string[] strs = str.Split(new char[]{','});
            if(strs.Length == 0) {
                return null; //Invalid string
            }

            bool[] arr = new bool[strs.Length];
            for(int i = 0; i < strs.Length; ++i) {
                // Only the exact text "1" is true, so "true" or " 1" reads as false, and "" yields
                // a single false.
                arr[i] = strs[i] == "1" ? true : false;
            }

            return arr;
        }

        public static string ConvertToString(bool value) {
            return value ? "On" : "Off";
        }

        public static string ConvertToShortString(bool value) {
            return value ? "1" : "0";
        }

        //DEVICE ID
        public static string CustomDeviceId() {
            string key = "CustomDeviceId";
            // The first call generates an id and saves it at once, and later calls return the
            // stored one. If the key is deleted, a new id is made.
            string id = PlayerPrefs.GetString(key, null);
            if(!string.IsNullOrEmpty(id)) {
                return id;
            }

            id = SafeGUID();
            PlayerPrefs.SetString(key, id);
            PlayerPrefs.Save();

            return id;
        }

        //NOTE: In Editor will crash because System.Guid.NewGuid() think as com threading
        private static string SafeGUID() {
            string guid = null;
            try {
                // Appends a random number from 1 to int.MaxValue - 1 to the GUID text. Any
                // exception is logged and swallowed, so the timestamp fallback below is used
                // instead.
                Guid g = Guid.NewGuid();
                if(g != Guid.Empty) {
                    string s = g.ToString();
                    if(!string.IsNullOrEmpty(s)) {
                        guid = s + "-" + UnityEngine.Random.Range(1, int.MaxValue);
                    }
                }
            } catch(Exception x) {
                guid = null;
                Debug.LogException(x);
            }
            
            if(string.IsNullOrEmpty(guid)) {
                guid = UnityEngine.Random.Range(1, int.MaxValue) + "-" + GetUTCTimeStamp();
            }
            
            return guid;
        }

        private static string GetUTCTimeStamp() {
            DateTime utc = DateTime.UtcNow;
            // Fields are joined without zero padding, so the length varies: hour 9 adds "9" and
            // hour 19 adds "19".
            return utc.Year.ToString() + utc.Month.ToString() + utc.Day.ToString() + utc.Hour.ToString() + utc.Minute.ToString() + utc.Second.ToString() + utc.Millisecond.ToString();
        }
        
        //[REQUEST]
        public static string RandomUserName() {
            return SafeGUID();
        }
        
        public static string RandomPassword() {
            return SafeGUID();
        }

        public static void SetPriceString(PurchasableItem item, TextMeshPro label) {
            if(item != null && !string.IsNullOrEmpty(item.localizedPriceString)) {
                label.text = item.localizedPriceString;
                // The mesh is rebuilt so missingCharacterCount reflects the label's font for this
                // text. If any glyph is missing, the number and currency code are shown instead; a
                // null item or empty price string shows "N/A".
                label.ForceMeshUpdate();
                if(label.missingCharacterCount > 0) { //If fail to disaplay localizedPriceString
                    label.text = item.priceInLocalCurrency + " " + item.isoCurrencySymbol;
                }
            } else {
                label.text = "N/A";
            }
        }

        public static void GetTimeWithDay (long remainingTime, out int days, out int hours, out int minutes) {
            // remainingTime is in seconds. Minutes round up by adding 1 even on exact boundaries,
            // so 3600 gives 1h 1m. A 60-minute carry bumps hours, and days rise only when that
            // carry also turns 23 hours into 24: 86399 gives 0d 23h 59m, then 60 minutes, then 24
            // hours, ending as 1d 0h 0m.
            if(remainingTime > 0) {
                days = (int)(remainingTime / 86400f);
                hours = (int)((remainingTime % 86400f) / 3600f);
                minutes = (int)((remainingTime % 3600f) / 60f);
                minutes ++;
                int validComplete = 0;
                if(minutes == 60) {
                    minutes = 0;
                    hours ++;
                    validComplete ++;
                }
                if(hours == 24) {
                    hours = 0;
                    validComplete++;
                }

                if (validComplete == 2){
                    days ++;
                }
            } else {
                days = hours = minutes = 0;
            }
        }
        
        public static void GetTime (long remainingTime, out int hours, out int minutes, out int seconds) {
            if(remainingTime > 0) {
                // Whole days are dropped, so 90000 seconds gives 1h 0m 0s and 3725 gives 1h 2m 5s.
                // Zero or negative input gives all zeros.
                hours = (int)((remainingTime % 86400f) / 3600f);
                minutes = (int)((remainingTime % 3600f) / 60f);
                seconds = (int)Mathf.Round((remainingTime % 60f));
                if(seconds == 60) {
                    minutes ++;
                    seconds = 0;
                }
                if(minutes == 60) {
                    minutes = 0;
                    hours ++;
                }
            } else {
                hours = minutes = seconds = 0;
            }
        }
    }
}
