using System.Collections.Generic;

namespace syriRia.eTerminalService.Configlayer
{
    /// <summary>
    /// Merges translation dictionaries: language code -> (translation key -> text).
    /// </summary>
    public static class ConfigUtility
    {
        /// <summary>
        /// Adds the texts of source whose key the target's language doesn't hold yet; a text already in the target stays.
        /// </summary>
        public static void AddMissingKeysToDic(Dictionary<string, Dictionary<string, string>> source, Dictionary<string, Dictionary<string, string>> target)
        {
            Merge(source, target, false);
        }

        /// <summary>
        /// Adds the texts of source to target, replacing a text the target holds under the same language and key.
        /// </summary>
        public static void AddOrUpdateKeysInDic(Dictionary<string, Dictionary<string, string>> source, Dictionary<string, Dictionary<string, string>> target)
        {
            Merge(source, target, true);
        }

        private static void Merge(Dictionary<string, Dictionary<string, string>> source, Dictionary<string, Dictionary<string, string>> target, bool overwrite)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (var language in source)
            {
                if (!target.TryGetValue(language.Key, out var targetTexts))
                {
                    targetTexts = new Dictionary<string, string>();
                    target[language.Key] = targetTexts;
                }
                if (language.Value == null)
                {
                    continue;
                }
                foreach (var text in language.Value)
                {
                    if (overwrite || !targetTexts.ContainsKey(text.Key))
                    {
                        targetTexts[text.Key] = text.Value;
                    }
                }
            }
        }
    }
}
