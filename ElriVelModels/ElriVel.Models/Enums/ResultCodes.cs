/*
 * Result codes whose numbers equal the matching HTTP statuses, so
 * (int)ResultCodes.RESOURCE_NOT_FOUND gives 404.
 */
namespace ElriVelModels.Enums
{
    public enum ResultCodes
    {
        OK = 200,
        BAD_REQUEST = 400,
        UNAUTHORIZED = 401,
        FORBIDDEN = 403,
        RESOURCE_NOT_FOUND = 404,
        INTERNAL_SERVER_ERROR = 500
    }
}
