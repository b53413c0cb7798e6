/*
 * Marks payment interface failures that callers turn into false results.
 */
using System;

namespace JaltaLio.DataAccess.Database
{

    public class PayrixException : Exception
    {

        public PayrixException(string message) : base(message)
        {
        }

    }

}
