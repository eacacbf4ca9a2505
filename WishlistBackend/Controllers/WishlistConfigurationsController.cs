/*
 * Serves UI translation tables under api/configurations. One action returns the table for the
 * language held in application settings, and the other returns the table for a language given in
 * the query string. Each table is a JSON object built from the project's Properties.Resources for
 * a fixed culture. The constructor registers one entry per supported language in a
 * TranslationsMatcher, pairing a predicate on the upper-cased language code with a method that
 * builds the table. The actions upper-case their input and ask the matcher for a string, and any
 * failure becomes an INTERNAL_SERVER_ERROR RestAPIResult carrying the exception message.
 */
using ElriVel.Helpers;
using ElriVelModels.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Resources;

namespace ElriVel.Controllers
{
    [Route("api/configurations")]
    [ApiController]
    public class WishlistConfigurationsController : ControllerBase
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration configuration = null;
        private readonly Microsoft.Extensions.Logging.ILogger<WishlistConfigurationsController> logger = null;
        /// <summary>
        /// Created per controller instance; because ASP.NET Core creates a controller for each
        /// request, the matcher and its registrations are rebuilt, and the log lines below written,
        /// on every call.
        /// </summary>
        private readonly TranslationsMatcher translationsMatcher = new TranslationsMatcher();

        public WishlistConfigurationsController(Microsoft.Extensions.Configuration.IConfiguration configuration,
            Microsoft.Extensions.Logging.ILogger<WishlistConfigurationsController> logger)
        {
            this.configuration = configuration;
            this.logger = logger;


            logger.LogInformation("Adding EN translation..");
            // The predicates compare against upper-case codes only, which is why both actions call
            // ToUpper before matching; a caller's "en" becomes "EN" and matches here.
            translationsMatcher.AddTranslation((language) => language == "EN", getEnglishTranslations);

            logger.LogInformation("Adding IT translation..");
            translationsMatcher.AddTranslation((language) => language == "IT", getItalianTranslations);
        }

        [Route("getDefaultTranslation")]
        [HttpGet]
        public IActionResult GetDefaultTranslation()
        {
            try
            {
                logger.LogInformation("Trying to translate..");
                // The language comes from the static SettingsApplication.Settings rather than from
                // the request; a null value there throws on ToUpper and ends in the generic catch.
                string translation = translationsMatcher.Translate(SettingsApplication.Settings.Language.ToUpper());
                // Both null and empty count as no match here, whereas GetTranslation only rejects
                // null.
                if (string.IsNullOrEmpty(translation))
                {
                    throw new Exception("Language not in system!");
                }


                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = translation,
                        ResultCode = ResultCodes.OK,
                        ResultMessage = "OK"
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.OK

                };
            }
            catch (ArgumentException aEx)
            { 
                // Produces exactly the same body and status as the generic catch below.
                logger.LogInformation(aEx.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = aEx.Message
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR

                };
            }
            catch (Exception ex)
            {
                logger.LogInformation(ex.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = ex.Message
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR

                };
            }
        }


        [Route("getTranslation")]
        [HttpGet]
        public IActionResult GetTranslation(string language)
        {
            try
            {
                logger.LogInformation("Trying to translate..");

                // A missing language query parameter binds as null, so ToUpper throws and the
                // catch below answers INTERNAL_SERVER_ERROR.
                string translation = translationsMatcher.Translate(language.ToUpper());
                // Only null is rejected here; an empty string from the matcher would be returned
                // as Data with OK.
                if (translation == null)
                {
                    throw new Exception("Language not in system!");
                }


                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = translation,
                        ResultCode = ResultCodes.OK,
                        ResultMessage = "OK"
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.OK

                };
            }
            catch (Exception ex)
            {
                logger.LogInformation(ex.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = ex.Message
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR

                };
            }
        }

        #region Translations

        /// <summary>
        /// Builds the English table by copying every entry of the en-US resource set into a
        /// dictionary and serializing it as a JSON object mapping key to value; for example, a
        /// single entry K with value V yields {"K":"V"}. Passing true for tryParents lets the
        /// lookup fall back to parent and neutral resources when no en-US satellite exists. An
        /// empty set throws, and the calling action turns that into INTERNAL_SERVER_ERROR.
        /// </summary>
        private string getEnglishTranslations()
        {
            Dictionary<string, string> translations = new Dictionary<string, string>();

            ResourceManager ResManager = new ResourceManager(typeof(Properties.Resources));
            ResourceSet resourceSet = ResManager.GetResourceSet(new CultureInfo("en-US"), true, true);


            foreach (DictionaryEntry entry in resourceSet)
            {
                // Non-string resources are stored as their ToString() text.
                translations.Add(entry.Key.ToString(), entry.Value.ToString());
            }
            if (translations.Count > 0)
            {
                return JsonConvert.SerializeObject(translations);
            }
            throw new Exception("Resource set is null.");
        }

        /// <summary>
        /// Follows the same steps as getEnglishTranslations with the it-IT culture; keep the two in
        /// step when changing how tables are built.
        /// </summary>
        private string getItalianTranslations()
        {
            Dictionary<string, string> translations = new Dictionary<string, string>();

            ResourceManager ResManager = new ResourceManager(typeof(Properties.Resources));
            ResourceSet resourceSet = ResManager.GetResourceSet(new CultureInfo("it-IT"), true, true);


            foreach (DictionaryEntry entry in resourceSet)
            {
                translations.Add(entry.Key.ToString(), entry.Value.ToString());
            }
            if (translations.Count > 0)
            {
                return JsonConvert.SerializeObject(translations);
            }
            throw new Exception("Resource set is null.");
        }

        #endregion


    }
}
