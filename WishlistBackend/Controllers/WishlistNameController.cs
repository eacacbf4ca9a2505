/*
 * Serves GET api/wishlistName, which looks up a wishlist's name by its code through the remote API
 * whose base address is the "BravaDorApiURI" setting. The code is checked first, then the
 * configuration. Next, the remote GetOrderNotes route is called with the code escaped into its
 * query string, and the reply is deserialized into GetWishlistNameResult. The name goes out as
 * Data, together with the upstream code and message, in a RestAPIResult; client errors map to
 * BAD_REQUEST and the rest to INTERNAL_SERVER_ERROR.
 */
using ElriVel.Exceptions;
using ElriVel.Helpers;
using ElriVel.Models.Results;
using ElriVelModels.Enums;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace ElriVel.Controllers
{
    [Route("api")]
    [ApiController]
    public class WishlistNameController : ControllerBase
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration configuration = null;
        private readonly Microsoft.Extensions.Logging.ILogger<WishlistNameController> logger = null;

        public WishlistNameController(Microsoft.Extensions.Configuration.IConfiguration configuration,
            Microsoft.Extensions.Logging.ILogger<WishlistNameController> logger)
        {
            this.configuration = configuration;
            this.logger = logger;
        }


        [Route("wishlistName")]
        [HttpGet]
        public async Task<IActionResult> GetWishlistName(string wishlistCode)
        {
            try
            {
                // An absent or empty wishlistCode is treated as a client error: the
                // WishlistException lands in the first outer catch as BAD_REQUEST before any
                // configuration or network work is done.
                if (string.IsNullOrEmpty(wishlistCode))
                {
                    throw new WishlistException("Wishlist code cannot be null!");
                }


                #region Check configuration

                // Configuration problems throw a plain Exception and so come back as
                // INTERNAL_SERVER_ERROR, not BAD_REQUEST.
                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else
                {
                    throw new Exception("BravaDorApi not configured!");
                }

                #endregion


                GetWishlistNameResult responseObject = new GetWishlistNameResult();

                try
                {

                    logger.LogInformation("Getting wishlist owner..");
                    #region Get wishlist name from bravaDor Api

                    // EscapeDataString percent-encodes the code so that characters such as a space
                    // or & cannot break the query; for example, "A B&C" is sent as "A%20B%26C".
                    string APIResult = await RestAPIHelper.GetFromURIAsync($"{configuration.GetValue<string>("BravaDorApiURI")}/api/EOrders/GetOrderNotes?wishlistCode={Uri.EscapeDataString(wishlistCode)}");
                    #endregion


                    #region Deserialization

                    // The handler turns any JSON error into WishlistException, which stops
                    // deserialization at the first mismatch.
                    responseObject = JsonConvert.DeserializeObject<GetWishlistNameResult>(APIResult, new JsonSerializerSettings
                    {
                        Error = delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
                        {
                            args.ErrorContext.Handled = true;
                            throw new WishlistException(args.ErrorContext.Error.Message);
                        }
                    });

                    #endregion
                }
                catch (WishlistException)
                {
                    // Replaces the parser's message with a fixed hint, which the outer catch
                    // reports as BAD_REQUEST.
                    throw new WishlistException("Unexpected API response! Please check the BravaDor API url!");
                }
                catch (Exception ex)
                {
                    // Any other error, for example a failure inside RestAPIHelper, is raised again
                    // as a plain Exception with the same message, so it ends as
                    // INTERNAL_SERVER_ERROR.
                    throw new Exception(ex.Message);
                }


                // The upstream ResultCode is reused as the HTTP status and its ResultMessage is
                // passed through unchanged. A null deserialization result makes these reads throw,
                // which falls to the generic catch.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = responseObject.WishlistName,
                        ResultCode = responseObject.ResultCode,
                        ResultMessage = responseObject.ResultMessage
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)responseObject.ResultCode

                };
            }
            catch (WishlistException wEx)
            {
                // Covers both the empty-code check and unreadable API responses, each answered
                // with BAD_REQUEST and its message.
                logger.LogInformation(wEx.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = wEx.Message
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST

                };
            }
            catch (AggregateException aEx)
            {
                // Returns the same BAD_REQUEST shape for an AggregateException.
                logger.LogInformation(aEx.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new Models.Results.RestAPIResult
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = aEx.Message
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST

                };
            }
            catch (Exception ex)
            {
                // Everything not caught above, such as missing configuration, answers
                // INTERNAL_SERVER_ERROR with the exception text.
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
    }
}
