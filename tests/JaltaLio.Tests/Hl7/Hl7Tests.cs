using System;
using System.Linq;
using JaltaLio.HL7;
using Xunit;
using Compass = JaltaLio.HL7.Compass;
using PelraTo = JaltaLio.HL7.PelraTo.Outgoing;

namespace JaltaLio.Tests.Hl7
{
    public class Hl7Tests
    {
        const String Msh = "MSH|^~\\&|LAB|LCA|JaltaLio|PRACTICE|202601151030||ORU^R01|CTRL001|P|2.3";

        static String[] Oru(String pid) => new[] { Msh, pid, "ORC|RE|ORD1^JL", "OBR|1|ORD1^JL|ACC1^LAB|CBC^Complete blood count^L|||202601150800",
            "OBX|1|NM|WBC^White blood count^L||6.1|x10E3/uL|4.0-10.5|N|||F", "OBX|2|NM|HGB^Hemoglobin^L||13.2|g/dL", "NTE|1||Fasting sample" };

        static String Text(params String[] lines) => String.Join(HL7Message.DefaultSegmentDelimiter, lines) + HL7Message.DefaultSegmentDelimiter;

        static String Line(String message, String segment) => message.Split(new[] { HL7Message.DefaultSegmentDelimiter }, StringSplitOptions.None).First(l => l.StartsWith(segment + "|"));

        [Fact]
        public void LabResultGivesOrdersObxResultsAndReportTags()
        {
            var message = new JaltaLio.HL7.LabsLabCorp.IncomingORUMessage();
            message.Parse(Oru("PID|1|A100|12345|987|DOE^JANE^Q||19800215|F"));

            Assert.Equal("987", message.Patient.PatientId);
            var test = message.CommonOrder.Single().OrderDetailInfo.Single();
            Assert.Equal(new DateTime(2026, 1, 15, 8, 0, 0), test.ObservationDate);
            Assert.Equal(new[] { "6.1", "13.2" }, test.Results.Select(r => r.ObservationValue));
            Assert.Equal("Fasting sample", test.Results[1].NotesComments.Single().NoteText);

            var tags = message.GetSegmentReplacements();
            Assert.Equal("2", tags["<OBX-COUNT>"]);
            Assert.Equal("13.2", tags["<OBX(1)-5.1>"]);
        }

        [Fact]
        public void LabResultWithoutOrcKeepsItsTests()
        {
            var lines = Oru("PID|1|A100|12345|987|DOE^JANE||19800215|F").Where(l => !l.StartsWith("ORC|")).ToArray();

            var cpl = new JaltaLio.HL7.LabsCPL.IncomingORUMessage();
            cpl.Parse(lines);
            Assert.Equal(new[] { "6.1", "13.2" }, cpl.CommonOrder.OrderDetailInfo.Single().Results.Select(r => r.ObservationValue));

            var bioRef = new JaltaLio.HL7.LabsBioRef.IncomingORUMessage();
            bioRef.Parse(lines);
            Assert.Equal(new[] { "6.1", "13.2" }, bioRef.CommonOrder.OrderDetailInfo.Single().Results.Select(r => r.ObservationValue));

            var labTech = new JaltaLio.HL7.LabsLabTech.IncomingORUMessage();
            labTech.Parse(lines);
            Assert.Equal(new[] { "6.1", "13.2" }, labTech.CommonOrder.OrderDetailInfo.Single().Results.Select(r => r.ObservationValue));

            var labCorp = new JaltaLio.HL7.LabsLabCorp.IncomingORUMessage();
            labCorp.Parse(lines);
            Assert.Equal(new[] { "6.1", "13.2" }, labCorp.CommonOrder.Single().OrderDetailInfo.Single().Results.Select(r => r.ObservationValue));
        }

        [Fact]
        public void LabResultWithAnEmptyLastLineIsRead()
        {
            var lines = Oru("PID|1|A100|12345|987|DOE^JANE||19800215|F").Concat(new[] { "" }).ToArray();

            var labCorp = new JaltaLio.HL7.LabsLabCorp.IncomingORUMessage();
            labCorp.Parse(lines);
            Assert.Equal("Fasting sample", labCorp.CommonOrder.Single().OrderDetailInfo.Single().Results[1].NotesComments.Single().NoteText);

            var labTech = new JaltaLio.HL7.LabsLabTech.IncomingORUMessage();
            labTech.Parse(lines);
            Assert.Equal("Fasting sample", labTech.CommonOrder.OrderDetailInfo.Single().Results[1].NotesComments.Single().NoteText);
        }

        [Fact]
        public void LabBirthDateIsReadWithItsFormatAndEmptyGivesTheDefault()
        {
            var cpl = new JaltaLio.HL7.LabsCPL.IncomingORUMessage();
            cpl.Parse(Oru("PID|1|A100|12345||DOE^JANE||19800215|F"));
            Assert.Equal(new DateTime(1980, 2, 15), cpl.Patient.DateOfBirth);

            var bioRef = new JaltaLio.HL7.LabsBioRef.IncomingORUMessage();
            bioRef.Parse(Oru("PID|1|A100|12345||DOE^JANE|||F"));
            Assert.Equal(new DateTime(1900, 1, 1), bioRef.Patient.DateOfBirth);
        }

