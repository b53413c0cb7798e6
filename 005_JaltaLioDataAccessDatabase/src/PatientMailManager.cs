using System.Xml.Serialization;
using JaltaLio.DataAccess;
using JaltaLio.Storage;
using JaltaLio.HL7;
using JaltaLio.Log;
using JaltaLio.MailExtension;
using JaltaLio.Tracing;
using tern;
using static JaltaLio.DataAccess.Database.DiagnosticResultQMemberPrivate;
using static JaltaLio.DataAccess.Database.FaxQMemberPrivate;
using static JaltaLio.DataAccess.Database.MailQMemberPrivate;
using static JaltaLio.DataAccess.Database.MessageQMemberPrivate;

namespace JaltaLio.DataAccess.Database
{
}
