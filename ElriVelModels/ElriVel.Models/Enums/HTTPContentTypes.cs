/*
 * Maps the two payload formats to their MIME strings through Description attributes, which only
 * reflection can read.
 */
using System.ComponentModel;

namespace ElriVelModels.Enums
{
    public enum HTTPContentTypes
    {
        [Description("application/json")]
        APPLICATION_JSON,
        [Description("application/xml")]
        APPLICATION_XML
    }
}
