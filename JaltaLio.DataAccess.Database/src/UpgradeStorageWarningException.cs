/*
 * A second exception type that likewise carries only a message to Exception.
 */
using System;
namespace JaltaLio.DataAccess.Database
{
    public class UpgradeStorageWarningException : Exception
    {
        public UpgradeStorageWarningException(string message)
            : base(message)
        {
        }

    }

}
