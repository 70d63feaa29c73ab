/*
 * Upgrades stored plugin and news settings files to newer schema versions, with one static class
 * per target version code. Each HandleUpgrade turns the already merged settings JObject into the
 * typed config. It then reads old-format keys from the raw file JObject, and for some targets from
 * other files near the settings folder, to fill in the newer structures. Finally it writes the
 * class's target code into SettingsVersionCode. The classes share no state, and each one handles
 * only its own step. The 20231113 step also deletes every settings.json under the parent folder
 * that carries a MedicalPracticeId key, after taking a practice id from them.
 */
using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Files;
using syriRia.eTerminalService.Configlayer.FileSystemConfigs.Model;
using syriRia.eTerminalService.ExternalAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace syriRia.eTerminalService.Configlayer.FileSystemConfigs.SettingsVersionConverter
{
    /// <summary>
    /// Migration to 20221209: builds the grouped room configuration from the flat AdhocRoom and
    /// RoomMappings entries of the raw file.
    /// </summary>
    internal static class DummyPluginConfigFile_20221209
    {
        /// <summary>
        /// Target code, stored as a string in SettingsVersionCode once the step finishes.
        /// </summary>
        public static int MirgrationTarget = 20221209;

        /// <summary>
        /// The merged state supplies all values that already fit DummyPluginConfigFile, while the
        /// old room keys are read only from the raw file state. defaultConfig and both version
        /// codes go unused here.
        /// </summary>
        public static BaseSettingsFile HandleUpgrade(JObject currentFileSettingsState, DummyPluginConfigFile defaultConfig, int currentSettingsVersionCode, int targetVersionCode, JObject currentMergedSettingsState)
        {
            var res = currentMergedSettingsState.ToObject<DummyPluginConfigFile>();

            // Runs after deserialization because it only fills RoomMappingConfig when the merged
            // state left it null.
            HandleRoomMigrations(currentFileSettingsState, res);

            res.SettingsVersionCode = MirgrationTarget.ToString();

            return res;
        }

        /// <summary>
        /// Does nothing unless RoomMappingConfig is still null and the raw file has both old keys,
        /// so configs already in the new shape keep what was deserialized.
        /// </summary>
        private static void HandleRoomMigrations(JObject currentFileSettingsState, DummyPluginConfigFile newConfig)
        {
            if (newConfig.RoomMappingConfig is null &&
                currentFileSettingsState.ContainsKey("AdhocRoom") && currentFileSettingsState.ContainsKey("RoomMappings"))
            {
                // These JSONPath filters use $.. and so search RoomMappings arrays at any depth.
                // The IsDefault entry supplies both default rooms, each room list takes entries
                // whose own ID is not an empty string, and a mapping is kept if any of its three
                // IDs is non-empty.
                var defaultRoomSurgeryToken = currentFileSettingsState.SelectTokens($"$..RoomMappings[?(@.IsDefault == true)]");
                var waitingRoomTokens = currentFileSettingsState.SelectTokens($"$..RoomMappings[?(@.WaitingRoomID != '')]");
                var surgeryRoomTokens = currentFileSettingsState.SelectTokens($"$..RoomMappings[?(@.SurgeryRoomID != '')]");
                var roomMappingTokens = currentFileSettingsState.SelectTokens($"$..RoomMappings[?(@.WaitingRoomID != '' || @.SurgeryRoomID != '' || @.PhysicianID != '')]");

                // If no entry has IsDefault true, FirstOrDefault gives null and all four
                // default-room fields become null. Room lists are de-duplicated by RoomID, but
                // mappings are not. For example, two mappings both using WaitingRoomID "W1" yield
                // one waiting room (taken from the first entry) but two RoomMappings entries, each
                // enabled with an empty ExaminationID.
                newConfig.RoomMappingConfig = new DummyRoomsConfig
                {
                    DefaultAdhocRoom = new DummyAdhocRoom
                    {
                        MessageIdentifier = (string?)currentFileSettingsState["AdhocRoom"]?["MessageIdentifier"],
                        SurgeryRoomName = (string?)currentFileSettingsState["AdhocRoom"]?["SurgeryRoomName"],
                        SurgeryRoomDescriptionTranslationKey = (string?)currentFileSettingsState["AdhocRoom"]?["SurgeryRoomDescriptionTranslationKey"],
                        WaitingRoomName = (string?)currentFileSettingsState["AdhocRoom"]?["WaitingRoomName"],
                        WaitingRoomDescriptionTranslationKey = (string?)currentFileSettingsState["AdhocRoom"]?["WaitingRoomDescriptionTranslationKey"],
                    },
                    DefaultSurgeryRoom = new DummyDefaultRoom
                    {
                        RoomName  = (string?)defaultRoomSurgeryToken.FirstOrDefault()?["SurgeryRoomName"],
                        RoomDescriptionTranslationKey  = (string?)defaultRoomSurgeryToken.FirstOrDefault()?["SurgeryRoomDescriptionTranslationKey"],
                    },
                    DefaultWaitingRoom = new DummyDefaultRoom
                    {
                        RoomName  = (string?)defaultRoomSurgeryToken.FirstOrDefault()?["WaitingRoomName"],
                        RoomDescriptionTranslationKey  = (string?)defaultRoomSurgeryToken.FirstOrDefault()?["WaitingRoomDescriptionTranslationKey"],
                    },
                    WaitingRooms = Enumerable.Select(waitingRoomTokens, x => new DummyRoom { RoomID = (string?)x?["WaitingRoomID"], RoomName = (string?)x?["WaitingRoomName"], RoomDescriptionTranslationKey = (string?)x?["WaitingRoomDescriptionTranslationKey"], }).DistinctBy(x => x.RoomID).ToList(),
                    SurgeryRooms = Enumerable.Select(surgeryRoomTokens, x => new DummyRoom { RoomID = (string?)x?["SurgeryRoomID"], RoomName = (string?)x?["SurgeryRoomName"], RoomDescriptionTranslationKey = (string?)x?["SurgeryRoomDescriptionTranslationKey"], }).DistinctBy(x => x.RoomID).ToList(),
                    RoomMappings = roomMappingTokens.Select(x => new DummyRoomMappingEntry
                    {
                        Enabled = true,

                        PhysicianID = (string?)x?["PhysicianID"],
                        SurgeryRoomID = (string?)x?["SurgeryRoomID"],
                        WaitingRoomID = (string?)x?["WaitingRoomID"],
                        ExaminationID = "",
                    }).ToList(),
                };
            }
        }


        /// <summary>
        /// Passing a null comparer makes the HashSet below use the default equality comparer for
        /// TKey.
        /// </summary>
        static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.DistinctBy(keySelector, comparer: default);
        }

        static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey>? comparer)
        {
            // Checked here, outside the iterator, so null arguments throw when DistinctBy is
            // called rather than on first enumeration.
            if (source == null) throw new ArgumentNullException("source");
            if (keySelector == null) throw new ArgumentNullException("keySelector");

            return Impl(source, keySelector, comparer);

            // Lazy: each enumeration starts with a fresh set and walks the source again.
            static IEnumerable<TSource> Impl(IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey>? comparer)
            {
                var set = new HashSet<TKey>(comparer);
                foreach (TSource element in source)
                {
                    // HashSet.Add returns false for a key already seen, so the first element per
                    // key wins and source order is kept. All elements with a null key collapse
                    // into one, because the set holds a single null.
                    if (set.Add(keySelector(element)))
                    {
                        yield return element;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Migration to 20230530: moves the initials login settings from the old InitialsSupportConfig
    /// and the client config's UIOptions into LoginConfig.
    /// </summary>
    internal static class DummyPluginConfigFile_20230530
    {
        public static int MirgrationTarget = 20230530;

        public static BaseSettingsFile HandleUpgrade(JObject currentFileSettingsState, DummyPluginConfigFile defaultConfig, int currentSettingsVersionCode, int targetVersionCode, string settingsFolderPath, JObject currentMergedSettingsState)
        {
            var res = currentMergedSettingsState.ToObject<DummyPluginConfigFile>();
            // The client config file must exist and parse as a JSON object, otherwise the
            // exception propagates out of HandleUpgrade.
            var oldClient = LoadOldClientConfigJObject(settingsFolderPath);
            HandleLoginMigrations(oldClient, defaultConfig, currentFileSettingsState, res);

            res.SettingsVersionCode = MirgrationTarget.ToString();

            return res;
        }

        /// <summary>
        /// The client file state comes first, the raw plugin file state third and the target config
        /// last.
        /// </summary>
        private static void HandleLoginMigrations(JObject currentFileClientSettingsState , DummyPluginConfigFile defaultConfig, JObject currentFileSettingsState, DummyPluginConfigFile newConfig)
        {
            // keep values that were forced before for QR and Birth
            // (as we don´t have correct markup for that case and this would break changes to current eTerminals unexpected)
            var allowQRCodeMode = defaultConfig.LoginConfig.AllowQRCodeMode;
            var allowInitialsMode = defaultConfig.LoginConfig.AllowInitialsMode;
            var initialsQRCodeConfig = defaultConfig.LoginConfig.QRCodeConfig;

            var usesBirthOnly = currentFileClientSettingsState.SelectToken("UIOptions.LoginUsesBirthOnly");
            var birthPickerDefaultDate = currentFileClientSettingsState.SelectToken("UIOptions.BirthPickerDefaultDate");
            // SelectTokens gives an empty sequence when the key is absent, so the Any check below
            // is what actually gates this migration.
            var initialsSupportConfig = currentFileSettingsState.SelectTokens($"InitialsSupportConfig");
            var initialsSupportExamples = currentFileSettingsState.SelectTokens($"InitialsSupportConfig.Examples[*]");
            // DisableHasAppointmentFlow is read here and inverted into AllowInitialsMode.
            var hasAppointmentFlowConfig = currentFileSettingsState.SelectToken("DisableHasAppointmentFlow");

            // Everything in this block depends on InitialsSupportConfig being present. Without it,
            // LoginConfig keeps whatever the merged state gave it.
            if (initialsSupportConfig != null && initialsSupportConfig.Any())
            {
                if (newConfig.LoginConfig == null)
                {
                    newConfig.LoginConfig = new DummyLoginConfigFile();  // this will hit only in unit-tests as default setter calls the ctor, but thats fine
                }
                // The non-nullable casts in this block require DisableHasAppointmentFlow, both
                // UIOptions values and the three count and flag keys to be present, because a
                // missing token cannot convert to bool, int or DateTime. For example,
                // DisableHasAppointmentFlow true gives AllowInitialsMode false.
                newConfig.LoginConfig.AllowInitialsMode = !(bool)hasAppointmentFlowConfig;
                newConfig.LoginConfig.AllowQRCodeMode = allowQRCodeMode;
                newConfig.LoginConfig.QRCodeConfig = initialsQRCodeConfig;
                newConfig.LoginConfig.InitialsConfig = new DummyInitialsUIConfig();
                // String fields come from the first InitialsSupportConfig match and become null
                // when their key is missing.
                newConfig.LoginConfig.InitialsConfig.AllowedInitialsRegex = (string?)initialsSupportConfig.FirstOrDefault()?["AllowedInitialsRegex"];
                newConfig.LoginConfig.InitialsConfig.BirthPickerDefaultDate = (DateTime)birthPickerDefaultDate;
                newConfig.LoginConfig.InitialsConfig.UsesBirthOnly = (bool)usesBirthOnly;
                // Copies the example strings in file order.
                newConfig.LoginConfig.InitialsConfig.Examples = initialsSupportExamples.Select(x => x.Value<string>()).ToList();
                newConfig.LoginConfig.InitialsConfig.InitialsHelpHeaderTranslationKey = (string?)initialsSupportConfig.FirstOrDefault()?["InitialsHelpHeaderTranslationKey"];
                newConfig.LoginConfig.InitialsConfig.SupportedInitialsCount = (int)initialsSupportConfig.FirstOrDefault()?["SupportedInitialsCount"];
                newConfig.LoginConfig.InitialsConfig.UseInitialsLoginMultiBox = (bool)initialsSupportConfig.FirstOrDefault()?["UseInitialsLoginMultiBox"];
                newConfig.LoginConfig.InitialsConfig.UseInitialsLoginSingleBox = (bool)initialsSupportConfig.FirstOrDefault()?["UseInitialsLoginSingleBox"];
            }
        }

        /// <summary>
        /// A new DummyClientConfigFile is created only to get its FileName. The file is then read
        /// from the same settings folder and parsed as an object.
        /// </summary>
        private static JObject LoadOldClientConfigJObject(string settingsFolderPath)
        {
            var newConfig = new DummyClientConfigFile();
            string path = Path.Combine(settingsFolderPath, newConfig.FileName);
            var oldFileContent = File.ReadAllText(path);
            return JObject.Parse(oldFileContent);
        }
    }

    /// <summary>
    /// Migration of the news config to 20230714: rebuilds PraxisNews from the raw file and then
    /// appends media entries from the defaults.
    /// </summary>
    internal static class DummyNewsConfigFile_20230714
    {
        public static int MirgrationTarget = 20230714;

        public static BaseSettingsFile HandleUpgrade(JObject currentFileSettingsState, DummyNewsConfigFile defaultConfig, int currentSettingsVersionCode, int targetVersionCode, string settingsFolderPath, JObject currentMergedSettingsState)
        {
            var res = currentMergedSettingsState.ToObject<DummyNewsConfigFile>();

            var newsTokens = currentFileSettingsState.SelectTokens($"$..PraxisNews[*]");
            // Clears whatever the merged state deserialized into PraxisNews, so the list ends up
            // holding only entries rebuilt from the raw file plus default media entries.
            res.PraxisNews.Clear();

            foreach (var news in newsTokens)
            {
                // Example: a raw entry with two topics of three news items each becomes one entry
                // whose Topics has 2 items, each with a News list of 3. A missing Topics or News
                // array gives an empty list.
                res.PraxisNews.Add(new DummyPraxisNewsEntry
                {
                    NewsDate = (DateTime?)news?["NewsDate"],
                    NewsHeaderTranslationKey = (string?)news?["NewsHeaderTranslationKey"],
                    NewsHexColorCode = (string?)news?["NewsHexColorCode"],
                    Topics = news != null ? news.SelectTokens("Topics[*]").Select(topic => new DummyTopicNewsEntry
                    {
                        NewsTopicTranslationKey = (string?)topic?["NewsTopicTranslationKey"],
                        News = topic != null ? topic.SelectTokens("News[*]").Select(news => new DummyNewsEntry
                        {
                            Icon = (string?)news?["Icon"],
                            TopicTranslationKey = (string?)news?["TopicTranslationKey"],
                            NewsTranslationKey = (string?)news?["NewsTranslationKey"],
                        }).ToList() : null,
                    }).ToList() : null,
                });
            }

            // add media entries from default config
            foreach (var extraTypeNews in defaultConfig.PraxisNews.Where(x => x.GetType() == typeof(DummyPraxisNewsMediaEntry)))
            {
                // Only entries whose runtime type is exactly DummyPraxisNewsMediaEntry are added,
                // not subclasses, and they are appended after all entries from the file.
                res.PraxisNews.Add(extraTypeNews);
            }

            res.SettingsVersionCode = MirgrationTarget.ToString();

            return res;
        }
    }

    /// <summary>
    /// Plugin migration to 20230714: splits the single FontSizeModifier into left and right panel
    /// values.
    /// </summary>
    internal static class DummyPluginConfigFile_20230714
    {
        public static int MirgrationTarget = 20230714;

        public static BaseSettingsFile HandleUpgrade(JObject currentFileSettingsState, DummyPluginConfigFile defaultConfig, int currentSettingsVersionCode, int targetVersionCode, string settingsFolderPath, JObject currentMergedSettingsState)
        {
            var res = currentMergedSettingsState.ToObject<DummyPluginConfigFile>();

            var tokenFontSize = currentFileSettingsState.SelectToken("UIWaitingRoomOptions.FontSizeModifier");

            res.UIWaitingRoomOptions.MaxMediaDisplayEntryBeforeAutoReset = defaultConfig.UIWaitingRoomOptions.MaxMediaDisplayEntryBeforeAutoReset;  // was added later on, need to use default value when upgrading old settings
            // The old FontSizeModifier key must be present for this cast to succeed. For example,
            // a value of 1.2 sets both panels to 1.2.
            res.UIWaitingRoomOptions.LeftPanel_FontSizeModifier = (double)tokenFontSize;
            res.UIWaitingRoomOptions.RightPanel_FontSizeModifier = (double)tokenFontSize;

            res.SettingsVersionCode = MirgrationTarget.ToString();

            return res;
        }
    }

    /// <summary>
    /// Migration to 20231113: sets the practice id in InternalModulesConfig and removes the
    /// settings.json files it was found in.
    /// </summary>
    internal static class DummyPluginConfigFile_20231113
    {
        public static int MirgrationTarget = 20231113;

        public static BaseSettingsFile HandleUpgrade(JObject currentFileSettingsState, DummyPluginConfigFile defaultConfig, int currentSettingsVersionCode, int targetVersionCode, string settingsFolderPath, JObject currentMergedSettingsState)
        {
            var res = currentMergedSettingsState.ToObject<DummyPluginConfigFile>();

            // Runs before the deletion loop, so the id is read from files that are then removed.
            var detectedMedicalPracticeId = TryDetectMedicalPracticeId(settingsFolderPath);

            // was added later on, needs to be set when upgrading old settings
            res.InternalModulesConfig = new DummyInternalModuleOptions
            {
                MedicalPracticeId = detectedMedicalPracticeId,
            };

            // cleanup old config files
            var cleanupFiles = GetPossibleConfigs(settingsFolderPath);
            // GetPossibleConfigs is lazy and reads each file again here, after
            // TryDetectMedicalPracticeId has already read them.
            foreach (var cfgFile in cleanupFiles)
            {
                // Each delete is tried on its own, so a file that cannot be removed neither stops
                // the others nor fails the upgrade.
                try
                {
                    File.Delete(cfgFile);
                }
                catch
                {
                }
            }

            res.SettingsVersionCode = MirgrationTarget.ToString();

            return res;
        }

        /// <summary>
        /// Returns the first MedicalPracticeId that is non-empty and differs from the placeholder
        /// text, or the placeholder if no file has one. Example: if file A holds the placeholder
        /// and file B holds "123", the result is "123".
        /// </summary>
        private static string TryDetectMedicalPracticeId(string settingsDir)
        {
            var dummyVal = "enter your id here";
            var possibleConfigs = GetPossibleConfigs(settingsDir);
            // The break stops the lazy scan as soon as an id is found, so later files are not
            // read.
            foreach (var cfg in possibleConfigs)
            {
                try
                {
                    // Any failure reading or parsing a single file is caught, and the scan moves
                    // on to the next file.
                    var json = File.ReadAllText(cfg);
                    var jObj = JsonConvert.DeserializeObject(json) as JObject;

                    var id = jObj != null && jObj.ContainsKey("MedicalPracticeId") ? (string)jObj["MedicalPracticeId"] : null;

                    if (!String.IsNullOrEmpty(id) && id != dummyVal)
                    {
                        dummyVal = id;
                        break;
                    }
                }
                catch
                {
                }
            }
            return dummyVal;
        }

        /// <summary>
        /// Lists settings.json files at any depth under the parent of the settings folder.
        /// </summary>
        private static IEnumerable<string> GetPossibleConfigs(string settingsDir)
        {
            // Appending ".." and a separator points one level above the settings folder.
            var settingsFP = System.IO.Path.Combine(settingsDir, $"..{Path.DirectorySeparatorChar}");    // go root stats settings folder
            settingsFP = Utility.ConvertToAbsolutePathIf(settingsFP);

            // Because this is an iterator, the directory is listed only when the caller starts
            // enumerating, and it is listed again on each enumeration.
            var possibleStatsSettings = Directory.GetFiles(settingsFP, "settings.json", SearchOption.AllDirectories);
            foreach (var possibleConfig in possibleStatsSettings)
            {
                JObject? jObj = null;
                try
                {
                    var settingsString = File.ReadAllText(possibleConfig);
                    // If reading or parsing fails, jObj stays null and the file is skipped by the
                    // check below.
                    jObj = JsonConvert.DeserializeObject<JObject>(settingsString);
                }
                catch
                {
                }
                // Only files that parse to a JSON object containing a MedicalPracticeId key are
                // yielded. A file that cannot be read or does not parse to a JSON object is skipped.
                if (jObj != null && jObj.ContainsKey("MedicalPracticeId"))
                    yield return possibleConfig;
            }
        }
    }
}
