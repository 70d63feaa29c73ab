/*
 * Converts the practice-news part of the server configuration to and from an editable REST page.
 * OnFillPropertysByDTO reads the allowed languages and the news entries from the config, turning
 * each entry into a REST entry and looking up its translation keys through getTranslations.
 * OnFillPropertysByRestDTO restores both properties from JSON posted by the editor.
 * OnApplyNewSettings then gives a translation key to any entry, topic or news item that has none,
 * writes the edited translations into NewsConfig.Languages, and replaces PraxisNews in the target
 * config with converted entries. Both directions dispatch on the NewsType string, and an unknown
 * type throws NotImplementedException.
 */
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.Core.Model.Settings;
using static syriRia.eTerminalService.Datalayer.DataLayerManagerService;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels.EditorPages
{
    public class RestPraxisNewsEditorPage : RestBaseEditorPage
    {
        /// <summary>
        /// Each allowed language, with its display name taken from the default language's UI texts;
        /// OnApplyNewSettings never writes this back.
        /// </summary>
        public RestSettingsEntry<List<RestAvailableLanguages>> AvailableLanguages { get; set; }
        /// <summary>
        /// Entries are either RestAdminNewsPageEntry (topic news) or RestAdminMediaNewsPageEntry,
        /// told apart by NewsType.
        /// </summary>
        public RestSettingsEntry<List<RestAdminNewsBasePageEntry>> PraxisNews { get; set; }

        public RestPraxisNewsEditorPage(eTFullServerConfig? serverConfig,
                                        string configStateID,
                                        Func<string, IDictionary<string, string>> getTranslations,
                                        eTPluginInfos eTPluginMetaInfos) : base(serverConfig, configStateID, getTranslations, eTPluginMetaInfos)
        {
        }
        public RestPraxisNewsEditorPage(string jsonConfig) : base(jsonConfig)
        {
        }
        /// <summary>
        /// Newtonsoft uses this public parameterless constructor when OnFillPropertysByRestDTO
        /// deserializes a page.
        /// </summary>
        public RestPraxisNewsEditorPage() : base()
        {
        }

        #region OverrideMethods

        public override void OnFillPropertysByDTO(eTFullServerConfig config, Func<string, IDictionary<string, string>> getTranslations, eTPluginInfos eTPluginMetaInfos)
        {
            // Every language's display name is looked up in the default language's dictionary, so
            // with de as default and de and en allowed, the en entry shows its German name.
            var defaultLang = Utility.GetCurrentDefaultLangCode(config);

            AvailableLanguages = config.EnvConfig.ClientConfig.AllowedLanguages.Select(x => new RestAvailableLanguages
            {
                IsDefault = x.IsDefault,
                LanguageCode = x.LanguageCode,
                DisplayValue = config.EnvConfig.ClientConfig.DynamicUILanguages[defaultLang][x.TranslationKey]
            }).ToList();

            // Each config entry goes through the NewsType dispatch, so one entry of an unknown
            // type makes the whole fill throw.
            PraxisNews = config.EnvConfig.NewsConfig.PraxisNews.Select(x => this.ConvertFrom(x, getTranslations)).ToList();
        }

        public override void OnApplyNewSettings(eTUIConfigState? state, eTFullServerConfig? targetConfigInstance)
        {
            // Keys are assigned on the REST entries in place before conversion, so
            // ConvertFromRestToDTO copies the newly assigned keys into the config.
            foreach (RestAdminNewsBasePageEntry item in this.PraxisNews.Value)
            {
                // Entries newly created in the editor arrive without a key; Utility picks one with
                // this prefix, checked against NewsConfig.Languages.
                if (string.IsNullOrEmpty(item.ServerMappingHelperValue_InfoBoxTranslationKey))
                {
                    item.ServerMappingHelperValue_InfoBoxTranslationKey = Utility.GetNextFreeTranslationKey("md-p-news-", targetConfigInstance.EnvConfig.NewsConfig.Languages);
                }
                // Runs for new and existing keys alike, so edited translations overwrite the
                // stored texts under the same key.
                Utility.AddOrUpdateKeysToDic(item.ServerMappingHelperValue_InfoBoxTranslationKey, item.InfoBoxTranslations,
                                                  targetConfigInstance.EnvConfig.NewsConfig.Languages);

                // Only topic news has nested topics and news items; media entries carry just their
                // info box translations.
                if (item.NewsType == "RestAdminNewsPageEntry")
                {
                    RestAdminNewsPageEntry? topicEntry = item as RestAdminNewsPageEntry;

                    // Each nesting level uses its own prefix: header, topic group, topic title and
                    // news text.
                    foreach (var topicItem in topicEntry.Topics)
                    {
                        if (string.IsNullOrEmpty(topicItem.ServerMappingHelperValue_TopicGroupTranslationKey))
                        {
                            topicItem.ServerMappingHelperValue_TopicGroupTranslationKey = Utility.GetNextFreeTranslationKey("md-p-news-h-", targetConfigInstance.EnvConfig.NewsConfig.Languages);
                        }
                        Utility.AddOrUpdateKeysToDic(topicItem.ServerMappingHelperValue_TopicGroupTranslationKey, topicItem.TopicGroupTranslations,
                                                     targetConfigInstance.EnvConfig.NewsConfig.Languages);

                        foreach (var news in topicItem.News)
                        {
                            // Topic title and news text get separate keys, so each can be
                            // translated on its own.
                            if (string.IsNullOrEmpty(news.ServerMappingHelperValue_TopicTranslationKey))
                            {
                                news.ServerMappingHelperValue_TopicTranslationKey = Utility.GetNextFreeTranslationKey("md-p-news-h-t-", targetConfigInstance.EnvConfig.NewsConfig.Languages);
                            }
                            if (string.IsNullOrEmpty(news.ServerMappingHelperValue_NewsTranslationKey))
                            {
                                news.ServerMappingHelperValue_NewsTranslationKey = Utility.GetNextFreeTranslationKey("md-p-news-h-n-", targetConfigInstance.EnvConfig.NewsConfig.Languages);
                            }
                            Utility.AddOrUpdateKeysToDic(news.ServerMappingHelperValue_TopicTranslationKey, news.TopicTranslations,
                                                     targetConfigInstance.EnvConfig.NewsConfig.Languages);
                            Utility.AddOrUpdateKeysToDic(news.ServerMappingHelperValue_NewsTranslationKey, news.NewsTranslations,
                                                     targetConfigInstance.EnvConfig.NewsConfig.Languages);
                        }
                    }
                }
            }

            // APPLY!
            targetConfigInstance.EnvConfig.NewsConfig.PraxisNews = this.PraxisNews.Value.Select(x => this.ConvertFromRestToDTO(x, state.EnvironmentID)).ToList();
        }

        public override void OnFillPropertysByRestDTO(string jsonConfig)
        {
            // A whole page is deserialized, but only the two news properties are copied onto this
            // instance.
            var instance = Newtonsoft.Json.JsonConvert.DeserializeObject<RestPraxisNewsEditorPage>(jsonConfig);

            this.AvailableLanguages = instance.AvailableLanguages;
            this.PraxisNews = instance.PraxisNews;
        }

        /// <summary>
        /// Dispatch uses the config-side NewsType names, which differ from the REST-side names used
        /// in ConvertFromRestToDTO.
        /// </summary>
        private RestAdminNewsBasePageEntry ConvertFrom(eTNewsConfigFileBasePraxisNewsEntry nEntry, Func<string, IDictionary<string, string>> getTranslations)
        {
            switch (nEntry.NewsType)
            {
                case "eTNewsConfigFilePraxisNewsEntry":
                    return this.ConvertFrom(nEntry as eTNewsConfigFilePraxisNewsEntry, getTranslations);
                case "eTNewsConfigFilePraxisMediaNewsEntry":
                    return this.ConvertFrom(nEntry as eTNewsConfigFilePraxisMediaNewsEntry, getTranslations);
                default:
                    throw new NotImplementedException("RestAdminNewsBasePageEntry ConvertFrom(eTNewsConfigFileBasePraxisNewsEntry nEntry) missing imp: " + nEntry.NewsType);
            };
        }
        private RestAdminNewsBasePageEntry ConvertFrom(eTNewsConfigFilePraxisNewsEntry nEntry, Func<string, IDictionary<string, string>> getTranslations)
        {
            RestAdminNewsPageEntry entry = new RestAdminNewsPageEntry();
            entry.InfoBoxDate = nEntry.NewsDate;
            entry.InfoBoxBackgroundColor = nEntry.NewsHexColorCode;
            entry.ServerMappingHelperValue_InfoBoxTranslationKey = nEntry.NewsHeaderTranslationKey;
            // ToDictionary makes a new dictionary, so edits in the editor do not change the one
            // returned by getTranslations.
            entry.InfoBoxTranslations = getTranslations(nEntry.NewsHeaderTranslationKey).ToDictionary(x => x.Key, x => x.Value);
            // Rebuilds the topic tree, fetching translations for the topic group key and for both
            // keys of every news item.
            entry.Topics = nEntry.Topics.Select(t => new RestAdminNewsTopicEntry()
            {
                ServerMappingHelperValue_TopicGroupTranslationKey = t.NewsTopicTranslationKey,
                TopicGroupTranslations = getTranslations(t.NewsTopicTranslationKey).ToDictionary(x => x.Key, x => x.Value),
                News = t.News.Select(n => new RestAdminNewsEntry()
                {
                    ServerMappingHelperValue_TopicTranslationKey = n.TopicTranslationKey,
                    ServerMappingHelperValue_NewsTranslationKey = n.NewsTranslationKey,
                    TopicTranslations = getTranslations(n.TopicTranslationKey).ToDictionary(x => x.Key, x => x.Value),
                    NewsTranslations = getTranslations(n.NewsTranslationKey).ToDictionary(x => x.Key, x => x.Value)
                }).ToList()
            }).ToList();
            return entry;
        }
        private RestAdminNewsBasePageEntry ConvertFrom(eTNewsConfigFilePraxisMediaNewsEntry nEntry, Func<string, IDictionary<string, string>> getTranslations)
        {
            RestAdminMediaNewsPageEntry entry = new RestAdminMediaNewsPageEntry();
            entry.InfoBoxDate = nEntry.NewsDate;
            entry.InfoBoxBackgroundColor = nEntry.NewsHexColorCode;
            entry.ServerMappingHelperValue_InfoBoxTranslationKey = nEntry.NewsHeaderTranslationKey;
            entry.InfoBoxTranslations = getTranslations(nEntry.NewsHeaderTranslationKey).ToDictionary(x => x.Key, x => x.Value);
            entry.ShowMediaAsFullscreen = nEntry.ShowMediaAsFullscreen;
            entry.MediaBackgroundColorCode = nEntry.MediaBackgroundColorCode;
            // MediaFileIdent and MediaFilePath both receive the stored path; because MediaFilePath
            // is then non-empty, the lookup by media ident is skipped when such an entry is
            // applied unchanged.
            entry.MediaFileIdent = nEntry.MediaFilePath;
            entry.MediaFilePath = nEntry.MediaFilePath;
            entry.MediaRestAPIUrl = nEntry.MediaRestAPIURL;
            return entry;
        }

        /// <summary>
        /// envID is passed only to the media branch, where it is needed for path lookup and URL
        /// building.
        /// </summary>
        private eTNewsConfigFileBasePraxisNewsEntry ConvertFromRestToDTO(RestAdminNewsBasePageEntry rEntry, string envID)
        {
            switch (rEntry.NewsType)
            {
                case "RestAdminNewsPageEntry":
                    return this.ConvertFromRestToDTO(rEntry as RestAdminNewsPageEntry);
                case "RestAdminMediaNewsPageEntry":
                    return this.ConvertFromRestToDTO(envID, rEntry as RestAdminMediaNewsPageEntry);
                default:
                    throw new NotImplementedException("RestAdminNewsBasePageEntry ConvertFrom(eTNewsConfigFileBasePraxisNewsEntry nEntry) missing imp: " + rEntry.NewsType);
            };
        }
        private eTNewsConfigFileBasePraxisNewsEntry ConvertFromRestToDTO(RestAdminNewsPageEntry rEntry)
        {
            // An empty colour is replaced on the REST entry itself, so the default also shows up
            // in this page's data after applying.
            if (string.IsNullOrEmpty(rEntry.InfoBoxBackgroundColor))
            {
                rEntry.InfoBoxBackgroundColor = "#2EA9D1"; // => default
            }

            eTNewsConfigFilePraxisNewsEntry newsEntry = new eTNewsConfigFilePraxisNewsEntry();
            newsEntry.NewsDate = rEntry.InfoBoxDate;
            newsEntry.NewsHeaderTranslationKey = rEntry.ServerMappingHelperValue_InfoBoxTranslationKey;
            newsEntry.NewsHexColorCode = rEntry.InfoBoxBackgroundColor;
            // Only keys are copied here; the texts were already written to NewsConfig.Languages in
            // OnApplyNewSettings.
            newsEntry.Topics = rEntry.Topics.Select(t => new eTNewsConfigFileTopicNewsEntry()
            {
                NewsTopicTranslationKey = t.ServerMappingHelperValue_TopicGroupTranslationKey,
                News = t.News.Select(n => new eTNewsConfigFileNewsEntry()
                {
                    Icon = "icon-info",
                    TopicTranslationKey = n.ServerMappingHelperValue_TopicTranslationKey,
                    NewsTranslationKey = n.ServerMappingHelperValue_NewsTranslationKey
                })
            });

            return newsEntry;
        }
        private eTNewsConfigFileBasePraxisNewsEntry ConvertFromRestToDTO(string envID, RestAdminMediaNewsPageEntry rEntry)
        {
            if (string.IsNullOrEmpty(rEntry.InfoBoxBackgroundColor))
            {
                rEntry.InfoBoxBackgroundColor = "#2EA9D1"; // => default
            }
            // The departments data layer comes from the application's service provider and is used
            // only for the media ident lookup.
            IDepartmentsConfigDataLayer departmentsConfigLayer = AppContextService._ServiceProvider.GetService<IDepartmentsConfigDataLayer>();

            string resolvedFilePath = null;
            // Lookup runs only when an ident is given, it is not an existing file and no explicit
            // path was sent; e.g. ident "abc" with an empty path is resolved through the
            // MediaStore directory of this environment.
            if (!string.IsNullOrEmpty(rEntry.MediaFileIdent) && !File.Exists(rEntry.MediaFileIdent) && string.IsNullOrEmpty(rEntry.MediaFilePath))
            {
                resolvedFilePath = RestUtility.TryGetFilePathFromMediaIdent(departmentsConfigLayer, eTTargetDirectory.MediaStore, envID, rEntry.MediaFileIdent);
            }
            // If the lookup is skipped or returns null, the posted MediaFilePath is used, even
            // when it is empty.
            var mediaFilePath = resolvedFilePath ?? rEntry.MediaFilePath;

            eTNewsConfigFilePraxisMediaNewsEntry newsEntry = new eTNewsConfigFilePraxisMediaNewsEntry();
            newsEntry.NewsDate = rEntry.InfoBoxDate;
            newsEntry.NewsHeaderTranslationKey = rEntry.ServerMappingHelperValue_InfoBoxTranslationKey;
            newsEntry.NewsHexColorCode = rEntry.InfoBoxBackgroundColor;
            newsEntry.ShowMediaAsFullscreen = rEntry.ShowMediaAsFullscreen;
            newsEntry.MediaBackgroundColorCode = rEntry.MediaBackgroundColorCode;
            newsEntry.MediaFilePath = mediaFilePath;
            // The REST URL is always rebuilt from the final file path rather than taken from the
            // posted MediaRestAPIUrl.
            newsEntry.MediaRestAPIURL = eTerminalService.RestAPI.Controllers.MediaCenterController.GetRelativMediaLinkFromAbsoluteFilePath(envID, mediaFilePath);

            return newsEntry;
        }

        #endregion
    }
}
