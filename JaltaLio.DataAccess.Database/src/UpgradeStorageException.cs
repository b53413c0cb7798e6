/*
 * Exception carrying only a caller-supplied message, passed to the base Exception.
 */
using System;
namespace JaltaLio.DataAccess.Database
{
    public class UpgradeStorageException : Exception
    {
        public UpgradeStorageException(string message)
            : base(message)
        {
        }

    }

}
