/*
 * Defines a custom exception with no members of its own; each of its constructors passes its
 * arguments straight to System.Exception.
 */
namespace JaltaLio.Identity.MySql
{
    using System;
    using System.Collections.Concurrent;
    using System.Security.Claims;

    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.EntityFramework;

    public class MySqlIdentityException : Exception
    {
        public MySqlIdentityException()
        {
        }

        public MySqlIdentityException(string message)
            : base(message)
        {
            
        }

        /// <summary>
        /// Stores the causing exception as InnerException, so callers can still see the underlying
        /// failure.
        /// </summary>
        public MySqlIdentityException(string message, Exception innerException)
            : base(message, innerException)
        {
            
        }
    }
}
