using System.Xml.Serialization;
using JaltaLio.DataAccess;
using JaltaLio.Storage;
using JaltaLio.HL7;
using JaltaLio.Log;
using JaltaLio.MailExtension;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
}
