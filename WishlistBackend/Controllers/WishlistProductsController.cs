/*
 * Exposes HTTP GET and POST endpoints under the "api" route that pass wishlist operations on to an
 * upstream REST API, whose base URI is read from configuration on every request. Each action
 * validates its input, checks that the base URI is set, calls the upstream through RestAPIHelper,
 * deserializes a typed result with Newtonsoft.Json and wraps it in a RestAPIResult envelope
 * returned as a JSON ContentResult. GetWishlistProducts also calls this controller's description
 * and image actions in-process for every order row, so those two actions double as internal
 * helpers. Failures become exceptions, and catch blocks map them to 400 or 500 envelopes instead
 * of letting them reach the framework.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ElriVelModels;
using System.Text;
using ElriVel.Exceptions;
using ElriVel.Helpers;
using ElriVel.Models.Results;
using ElriVelModels.Enums;
using static System.Net.Mime.MediaTypeNames;

namespace ElriVel.Controllers
{
    /// <summary>
    /// Action routes are appended to this prefix, so the product list is served at GET
    /// api/wishlistProducts?wishlistCode=... and the reservation update at POST
    /// api/updateWishlistProducts.
    /// </summary>
    [Route("api")]
    [ApiController]
    public class WishlistProductsController : ControllerBase
    {
        /// <summary>
        /// Source of the upstream base URI setting, which each action reads again instead of
        /// keeping it in a field.
        /// </summary>
        private readonly IConfiguration configuration;
        /// <summary>
        /// Every handled outcome, failures included, is logged at Information level through this
        /// logger.
        /// </summary>
        private readonly ILogger<WishlistProductsController> logger;
        /// <summary>
        /// Both dependencies come from ASP.NET Core dependency injection, and the controller keeps
        /// no other state, so the actions do not depend on each other's calls.
        /// </summary>
        public WishlistProductsController(IConfiguration configuration, ILogger<WishlistProductsController> logger)
        {
            this.configuration = configuration;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the full wishlist view from one upstream call for the order rows plus two more
        /// for each row, one for the description and one for the image. A wishlist with 3 rows
        /// therefore costs 1 + 3 + 3 = 7 upstream requests, made one after another.
        /// </summary>
        [Route("wishlistProducts")]
        [HttpGet]
        public async Task<IActionResult> GetWishlistProducts(string wishlistCode)
        {
            // The outer try turns every thrown error into a JSON envelope, so callers always
            // receive a ContentResult, even on failure.
            try
            {
                // An empty or missing code is a client error and reaches the WishlistException
                // handler below as a 400.
                if (string.IsNullOrEmpty(wishlistCode))
                {
                    throw new WishlistException("Wishlist code cannot be null!");
                }

                // GetSection returns a section object even for an absent key, so the emptiness
                // test on GetValue is what rejects a missing or blank base URI. That case is
                // thrown as a plain Exception and ends as a 500.
                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else { throw new Exception("BravaDorApi not configured!"); }

                // The deserialized value below replaces this instance; it gives the variable a
                // non-null value before the try.
                GetWishlistOrderDetailsResult? getWishlistOrderDetails = new();

                // This inner try separates a malformed upstream body from other failures. JSON
                // errors surface as WishlistException and are replaced by a fixed 400 message,
                // while anything else is rethrown as a plain Exception with the same message.
                try
                {
                    this.logger.LogInformation($"Getting wishlist products for wishlist code {wishlistCode}..");
                    // The code is percent-encoded so characters such as '&' or spaces cannot break
                    // or extend the query string; for example "a b&c" is sent as "a%20b%26c".
                    var responseContent = await RestAPIHelper.GetFromURIAsync($"{configuration.GetValue<string>("BravaDorApiURI")}/api/EOrders/GetWishlistProducts?wishlistCode={Uri.EscapeDataString(wishlistCode)}");
                    // The Error callback runs on the first deserialization error. It marks the
                    // error handled and then throws at once, so no partly filled object comes back
                    // and the exception leaves DeserializeObject for the catch below.
                    getWishlistOrderDetails = JsonConvert.DeserializeObject<GetWishlistOrderDetailsResult>(responseContent, new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            args.ErrorContext.Handled = true;
                            throw new WishlistException(args.ErrorContext.Error.Message);
                        }
                    });
                }
                catch (WishlistException)
                {
                    // The response carries this fixed text in place of the parser's own message.
                    throw new WishlistException("Unexpected API response! Please check the BravaDor API url!");
                }
                catch (Exception error)
                {
                    // Rewrapping drops the original exception type, so an AggregateException or a
                    // failed HTTP call from the helper reaches the outer handlers as a plain
                    // Exception and is answered with 500, not 400.
                    throw new Exception(error.Message);
                }

                // A non-OK upstream code and its message are passed on as a 400 through
                // WishlistException; only an OK result continues to the row mapping.
                if (getWishlistOrderDetails!.ResultCode != ResultCodes.OK)
                {
                    throw new WishlistException(getWishlistOrderDetails.ResultMessage!);
                }

                // A zero or negative StoreId rejects the wishlist even after an OK upstream
                // result; for example StoreId 0 yields a 400 with this message.
                if (getWishlistOrderDetails!.StoreId <= 0)
                {
                    throw new WishlistException("Store Id cannot be less or equal to 0.");
                }

                // Rows are collected in upstream order, and the loop either fills every row or
                // aborts the whole request.
                List<WishlistProduct> wishlistProducts = new();
                foreach (var orderDetail in getWishlistOrderDetails!.OrderDetails!)
                {
                    // Copies the order-row fields one to one; Description and ImageIcon are filled
                    // in afterwards from the two per-barcode lookups.
                    WishlistProduct wishlistProduct = new WishlistProduct()
                    {
                        Barcode = orderDetail.Barcode,
                        DiscountValue = orderDetail.DiscountValue,
                        GrossUnitValueVatIncluded = orderDetail.GrossUnitValueVatIncluded,
                        NetRowValueVatIncluded = orderDetail.NetRowValueVatIncluded,
                        Notes = orderDetail.Notes,
                        OrderDetailDiscounts = orderDetail.OrderDetailDiscounts,
                        ProductCode = orderDetail.ProductCode,
                        ProductName = orderDetail.ProductName,
                        RowNumber = orderDetail.RowNumber,
                        Quantity = orderDetail.Quantity,
                        VatCategoryId = orderDetail.VatCategoryId,
                        VatRate = orderDetail.VatRate,
                        VatValue = orderDetail.VatValue,
                        OriginalPrice = orderDetail.OriginalPrice,
                        StyleId = orderDetail.StyleId,
                    };

                    this.logger.LogInformation($"Getting products' description for order detail {orderDetail.Barcode}..");
                    // Calls this controller's description action directly, not over HTTP. The cast
                    // holds because every return path of that action builds a ContentResult. Its
                    // Content is the serialized RestAPIResult envelope, which is parsed back here.
                    var responseDescriptionContent = ((ContentResult)await GetWishlistProductDescription(orderDetail.Barcode!)).Content;
                    var resultDescription = JsonConvert.DeserializeObject<RestAPIResult>(responseDescriptionContent!);

                    // A failed description lookup, including a 500 from the nested call, is
                    // rethrown as WishlistException, so a single bad barcode turns the whole list
                    // response into a 400.
                    if (resultDescription!.ResultCode == ResultCodes.OK)
                    {
                        // Removes every double quote from the description before the escape
                        // cleanup, including quotes that belong to the text itself.
                        resultDescription.Data = resultDescription.Data!.Replace("\"", "");
                        // Turns literal two-character escape sequences into real line breaks. The
                        // text a\r\nb (backslash-r, backslash-n) first becomes a\r, newline, b;
                        // the leftover backslash-r pair is then deleted, leaving a, newline, b.
                        // The line break inserted is Environment.NewLine, so it follows the
                        // server's operating system.
                        resultDescription.Data = resultDescription.Data.Replace("\\n", Environment.NewLine).Replace("\\r", "");
                        wishlistProduct.Description = resultDescription.Data;
                    }
                    else
                    {
                        throw new WishlistException(resultDescription.ResultMessage!);
                    }

                    // The image lookup uses the same in-process call pattern and failure rule as
                    // the description lookup above.
                    this.logger.LogInformation($"Getting products' image for order detail {orderDetail.Barcode}..");
                    var responseImageContent = ((ContentResult)await GetWishlistProductImageIcon(orderDetail.Barcode!)).Content;
                    var resultProductImageBase64 = JsonConvert.DeserializeObject<RestAPIResult>(responseImageContent!);

                    if (resultProductImageBase64!.ResultCode == ResultCodes.OK)
                    {
                        // Only double quotes are stripped from the icon data; no other decoding is
                        // done, so the client receives the upstream text otherwise unchanged.
                        wishlistProduct.ImageIcon = resultProductImageBase64.Data!.Replace("\"", "");
                    }
                    else
                    {
                        throw new WishlistException(resultProductImageBase64.ResultMessage!);
                    }

                    // A product is added only after both lookups succeed, so the list never holds
                    // an entry without a description and an icon.
                    wishlistProducts.Add(wishlistProduct);
                }

                // The payload is serialized twice. The store fields and product list become a JSON
                // string stored in Data, and the envelope is then serialized around it, so clients
                // must parse Data a second time. StatusCode takes the numeric value of ResultCode,
                // which is OK at this point.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = JsonConvert.SerializeObject(new
                        {
                            StoreId = getWishlistOrderDetails.StoreId,
                            OrderDetails = wishlistProducts,
                            StoreCode = getWishlistOrderDetails.StoreCode,
                            CompanyId = getWishlistOrderDetails.CompanyId
                        }),
                        ResultCode = getWishlistOrderDetails.ResultCode,
                        ResultMessage = getWishlistOrderDetails.ResultMessage
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)getWishlistOrderDetails.ResultCode!,
                };
            }
            catch (WishlistException error)
            {
                // Validation failures, upstream-reported failures and malformed responses all end
                // here as a 400 carrying the exception message; Data is null in every error
                // envelope.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (AggregateException error)
            {
                // AggregateException also maps to 400. It sits before the general Exception
                // handler, because C# only accepts a catch for a derived type ahead of its base.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (Exception error)
            {
                // Any other failure, such as a missing base URI, becomes a 500 with the raw
                // exception message in ResultMessage.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR,
                };
            }
        }

        /// <summary>
        /// Passes the upstream wishlist lookup through without checking its ResultCode. Success and
        /// failure alike come back with the upstream code as HTTP status and the upstream message
        /// in both Data and ResultMessage.
        /// </summary>
        [Route("checkWishlistCodeValid")]
        [HttpGet]
        public async Task<IActionResult> CheckWishlistCodeValid(string wishlistCode)
        {
            try
            {
                // Same input and configuration checks as GetWishlistProducts: an empty code gives
                // a 400, a missing base URI a 500.
                if (string.IsNullOrEmpty(wishlistCode))
                {
                    throw new WishlistException("Wishlist code cannot be null!");
                }

                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else { throw new Exception("BravaDorApi not configured!"); }

                GenericResult? getWishlistResult = new();

                // Same rewording scheme as above: malformed JSON becomes the fixed 400 message,
                // and any other error is rethrown as a plain Exception and ends as a 500.
                try
                {
                    this.logger.LogInformation($"Getting wishlist for wishlist code {wishlistCode}..");
                    // Queries the GetWishlist upstream endpoint; only the code and message of the
                    // parsed GenericResult are used below.
                    var responseContent = await RestAPIHelper.GetFromURIAsync($"{configuration.GetValue<string>("BravaDorApiURI")}/api/EOrders/GetWishlist?wishlistCode={Uri.EscapeDataString(wishlistCode)}");
                    getWishlistResult = JsonConvert.DeserializeObject<GenericResult>(responseContent, new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            args.ErrorContext.Handled = true;
                            throw new WishlistException(args.ErrorContext.Error.Message);
                        }
                    });
                }
                catch (WishlistException)
                {
                    throw new WishlistException("Unexpected API response! Please check the BravaDor API url!");
                }
                catch (Exception error)
                {
                    throw new Exception(error.Message);
                }

                // Data repeats ResultMessage. The int cast takes the enum's numeric value as the
                // HTTP status, so a non-OK upstream code such as BAD_REQUEST is returned with that
                // status.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = getWishlistResult!.ResultMessage,
                        ResultCode = getWishlistResult.ResultCode,
                        ResultMessage = getWishlistResult.ResultMessage
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)getWishlistResult!.ResultCode!,
                };
            }
            catch (WishlistException error)
            {
                // Same mapping as the other actions: WishlistException and AggregateException give
                // 400, and all other exceptions give 500.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (AggregateException error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (Exception error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR,
                };
            }
        }

        /// <summary>
        /// Looks up one product's description by barcode. Besides its public route,
        /// GetWishlistProducts calls it in-process and parses its envelope, so changes to its Data
        /// shape or status mapping affect that caller.
        /// </summary>
        [Route("getWishlistProductDescription")]
        [HttpGet]
        public async Task<IActionResult> GetWishlistProductDescription(string barcode)
        {
            // Every path in this try and its catches returns a ContentResult, which is the type
            // GetWishlistProducts casts this action's result to.
            try
            {
                // An empty barcode gives a 400 envelope; when GetWishlistProducts is the caller,
                // that envelope makes the whole list request fail.
                if (string.IsNullOrEmpty(barcode))
                {
                    throw new WishlistException("Product barcode cannot be null!");
                }

                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else { throw new Exception("BravaDorApi not configured!"); }

                GetWishlistProductDescriptionResult? getWishlistProductDescriptionResult = new();

                try
                {
                    this.logger.LogInformation($"Getting products' description for barcode {barcode}..");
                    // Barcodes use the EProducts endpoint, not EOrders, and are escaped the same
                    // way as wishlist codes.
                    var responseContent = await RestAPIHelper.GetFromURIAsync($"{configuration.GetValue<string>("BravaDorApiURI")}/api/EProducts/GetProductDescription?barcode={Uri.EscapeDataString(barcode)}");
                    getWishlistProductDescriptionResult = JsonConvert.DeserializeObject<GetWishlistProductDescriptionResult>(responseContent, new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            args.ErrorContext.Handled = true;
                            throw new WishlistException(args.ErrorContext.Error.Message);
                        }
                    });
                }
                catch (WishlistException)
                {
                    throw new WishlistException("Unexpected API response! Please check the BravaDor API url!");
                }
                catch (Exception error)
                {
                    throw new Exception(error.Message);
                }

                // The description goes into Data unchanged; the quote and escape cleanup lives in
                // GetWishlistProducts, so direct callers of this route get the uncleaned text.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = getWishlistProductDescriptionResult!.Description,
                        ResultCode = getWishlistProductDescriptionResult.ResultCode,
                        ResultMessage = getWishlistProductDescriptionResult.ResultMessage
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)getWishlistProductDescriptionResult!.ResultCode!,
                };
            }
            catch (WishlistException error)
            {
                // Error envelopes built here are also what GetWishlistProducts reads back; their
                // non-OK ResultCode makes that caller rethrow ResultMessage as a 400.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (AggregateException error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (Exception error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR,
                };
            }
        }

        /// <summary>
        /// Fetches one product's icon by barcode. It has the same shape as the description action
        /// and is likewise called in-process by GetWishlistProducts, which strips double quotes
        /// from its Data.
        /// </summary>
        [Route("getWishlistProductImageIcon")]
        [HttpGet]
        public async Task<IActionResult> GetWishlistProductImageIcon(string barcode)
        {
            try
            {
                if (string.IsNullOrEmpty(barcode))
                {
                    throw new WishlistException("Product barcode cannot be null!");
                }

                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else { throw new Exception("BravaDorApi not configured!"); }

                GetWishlistProductImageResult? getWishlistProductImageResult = new();

                try
                {
                    this.logger.LogInformation($"Getting products' image for barcode {barcode}..");
                    // Same escaping and error-callback scheme as the description lookup, against
                    // the icon endpoint.
                    var responseContent = await RestAPIHelper.GetFromURIAsync($"{configuration.GetValue<string>("BravaDorApiURI")}/api/EProducts/GetProductImageIcon?barcode={Uri.EscapeDataString(barcode)}");
                    getWishlistProductImageResult = JsonConvert.DeserializeObject<GetWishlistProductImageResult>(responseContent, new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            args.ErrorContext.Handled = true;
                            throw new WishlistException(args.ErrorContext.Error.Message);
                        }
                    });
                }
                catch (WishlistException)
                {
                    throw new WishlistException("Unexpected API response! Please check the BravaDor API url!");
                }
                catch (Exception error)
                {
                    throw new Exception(error.Message);
                }

                // The upstream ImageIcon value is forwarded unchanged in Data, and the upstream
                // ResultCode becomes the HTTP status.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = getWishlistProductImageResult!.ImageIcon,
                        ResultCode = getWishlistProductImageResult.ResultCode,
                        ResultMessage = getWishlistProductImageResult.ResultMessage
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)getWishlistProductImageResult!.ResultCode!,
                };
            }
            catch (WishlistException error)
            {
                // A 400 envelope from here makes GetWishlistProducts abort with this same message.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (AggregateException error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (Exception error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR,
                };
            }
        }

        /// <summary>
        /// Returns the order number for a wishlist code as text in Data. Unlike the other GET
        /// actions, it writes no log line before the upstream call.
        /// </summary>
        [Route("getOrderNumber")]
        [HttpGet]
        public async Task<IActionResult> GetOrderNumber(string wishlistCode)
        {
            try
            {
                if (string.IsNullOrEmpty(wishlistCode))
                {
                    throw new WishlistException("Wishlist code cannot be null!");
                }

                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else { throw new Exception("BravaDorApi not configured!"); }

                GetWorkOrderNumberResult? getWorkOrderNumberResult = new();

                try
                {
                    // Same escaping and malformed-response handling as the other wishlist-code
                    // lookups.
                    var responseContent = await RestAPIHelper.GetFromURIAsync($"{configuration.GetValue<string>("BravaDorApiURI")}/api/EOrders/GetOrderNumber?wishlistCode={Uri.EscapeDataString(wishlistCode)}");
                    getWorkOrderNumberResult = JsonConvert.DeserializeObject<GetWorkOrderNumberResult>(responseContent, new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            args.ErrorContext.Handled = true;
                            throw new WishlistException(args.ErrorContext.Error.Message);
                        }
                    });
                }
                catch (WishlistException)
                {
                    throw new WishlistException("Unexpected API response! Please check the BravaDor API url!");
                }
                catch (Exception error)
                {
                    throw new Exception(error.Message);
                }

                // OrderNumber is converted to a string to fit the string Data field. As in
                // CheckWishlistCodeValid, the upstream ResultCode is passed through without an OK
                // check.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = getWorkOrderNumberResult!.OrderNumber.ToString(),
                        ResultCode = getWorkOrderNumberResult.ResultCode,
                        ResultMessage = getWorkOrderNumberResult.ResultMessage
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)getWorkOrderNumberResult!.ResultCode!,
                };
            }
            catch (WishlistException error)
            {
                // Same exception-to-status mapping as the other GET actions.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (AggregateException error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (Exception error)
            {
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR,
                };
            }
        }

        /// <summary>
        /// Validates a reservation posted as JSON, writes the buyer's name into each cart product
        /// and forwards the whole object to the upstream UpdateWishlist endpoint. A success
        /// envelope is returned only when the upstream answers OK.
        /// </summary>
        [Route("updateWishlistProducts")]
        [HttpPost]
        public async Task<IActionResult> UpdateWishlistProducts([FromBody] WishlistProductReservation? wishlistProductReservation)
        {
            try
            {
                this.logger.LogInformation($"Validating the product reservation..");
                // A null body is rejected with 400 before the configuration is checked.
                if (wishlistProductReservation == null)
                {
                    throw new WishlistException("Wishlist reservation cannot be null!");
                }

                if (configuration.GetSection("BravaDorApiURI") != null)
                {
                    if (string.IsNullOrEmpty(configuration.GetValue<string>("BravaDorApiURI")))
                    {
                        throw new Exception("BravaDorApi not configured!");
                    }
                }
                else { throw new Exception("BravaDorApi not configured!"); }

                // The checks run in a fixed order and stop at the first failure, so each request
                // reports a single problem. For example, a body with neither barcode nor payment
                // method reports only the missing order code.
                if (string.IsNullOrEmpty(wishlistProductReservation.WishlistBarcode))
                {
                    throw new WishlistException("Wishlist's order code missing.");
                }
                if (string.IsNullOrEmpty(wishlistProductReservation.WishlistDeliveryMethod))
                {
                    throw new WishlistException("Missing delivery method!");
                }
                // Only the exact, case-sensitive value "custom" requires a shipping address;
                // "Custom" or any other non-empty method skips the address checks entirely.
                if (wishlistProductReservation.WishlistDeliveryMethod == "custom" && wishlistProductReservation.WishlistDeliveryInformation == null)
                {
                    throw new WishlistException("Please complete the shipping adress!");
                }
                if (wishlistProductReservation.WishlistDeliveryMethod == "custom" && wishlistProductReservation.WishlistDeliveryInformation != null)
                {
                    // Trim makes whitespace-only values count as missing, so an Adress of "   "
                    // fails just like an empty one.
                    if (
                        string.IsNullOrEmpty(wishlistProductReservation.WishlistDeliveryInformation.Adress.Trim()) ||
                        string.IsNullOrEmpty(wishlistProductReservation.WishlistDeliveryInformation.City.Trim()) ||
                        string.IsNullOrEmpty(wishlistProductReservation.WishlistDeliveryInformation.ContactName.Trim()) ||
                        string.IsNullOrEmpty(wishlistProductReservation.WishlistDeliveryInformation.PostalCode.Trim()) ||
                        string.IsNullOrEmpty(wishlistProductReservation.WishlistDeliveryInformation.RegionCode.Trim())
                        )
                    {
                        throw new WishlistException("Please re-check the shipping adress!");
                    }
                }
                if (string.IsNullOrEmpty(wishlistProductReservation.WishlistPaymentMethod))
                {
                    throw new WishlistException("Wishlist's payment method missing.");
                }
                if (wishlistProductReservation.WishlistPersonalInformation == null)
                {
                    throw new WishlistException("Wishlist's personal information missing.");
                }
                // An empty list with Count 0 is rejected the same way as a missing one.
                if (wishlistProductReservation.WishlistCartProducts == null || wishlistProductReservation.WishlistCartProducts.Count <= 0)
                {
                    throw new WishlistException("Wishlist's products missing.");
                }

                // Overwrites Notes on every cart product with the buyer's full name, discarding
                // notes sent by the client; FirstName "X" and LastName "Y" give "X Y". This
                // changes the bound request object, which is then serialized for the upstream.
                foreach (var wishlistProduct in wishlistProductReservation.WishlistCartProducts)
                {
                    wishlistProduct.Notes = wishlistProductReservation.WishlistPersonalInformation.FirstName + " " + wishlistProductReservation.WishlistPersonalInformation.LastName;
                }

                this.logger.LogInformation($"Updating wishlist..");
                // The whole reservation, rewritten notes included, is sent as UTF-8 JSON, and the
                // escaped wishlist barcode also goes into the query string as wishlistCode.
                var responseContent = await RestAPIHelper.PostDataAsync(new StringContent(JsonConvert.SerializeObject(wishlistProductReservation), Encoding.UTF8, HTTPContentTypes.APPLICATION_JSON.GetDescriptionString()!), $"{configuration.GetValue<string>("BravaDorApiURI")}/api/EOrders/UpdateWishlist?wishlistCode={Uri.EscapeDataString(wishlistProductReservation.WishlistBarcode)}");
                // No error callback is set here, so a malformed upstream body throws a Newtonsoft
                // exception that reaches the general handler and becomes a 500.
                var saveWorkOrderResult = JsonConvert.DeserializeObject<SaveWorkOrderResult>(responseContent);

                // A non-OK upstream result becomes a 400 that carries the upstream message.
                if (saveWorkOrderResult!.ResultCode != ResultCodes.OK)
                {
                    throw new WishlistException(saveWorkOrderResult!.ResultMessage!);
                }

                // On success the status is fixed to OK instead of being taken from the result, and
                // only the upstream code and message are passed back, with Data null.
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        ResultCode = saveWorkOrderResult.ResultCode,
                        ResultMessage = saveWorkOrderResult.ResultMessage,
                        Data = null
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.OK,
                };

            }
            catch (ArgumentNullException nullexception)
            {
                // ArgumentNullException is answered with 400 instead of 500; it must stay ahead of
                // the general Exception handler to be reachable.
                this.logger.LogInformation(nullexception.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = nullexception.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (WishlistException error)
            {
                // Failed validation and non-OK upstream results end here as 400 with the exception
                // message.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.BAD_REQUEST,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.BAD_REQUEST,
                };
            }
            catch (Exception error)
            {
                // Missing configuration, transport errors and malformed upstream JSON end here as
                // 500.
                this.logger.LogInformation(error.Message);
                return new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new RestAPIResult()
                    {
                        Data = null,
                        ResultCode = ResultCodes.INTERNAL_SERVER_ERROR,
                        ResultMessage = error.Message,
                    }),
                    ContentType = HTTPContentTypes.APPLICATION_JSON.GetDescriptionString(),
                    StatusCode = (int)ResultCodes.INTERNAL_SERVER_ERROR,
                };
            }
        }
    }
}
