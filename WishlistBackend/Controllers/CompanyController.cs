/*
 * Serves GET api/company/companyInfo by passing the caller's company id to an external API whose
 * base address comes from the BravaDorApiURI configuration value, then deserializing the reply
 * into GetCompanyInfoResult. Every path returns a RestAPIResult envelope serialized as JSON. On
 * success that envelope carries the Company with status 200. On any exception the message is
 * logged and returned with status 500 and Data set to "EN".
 */
using ElriVel.Exceptions;
using ElriVel.Helpers;
using ElriVel.Models;
using ElriVel.Models.Results;
using ElriVelModels;
using ElriVelModels.Enums;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace ElriVel.Controllers
{
    /// <summary>
    /// Actions in this controller are reached under the api/company prefix.
    /// </summary>
    [Route("api/company")]
    [ApiController]
    public class CompanyController
    {
        /// <summary>
        /// Read on each request to get the upstream base address; the controller holds no other
        /// state.
        /// </summary>
        private readonly IConfiguration configuration;
        private readonly ILogger<CompanyController> logger;

        public CompanyController(IConfiguration configuration, ILogger<CompanyController> logger)
        {
            this.configuration = configuration;
            this.logger = logger;
        }

        [Route("companyInfo")]
        [HttpGet]
        public async Task<IActionResult> GetCompanyInfo(string companyId)
        {
            try
            {
                // Both null and empty ids are rejected before any network call and are answered by
                // the first catch block.
                if(string.IsNullOrEmpty(companyId))
                {
                    throw new System.ArgumentNullException("Company id cannot be null.");
                }

                string jsonResult;
                GetCompanyInfoResult result;

                // Percent-encoding keeps characters such as & or # from changing the query; for
                // example "a&b" is sent as "a%26b". The body is read whatever the HTTP status, so
                // an upstream error page also reaches the deserializer.
                jsonResult = await RestAPIHelper.GetFromURIAsync(configuration.GetValue<string>("BravaDorApiURI") + "/api/ECompanies/GetCompanyInfo?companyId=" + System.Uri.EscapeDataString(companyId));

                // A deserialization failure becomes a WishlistException carrying the serializer's
                // message, which the second catch block reports.
                result = JsonConvert.DeserializeObject<GetCompanyInfoResult>(jsonResult, new JsonSerializerSettings
                {
                    Error = (sender, args) =>
                    {
                        args.ErrorContext.Handled = true;
                        throw new WishlistException(args.ErrorContext.Error.Message);
                    }
                });

                // Data holds the JSON text of an object {"data": company}, nested as a string
                // inside the outer JSON, so clients must parse Data a second time.
                return new ContentResult
                {                    
                    Content = JsonConvert.SerializeObject(new RestAPIResult
                    {
                        ResultCode = ResultCodes.OK,
                        ResultMessage = "OK",
                        Data = JsonConvert.SerializeObject(new { data = result.Company })
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)System.Net.HttpStatusCode.OK
                };
                
            }
            catch(System.ArgumentNullException ex)
            {
                // Failures are logged at Information level with the message only, without the
                // stack trace.
                logger.Log(LogLevel.Information, ex.Message);
                return new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult
                    {
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = ex.Message,
                        Data = "EN"
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)System.Net.HttpStatusCode.InternalServerError
                };
            }
            catch (WishlistException ex)
            {
                logger.Log(LogLevel.Information, ex.Message);
                return new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult
                    {
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = ex.Message,
                        Data = "EN"
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)System.Net.HttpStatusCode.InternalServerError
                };
            }
            catch (System.Exception ex)
            {
                // Catches everything else, for example a NullReferenceException when the reply is
                // the JSON literal null and result.Company cannot be read.
                logger.Log(LogLevel.Information, ex.Message);
                return new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult
                    {
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = ex.Message,
                        Data = "EN"
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)System.Net.HttpStatusCode.InternalServerError
                };
            }
        }
    }
}