        [Fact]
        public void CompassPatientIsParsed()
        {
            var message = new Compass.Incoming.PatientMessage();
            message.Parse(Text("MSH|^~\\&|COMPASS|FAC|JaltaLio|PRACTICE|20260115||ADT^A08|MSG42|P|2.6", "EVN|A08|||01",
                "PID|1|555|EXT9||DOE^JOHN^A||19750704|M||2106-3^White|12 Main St^Apt 4^Springfield^IL^62701^US^H|||||||CH77"));

            Assert.Equal("MSG42", message.Header.MessageControl);
            Assert.Equal(new DateTime(2026, 1, 15), message.Header.Timestamp);
            var p = message.Patient;
            Assert.Equal(new[] { "555", "DOE", "JOHN", "M", "Springfield", "CH77" }, new[] { p.InternalId, p.LastName, p.FirstName, p.Sex, p.City, p.ChartId });
            Assert.Equal(new DateTime(1975, 7, 4), p.DateOfBirth);
        }

        [Fact]
        public void ConstValueIsWrittenWhateverTheMemberHolds()
        {
            var message = new Compass.Incoming.PatientMessage
            {
                Header = new Compass.Incoming.HeaderInfo { MessageType = "ORU", MessageControl = "C1" },
                Patient = new Compass.Incoming.PatientInfo { SetId = "7", LastName = "DOE", DeathDateIndicator = true }
            };
            var text = message.Serialize();

            Assert.StartsWith("MSH|^~\\&|||||00010101||ADT^A08|C1|P|2.6", Line(text, "MSH"));
            Assert.StartsWith("PID|1||||DOE||00010101|", Line(text, "PID"));
            Assert.EndsWith("|False", Line(text, "PID"));
        }

        [Fact]
        public void DefaultMessageReadsTheHeaderOfAnyMessage()
        {
            var message = new JaltaLio.HL7.Default.Incoming.DefaultMessage();
            message.Parse(Text(Oru("PID|1")));
            Assert.Equal(new[] { "ORU", "LAB", "PRACTICE" }, new[] { message.Header.MessageType, message.Header.SendingApplication, message.Header.RecevingFacility });
        }

        [Fact]
        public void OutgoingPatientDatesRoundTrip()
        {
            var sent = new PelraTo.PatientMessage
            {
                Header = new PelraTo.HeaderInfo { Timestamp = new DateTime(2026, 1, 15, 10, 30, 45), MessageControl = "C1" },
                Patient = new PelraTo.PatientInfo { InternalId = "101", LastName = "Doe", DateOfBirth = new DateTime(1980, 2, 15) }
            };
            var text = sent.Serialize();
            Assert.Equal("MSH|^~\\&|||||20260115103045||ADT^A04|C1|P|2.3", Line(text, "MSH"));

            var read = new PelraTo.PatientMessage();
            read.Parse(text);
            Assert.Equal(sent.Header.Timestamp, read.Header.Timestamp);
            Assert.Equal(sent.Patient.DateOfBirth, read.Patient.DateOfBirth);
        }

        [Fact]
        public void CompassOutgoingPatientTakesTheDefaults()
        {
            var text = new Compass.Outgoing.PatientMessage
            {
                Header = new Compass.Outgoing.HeaderInfo { Timestamp = new DateTime(2026, 1, 15, 10, 30, 45) },
                Patient = new Compass.Outgoing.PatientInfo { InternalId = "101", LastName = "Doe", FirstName = "Jane", DateOfBirth = new DateTime(1980, 2, 15) }
            }.Serialize();

            Assert.Equal("MSH|^~\\&|||||20260115103045||ADT^A04||P|2.6", Line(text, "MSH"));
            Assert.StartsWith("PID|1|101|||Doe^Jane||19800215|", Line(text, "PID"));
            Assert.EndsWith("|N", Line(text, "PID"));
        }

        [Fact]
        public void AckIsAaOrAeWithTheError()
        {
            var ack = new PelraTo.AckMessage
            {
                Header = new PelraTo.HeaderAckInfo { MessageType = "ACK", EventType = "", MessageControl = "MSG42" },
                Ack = new PelraTo.AckInfo { Result = "AA", MessageControl = "MSG42" }
            };
            Assert.Equal("MSA|AA|MSG42", Line(ack.Serialize(), "MSA"));
            Assert.DoesNotContain("ERR|", ack.Serialize());

            ack.Ack.Result = "AE";
            ack.AckError = new PelraTo.AckErrorInfo { ErrorText = "patient not found" };
            Assert.Equal("ERR|patient not found", Line(ack.Serialize(), "ERR"));
        }

        [Fact]
        public void FillTextRightFillsOnlyWhatIsEmpty()
        {
            var order = new JaltaLio.HL7.LabsLabTech.OutgoingORMMessage
            {
                Header = new JaltaLio.HL7.LabsLabTech.HeaderInfo { SendingApplicationNamespaceId = "", ProcessingId = "T" },
                Patient = new JaltaLio.HL7.LabsLabTech.PatientInfo { LastName = "Doe" }
            };
            var text = order.Serialize();
            Assert.StartsWith("MSH|^~\\&|JaltaLio|", Line(text, "MSH"));
            Assert.EndsWith("|ORM^O01||T|2.3", Line(text, "MSH"));
            Assert.StartsWith("PID|1||||Doe||19000101", Line(text, "PID"));

            order.Patient.DateOfBirth = new DateTime(1980, 2, 15);
            Assert.Contains("|19800215", Line(order.Serialize(), "PID"));
        }
    }
}
