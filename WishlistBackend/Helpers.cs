/*
 * Shared helpers for the controllers: reading an enum's Description text, sending GET and POST
 * requests that return the response body as a string, and choosing a translation by language.
 * RestAPIHelper opens a new HttpClient for each call and disposes it once the body is read.
 * TranslationsMatcher keeps an ordered set of qualifier and producer delegates and returns the
 * output of the first one that accepts the language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElriVelModels;
using ElriVelModels.Enums;
using System.Net.Http;
using ElriVel.Properties;
using System.Threading.Tasks;

namespace ElriVel
{
    namespace Helpers
    {
        public static class HTTPContentTypesExtensions
        {
            public static string GetDescriptionString(this HTTPContentTypes contentTypes)
            {
                // Looks up the enum member's field by name and reads its DescriptionAttribute, the
                // text the controllers use as ContentType.
                var attributes = (DescriptionAttribute[])contentTypes.GetType().GetField(contentTypes.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

                // A member without a Description yields an empty string instead of throwing.
                if (attributes.Length == 0) return String.Empty;

                return attributes[0].Description;
            }
        }

        public class RestAPIHelper
        {
            public static async Task<string> GetFromURIAsync(string url)
            {
                if (string.IsNullOrEmpty(url)) throw new ArgumentNullException(Resources.ApiURLCannotBeNull);

                using var client = new HttpClient();
                // Allows up to ten minutes before the request is cancelled with an exception.
                client.Timeout = TimeSpan.FromMinutes(10);
                // No status check is made, so error responses return their body just like
                // successful ones.
                using var response = await client.GetAsync(url);
                return response.Content.ReadAsStringAsync().Result;
            }

            public static async Task<string> PostDataAsync(StringContent dataToSend, string uri)
            {
                if (dataToSend == null) throw new ArgumentNullException(Resources.MissingDataToSend);
                if (string.IsNullOrEmpty(uri)) throw new ArgumentNullException("Api url cannot be null!");

                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromMinutes(10);
                using var response = await client.PostAsync(uri, dataToSend);
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        public class TranslationsMatcher
        {
            public delegate string GetTranslation();

            /// <summary>
            /// Dictionary.Add throws if the same qualifier delegate instance is added twice.
            /// </summary>
            public void AddTranslation(Func<string, bool> translationQualifier, GetTranslation getTranslation)
            {
                translationMatcher.Add(translationQualifier, getTranslation);
            }

            public string Translate(string language)
            {
                // Qualifiers are tried in dictionary enumeration order and the first one returning
                // true wins.
                foreach (var (translationQualifier, getTranslation) in translationMatcher)
                {
                    if (translationQualifier(language))
                    {
                        return getTranslation();
                    }
                }

                // An empty matcher cannot fall back and throws ArgumentException.
                if (translationMatcher.Count == 0)
                {
                    throw new ArgumentException("Could not get translations.");
                }

                // When no qualifier accepts the language, the first enumerated entry serves as the
                // default translation.
                var (_, get) = translationMatcher.First();
                return get();
            }

            public Dictionary<Func<string, bool>, GetTranslation> translationMatcher =
                new Dictionary<Func<string, bool>, GetTranslation>();
        }
    }
}
