/*
 * Provides the REST-side value types for the admin pages and the helpers that convert between them
 * and the server config. RestSettingsEntry and RestSettingsTranslationEntry wrap a value with an
 * availability flag and convert implicitly to and from the plain value, taking the absolute value
 * for int. Utility builds time-unit drop-downs and converts a number with a selected unit to a
 * TimeSpan and back. It also reads the default language code and creates, merges and compares
 * translation dictionaries, with NextStrings giving the random part of new keys.
 */
using syriRia.eTerminalService.Core.Model.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels
{
    public class RestAvailableLanguages
    {
        public bool IsDefault { get; set; }
        public string LanguageCode { get; set; }
        public string DisplayValue { get; set; }
    }

    public class RestRoomConfigEntry
    {
        /// <summary>
        /// Edits are allowed only when remoteIDs is given and does not contain this room's ID; a
        /// null list makes every local room read-only.
        /// </summary>
        public RestRoomConfigEntry(syriRia.eTerminalService.Core.Model.Settings.eTRoomConfigEntry localR, Func<string, IDictionary<string, string>> getTranslations, List<string> remoteIDs) : this()
        {
            RoomID = localR.RoomID;
            RoomName = localR.RoomName;
            // The translations for the description key are copied into a new dictionary, and the
            // key itself is kept in ServerMappingHelperValue so the text can be mapped back.
            RoomDescriptionText = getTranslations(localR.RoomDescriptionTranslationKey).ToDictionary(x => x.Key, x => x.Value);
            RoomDescriptionText.ServerMappingHelperValue = localR.RoomDescriptionTranslationKey;

            if (remoteIDs == null)
            {
                AllowEdit = false;
                return;
            }

            AllowEdit = !remoteIDs.Contains(localR.RoomID);
        }

        /// <summary>
        /// Remote rooms are never editable, and the caller supplies the key recorded with the
        /// description.
        /// </summary>
        public RestRoomConfigEntry(syriRia.eTerminalService.Core.Model.eTRoomEntry remoteR, string key) : this()
        {
            RoomID = remoteR.RoomID;
            RoomName = remoteR.RoomName;
            RoomDescriptionText = remoteR.RoomWalkDescription;
            RoomDescriptionText.ServerMappingHelperValue = key;
            AllowEdit = false;
        }

        public RestRoomConfigEntry() { }

        public string RoomID { get; set; }
        public string RoomName { get; set; }
        public RestSettingsTranslationEntry<Dictionary<string, string>> RoomDescriptionText { get; set; }

        public bool AllowEdit { get; set; }
    }

    public class RestRoomMappingEntry
    {
        public bool Enabled { get; set; }
        public string DisplayName { get; set; }

        public string WaitingRoomID { get; set; }
        public string SurgeryRoomID { get; set; }
        public string PhysicianID { get; set; }
        public string ExaminationID { get; set; }
    }

    public class RestSettingsDropDownEntry
    {
        public bool Selected { get; set; }
        public string Value { get; set; }
        public string Key { get; set; }
        public string ServerMappingHelperValue { get; set; }
    }

    /// <summary>
    /// IsAvailable is true by default for entries made by the deserializer or an initializer.
    /// Conversion from a plain value sets it false only for null, which a value type never is.
    /// </summary>
    public class RestSettingsEntry<T>
    {
        public T Value { get; set; }

        public bool IsAvailable { get; set; } = true;

        public static implicit operator RestSettingsEntry<T>(T val)
        {
            // For int, the sign is dropped, so -5 becomes 5; int.MinValue makes Math.Abs throw an
            // OverflowException.
            if (typeof(T) == typeof(int))
            {
                int temp = Convert.ToInt32(val);
                int abs = Math.Abs(temp);
                val = (T)Convert.ChangeType(abs, typeof(T));
            }

            return new RestSettingsEntry<T> { Value = val, IsAvailable = val != null };
        }

        public static implicit operator T(RestSettingsEntry<T> val)
        {
            // The same absolute-value step is written back into the entry's Value before it is
            // returned; a null entry throws here because its Value is read.
            if (typeof(T) == typeof(int))
            {
                int temp = Convert.ToInt32(val.Value);
                int abs = Math.Abs(temp);
                val.Value = (T)Convert.ChangeType(abs, typeof(T));
            }

            return val.Value;
        }
    }

    public class RestSettingsListEntry
    {
        public string DisplayValue { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// Converting a plain value leaves ServerMappingHelperValue null, so callers set it afterwards,
    /// as the RestRoomConfigEntry constructors do.
    /// </summary>
    public class RestSettingsTranslationEntry<T> : RestSettingsEntry<T>
    {
        public string ServerMappingHelperValue { get; set; }

        public static implicit operator RestSettingsTranslationEntry<T>(T val)
        {
            if (typeof(T) == typeof(int))
            {
                int temp = Convert.ToInt32(val);
                int abs = Math.Abs(temp);
                val = (T)Convert.ChangeType(abs, typeof(T));
            }

            return new RestSettingsTranslationEntry<T> { Value = val, IsAvailable = val != null };
        }

        public static implicit operator T(RestSettingsTranslationEntry<T> val)
        {
            if (typeof(T) == typeof(int))
            {
                int temp = Convert.ToInt32(val.Value);
                int abs = Math.Abs(temp);
                val.Value = (T)Convert.ChangeType(abs, typeof(T));
            }

            return val.Value;
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Yields entries lazily, one for each enum value that passes filter; any such value must
        /// be in the translation table, or the lookup throws KeyNotFoundException. Key and
        /// ServerMappingHelperValue both hold the enum name, which GetTimespanValue parses back.
        /// </summary>
        public static IEnumerable<RestSettingsDropDownEntry> CreateTimespanKindEntrys(Func<mdTimeSpanKind, bool> checkSelected, Func<mdTimeSpanKind, bool> filter)
        {
            Dictionary<mdTimeSpanKind, string> translation = new Dictionary<mdTimeSpanKind, string>()
            {
                { mdTimeSpanKind.undefinend, "devEntry Remove this" },
                { mdTimeSpanKind.Second, "Sekunde/n" },
                { mdTimeSpanKind.Minute, "Minute/n"},
                { mdTimeSpanKind.Hour, "Stunde/n" },
                { mdTimeSpanKind.FixedDate, "Datum" }
            };

            foreach (var val in Enum.GetValues<mdTimeSpanKind>())
            {
                if (filter(val))
                    yield return new RestSettingsDropDownEntry() { Key = val.ToString(), ServerMappingHelperValue = val.ToString(), Selected = checkSelected(val), Value = translation[val] };
            }
        }

        public static string GetCurrentDefaultLangCode(eTFullServerConfig config)
        {
            // Returns the code of the first language marked default, or null when no language is
            // marked default.
            return config.EnvConfig.ClientConfig.AllowedLanguages.Where(x => x.IsDefault).Select(x => x.LanguageCode).FirstOrDefault();
        }

        public static TimeSpan GetTimespanValue(int timeValue, IEnumerable<RestSettingsDropDownEntry> values)
        {
            // Uses the unit of the first selected entry. With none selected, the enum's default
            // value is passed on and counts as minutes unless it is Hour, Minute or Second.
            return GetTimespanValue(timeValue, values.Where(x => x.Selected).Select(x => Enum.Parse<mdTimeSpanKind>(x.ServerMappingHelperValue)).FirstOrDefault());
        }

        /// <summary>
        /// Units other than Hour, Minute and Second, such as FixedDate, fall back to minutes: (5,
        /// Hour) gives five hours, while (5, FixedDate) gives five minutes.
        /// </summary>
        public static TimeSpan GetTimespanValue(int time, mdTimeSpanKind kind)
        {
            if (kind == mdTimeSpanKind.Hour)
                return TimeSpan.FromHours(time);
            if (kind == mdTimeSpanKind.Minute)
                return TimeSpan.FromMinutes(time);
            if (kind == mdTimeSpanKind.Second)
                return TimeSpan.FromSeconds(time);
            return TimeSpan.FromMinutes(time);
        }

        /// <summary>
        /// Returns the largest unit that expresses the whole value exactly, counting days as hours. For
        /// example, 1h30m gives (90, Minute), and 90s gives (90, Second). Zero gives (0, Second).
        /// </summary>
        public static (int timeValue, mdTimeSpanKind timeKind) GetTimespanKindValue(TimeSpan timeSpan)
        {
            // The cast drops fractions of a second, so 90.7 s becomes 90. Negative values fail
            // both > 0 checks and always come back in seconds: -1 h gives (-3600, Second).
            var seconds = (int)timeSpan.TotalSeconds;
            var hours = seconds % 3600 == 0 ? seconds / 3600 : 0;
            var minutes = seconds % 60 == 0 ? seconds / 60 : 0;

            if (hours > 0)
                return (hours, mdTimeSpanKind.Hour);
            if (minutes > 0)
                return (minutes, mdTimeSpanKind.Minute);

            return (seconds, mdTimeSpanKind.Second);
        }

        public static string GetNextFreeTranslationKey(string prefix, Dictionary<string, Dictionary<string, string>> translationDic)
        {
            // Draws one 10-character string from the 62 letters and digits to build
            // md-prefix-suffix, and recurses for a fresh draw if that key already exists. The key
            // is not added to the dictionary, so the caller must add it before asking for another.
            Random rnd = new Random();
            var val = rnd.NextStrings("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz", (10, 10), 1).FirstOrDefault();
            var newKey = $"md-{prefix}-{val}";

            if (translationDic.ContainsKey(newKey))
                return GetNextFreeTranslationKey(prefix, translationDic);

            return newKey;
        }

        public static void AddOrUpdateKeysToDic(string sourceTranslationKey, Dictionary<string, string> sourceLanguageTranslation, Dictionary<string, Dictionary<string, string>> target)
        {
            foreach (var lat in sourceLanguageTranslation)
            {
                var langcode = lat.Key;
                var translation = lat.Value;
                // The target must already hold a table for every language code in the source, or
                // this indexer throws KeyNotFoundException; an existing translation under the key
                // is overwritten.
                var toTranslation = target[langcode];

                if (!toTranslation.ContainsKey(sourceTranslationKey))
                    toTranslation.Add(sourceTranslationKey, translation);
                else
                    toTranslation[sourceTranslationKey] = translation;
            }
        }

        public static bool CompareDic<TKey, TValue>(Dictionary<TKey, TValue> dict1, Dictionary<TKey, TValue> dict2)
        {
            // The reference check also covers both being null. After it, the dictionaries count as
            // equal when the counts match and every key of dict1 is found in dict2 with a value
            // equal by EqualityComparer<TValue>.Default.
            if (dict1 == dict2)
                return true;

            if (dict1 == null || dict2 == null)
                return false;

            if (dict1.Count != dict2.Count)
                return false;

            var valueComparer = EqualityComparer<TValue>.Default;

            foreach (var kvp in dict1)
            {
                if (!dict2.TryGetValue(kvp.Key, out var value2))
                    return false;
                if (!valueComparer.Equals(kvp.Value, value2))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Lazily yields count distinct strings, each with a length from min to max inclusive and
        /// characters picked from allowedChars. A string repeated within the same call is dropped,
        /// and count is raised again so another draw is made. The chars buffer is sized to max and
        /// reused for every string; with (10, 10), rnd.Next(10, 11) always gives length 10.
        /// </summary>
        static IEnumerable<string> NextStrings(this Random rnd, string allowedChars, (int min, int max) length, int count)
        {
            ISet<string> usedRandomStrings = new HashSet<string>();
            (int min, int max) = length;
            char[] chars = new char[max];
            int setLength = allowedChars.Length;

            while (count-- > 0)
            {
                int stringLength = rnd.Next(min, max + 1);

                for (int i = 0; i < stringLength; ++i)
                {
                    chars[i] = allowedChars[rnd.Next(setLength)];
                }
                string randomString = new string(chars, 0, stringLength);

                if (usedRandomStrings.Add(randomString))
                {
                    yield return randomString;
                }
                else
                {
                    count++;
                }
            }
        }
    }
}
