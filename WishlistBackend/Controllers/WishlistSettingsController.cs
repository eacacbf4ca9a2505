/*
 * Serves the application's current settings to clients through a GET endpoint under api/settings.
 * The settings object is turned into a JSON tree when the controller is created, and the handler
 * reads only its Language entry. Success and every failure are wrapped in the same RestAPIResult
 * envelope, serialized by hand into a ContentResult. Failures still carry "EN" as data, so callers
 * always get a language to fall back on.
 */
using ElriVel.Exceptions;
using ElriVel.Helpers;
using ElriVel.Models.Results;
using ElriVelModels.Enums;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElriVel.Controllers;

[Route("api/settings")]
[ApiController]
public class WishlistSettingsController(IConfiguration configuration, ILogger<WishlistSettingsController> logger) : ControllerBase
{
    private readonly IConfiguration configuration = configuration;
    private readonly ILogger<WishlistSettingsController> logger = logger;
    /// <summary>
    /// ASP.NET Core creates a controller per request by default, so this snapshot reflects
    /// SettingsApplication.Settings as of each request, not of startup.
    /// </summary>
    private readonly JObject? settingsFileJSON = JObject.Parse(JsonConvert.SerializeObject(SettingsApplication.Settings));

    [Route("")]
    [HttpGet]
    public IActionResult GetSettings()
    {
        try
        {
            if (settingsFileJSON is null)
            {
                throw new WishlistException("No settings were found!");
            }

            // A missing "Language" key makes the indexer return null, so "EN" is used instead; a
            // present value such as "DE" passes through as its string.
            string language = (settingsFileJSON["Language"] ?? "EN").ToString();

            // Data is itself a serialized string, so the response nests JSON inside JSON, for
            // example Data = "{\"Language\":\"EN\"}"; clients must parse it twice.
            return new ContentResult()
            {
                Content = JsonConvert.SerializeObject(new RestAPIResult
                {
                    ResultCode = ResultCodes.OK,
                    ResultMessage = "OK",
                    Data = JsonConvert.SerializeObject(new
                    {
                        Language = language
                    })
                }),
                ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                StatusCode = (int)ResultCodes.OK
            };
        }
        catch (ArgumentNullException ex)
        {
            // All three handlers build identical 500 responses carrying the exception message,
            // differing only in which exception type they match.
            logger.LogInformation("{0}", ex.Message);
            return new ContentResult()
            {
                Content = JsonConvert.SerializeObject(new RestAPIResult
                {
                    ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                    ResultMessage = ex.Message,
                    Data = "EN"
                }),
                ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR
            };
        }
        catch (WishlistException ex)
        {
            logger.LogInformation("{0}", ex.Message);
            return new ContentResult()
            {
                Content = JsonConvert.SerializeObject(new RestAPIResult
                {
                    ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                    ResultMessage = ex.Message,
                    Data = "EN"
                }),
                ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR
            };
        }
        catch (Exception ex)
        {
            logger.LogInformation("{0}", ex.Message);
            return new ContentResult()
            {
                Content = JsonConvert.SerializeObject(new RestAPIResult
                {
                    ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                    ResultMessage = ex.Message,
                    Data = "EN"
                }),
                ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR
            };
        }
    }
}
