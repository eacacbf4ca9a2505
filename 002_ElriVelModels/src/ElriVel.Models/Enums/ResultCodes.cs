namespace ElriVelModels.Enums
{
    public enum ResultCodes
    {
        OK = 200,
        BAD_REQUEST = 400,
        UNAUTHORIZED = 401,
        FORBIDDEN = 403,
        RESOURCE_NOT_FOUND = 404,
        INTERNAL_SERVER_ERROR = 500,
        EverythingOk = OK,
        ResultSuccess = OK,
        HTTP200 = OK,
        GeneralError = BAD_REQUEST,
        BadRequest = BAD_REQUEST,
        UnexpectedServerError = INTERNAL_SERVER_ERROR,
        ResultFailureWithMessage = INTERNAL_SERVER_ERROR,
        HTTP500 = INTERNAL_SERVER_ERROR,
        InternalServerError = INTERNAL_SERVER_ERROR
    }
}
