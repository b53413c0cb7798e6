/*
 * Declares a nested class of PayrixInterface that holds a terminal's identifier and name as
 * strings.
 */
using Newtonsoft.Json;
using JaltaLio.Log;
using System.Dynamic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {

        internal class Terminal
        { 
            /// <summary>
            /// Both properties stay null until they are assigned.
            /// </summary>
            public string Id { get; set; }
            public string Name { get; set; }

        }

    }


}
