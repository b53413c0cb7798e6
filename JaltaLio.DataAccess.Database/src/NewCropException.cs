/*
 * A plain exception type with the four standard Exception constructors, adding no state of its
 * own.
 */
using System;
using System.Runtime.Serialization;

namespace JaltaLio.DataAccess.Database
{
    public class NewCropException : Exception
    {
        public NewCropException()
        {
        }

        public NewCropException(string message)
            : base(message)
        {
        }

        public NewCropException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores base Exception state from serialized data; nothing extra is read.
        /// </summary>
        public NewCropException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
