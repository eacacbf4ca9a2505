/*
 * Serves GET api/store/storeInfo by forwarding a store id to the external API at the
 * BravaDorApiURI configuration value and reading the reply as GetStoreInfoResult. Each outcome is
 * wrapped in a JSON RestAPIResult. A successful lookup returns the Store with status 200. Any
 * exception is logged and returned as status 500, with its message and Data "EN".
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
    /// Actions in this controller are reached under the api/store prefix.
    /// </summary>
    [Route("api/store")]
    [ApiController]
    public class StoreController 
    {
        /// <summary>
        /// Supplies the upstream base address on every request; no other state is kept between
        /// calls.
        /// </summary>
        private readonly IConfiguration configuration;
        private readonly ILogger<StoreController> logger;

        public StoreController(IConfiguration configuration, ILogger<StoreController> logger)
        {
            this.configuration = configuration;
            this.logger = logger;
        }

        [Route("storeInfo")]
        [HttpGet]
        public async Task<IActionResult> GetStoreInfo(string storeId)
        {
            try
            {
                // Rejects null or empty ids up front, so no upstream request is made and the first
                // catch block builds the reply.
                if(string.IsNullOrEmpty(storeId))
                {
                    throw new System.ArgumentNullException("Store id cannot be null.");
                }

                string jsonResult;
                GetStoreInfoResult result;

                // EscapeDataString turns a store id of "x y" into "x%20y" so it stays a single
                // query value. Non-success upstream replies are still returned as text and parsed.
                jsonResult = await RestAPIHelper.GetFromURIAsync(configuration.GetValue<string>("BravaDorApiURI") + "/api/EStores/GetStoreInfo?storeId=" + System.Uri.EscapeDataString(storeId));

                // The Error handler turns any JSON failure into a WishlistException with the
                // serializer's message, which the WishlistException catch block handles.
                result = JsonConvert.DeserializeObject<GetStoreInfoResult>(jsonResult, new JsonSerializerSettings
                {
                    Error = (sender, args) =>
                    {
                        args.ErrorContext.Handled = true;
                        throw new WishlistException(args.ErrorContext.Error.Message);
                    }
                });

                // The inner SerializeObject turns {"data": store} into a string, so the outer JSON
                // carries it as string-typed Data that callers decode again.
                return new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult
                    {
                        ResultCode = ResultCodes.OK,
                        ResultMessage = "OK",
                        Data = JsonConvert.SerializeObject(new { data = result.Store })
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)System.Net.HttpStatusCode.OK
                };
            }
            catch (System.ArgumentNullException ex)
            {
                // The message is logged at Information level without the exception object, so the
                // stack trace is not recorded.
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
                // Any other failure ends here, including a null result when the upstream body is
                // the JSON literal null.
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
