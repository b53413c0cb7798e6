using System.Xml.Serialization;
using ephtmltopdf;
using epmergepdf;
using epPDFCreator;
using JaltaLio.Common.Queues;
using JaltaLio.Common.Storage;
using JaltaLio.Common.Mapping;
using JaltaLio.Common.Drawing;
using JaltaLio.Common.Configuration;
using JaltaLio.DataAccess;
using JaltaLio.Storage;
using JaltaLio.HL7;
using JaltaLio.HL7.Pid;
using JaltaLio.HL7.Obx;
using JaltaLio.HL7.Obr;
using JaltaLio.Log;
using JaltaLio.MailExtension;
using MsgReader.Outlook;
using JaltaLio.Tracing;
using tern;
using JaltaLio.Mail;
using static JaltaLio.DataAccess.Database.DiagnosticResultQMemberPrivate;
using static JaltaLio.DataAccess.Database.FaxQMemberPrivate;
using static JaltaLio.DataAccess.Database.MailQMemberPrivate;
using static JaltaLio.DataAccess.Database.MessageQMemberPrivate;

namespace JaltaLio.DataAccess.Database
{
}
