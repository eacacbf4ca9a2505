/*
 * Exception the controllers throw when an upstream JSON reply fails to deserialize.
 */
using System;

namespace ElriVel.Exceptions
{
    public class WishlistException : Exception
    {
        public WishlistException(string message) : base(message){ }
    }
}
