/*
 * Gives the example program its HL7 jobs: four read a message from a file and print what the
 * parser found, and two build an outgoing message and print it. Hl7Lines splits a file into
 * segment lines, which the lab ORU parsers take directly, while Hl7Text joins those lines into one
 * string for the Compass and default parsers. Each job is registered through Job with a name, a
 * usage line and a handler that gets the remaining arguments and returns an exit code: 0 on
 * success, 1 for missing or unrecognised arguments or a file without a message.
 */
using System;
using System.IO;
using JaltaLio.HL7;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // The segments of an HL7 file, whatever its line ends.
        static String[] Hl7Lines(String file) => File.ReadAllText(file).Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Rebuilds one message string from the cleaned lines by joining them with the library's
        /// default segment delimiter, so blank lines and mixed line ends never reach the
        /// string-based parsers; a file "MSH|..\r\n\nPID|..\n" becomes the two segments joined by
        /// that delimiter.
        /// </summary>
        static String Hl7Text(String file) => String.Join(HL7Message.DefaultSegmentDelimiter, Hl7Lines(file));

        // A file without an MSH segment leaves the parsed message without its header.
        static Int32 NoHl7Message(String file)
        {
            Console.WriteLine(file + " holds no HL7 message");
            // Uses the same exit code as bad arguments, so a caller sees one failure code for both
            // cases.
            return 1;
        }

        /// <summary>
        /// Indents each observation four spaces, under its "  test" line, e.g. "    GLU Glucose =
        /// 95 mg/dL".
        /// </summary>
        static void Hl7Result(String id, String name, String value, String units) => Console.WriteLine("    " + id + " " + name + " = " + value + " " + units);

        // JaltaLio.HL7's messages: parse incoming ones, build outgoing ones.
        static void RegisterHl7()
        {
            // Needs both the lab name and the file; with fewer than two arguments nothing is read
            // and the job returns 1.
            Job("hl7-lab", "cpl|bioref|labcorp|labtech FILE   (parse a lab result ORU, list its tests and OBX results)", args =>
            {
                if (args.Length < 2) return 1;
                var lines = Hl7Lines(args[1]);
                // Lower-casing first lets "CPL", "Cpl" and "cpl" pick the same parser; each lab
                // has its own IncomingORUMessage type.
                switch (args[0].ToLowerInvariant())
                {
                    case "cpl":
                        var cpl = new JaltaLio.HL7.LabsCPL.IncomingORUMessage();
                        cpl.Parse(lines);
                        // The header check comes before any patient or order field is read, so a
                        // file without a message stops here with its own line of output.
                        if (cpl.Header == null) return NoHl7Message(args[1]);
                        Console.WriteLine("patient " + cpl.Patient.LastName + ", " + cpl.Patient.FirstName + " born " + cpl.Patient.DateOfBirth.ToString("yyyy-MM-dd"));
                        foreach (var test in cpl.CommonOrder.OrderDetailInfo)
                        {
                            Console.WriteLine("  test " + test.TestCode + " " + test.TestCodeName);
                            foreach (var r in test.Results) Hl7Result(r.ObservationID, r.ObservationName, r.ObservationValue, r.Units);
                        }
                        return 0;
                    case "bioref":
                        var bioRef = new JaltaLio.HL7.LabsBioRef.IncomingORUMessage();
                        bioRef.Parse(lines);
                        if (bioRef.Header == null) return NoHl7Message(args[1]);
                        Console.WriteLine("patient " + bioRef.Patient.LastName + ", " + bioRef.Patient.FirstName + " born " + bioRef.Patient.DateOfBirth.ToString("yyyy-MM-dd"));
                        foreach (var test in bioRef.CommonOrder.OrderDetailInfo)
                        {
                            Console.WriteLine("  test " + test.TestCode + " " + test.TestCodeName);
                            foreach (var r in test.Results) Hl7Result(r.ObservationID, r.ObservationName, r.ObservationValue, r.Units);
                        }
                        return 0;
                    case "labcorp":
                        var labCorp = new JaltaLio.HL7.LabsLabCorp.IncomingORUMessage();
                        labCorp.Parse(lines);
                        if (labCorp.Header == null) return NoHl7Message(args[1]);
                        Console.WriteLine("patient " + labCorp.Patient.LastName + ", " + labCorp.Patient.FirstName + " born " + labCorp.Patient.DateOfBirth.ToString("yyyy-MM-dd"));
                        // LabCorp's CommonOrder is a collection of orders, each with its own test
                        // list, so this case needs one more loop than the other labs, where
                        // CommonOrder is a single order.
                        foreach (var order in labCorp.CommonOrder)
                            foreach (var test in order.OrderDetailInfo)
                            {
                                Console.WriteLine("  test " + test.TestCode + " " + test.TestCodeName);
                                foreach (var r in test.Results) Hl7Result(r.ObservationID, r.ObservationName, r.ObservationValue, r.Units);
                            }
                        // The result tags of the report template JaltaLio.DataAccess.Database fills from the same message.
                        foreach (var tag in labCorp.GetSegmentReplacements())
                            if (tag.Key.StartsWith("<OBX(") && tag.Key.EndsWith("-5.1>")) Console.WriteLine("  " + tag.Key + " " + tag.Value);
                        return 0;
                    case "labtech":
                        var labTech = new JaltaLio.HL7.LabsLabTech.IncomingORUMessage();
                        labTech.Parse(lines);
                        if (labTech.Header == null) return NoHl7Message(args[1]);
                        Console.WriteLine("patient " + labTech.Patient.LastName + ", " + labTech.Patient.FirstName + " born " + labTech.Patient.DateOfBirth.ToString("yyyy-MM-dd"));
                        foreach (var test in labTech.CommonOrder.OrderDetailInfo)
                        {
                            Console.WriteLine("  test " + test.TestCode + " " + test.TestCodeName);
                            foreach (var r in test.Results) Hl7Result(r.ObservationID, r.ObservationName, r.ObservationValue, r.Units);
                        }
                        return 0;
                }
                // A lab name matching no case falls out of the switch to this failure code.
                return 1;
            });

            Job("hl7-compass", "FILE   (parse a Compass ADT patient message)", args =>
            {
                if (args.Length < 1) return 1;
                var message = new JaltaLio.HL7.Compass.Incoming.PatientMessage();
                // This parser takes one string, so it gets the rejoined text rather than the line
                // array.
                message.Parse(Hl7Text(args[0]));
                var p = message.Patient;
                // The first line echoes the message type and event as TYPE^EVENT, then the sending
                // application and control id.
                Console.WriteLine(message.Header.MessageType + "^" + message.Header.EventType + " from " + message.Header.SendingApplication + " control " + message.Header.MessageControl);
                Console.WriteLine("patient " + p.InternalId + " chart " + p.ChartId + ": " + p.LastName + ", " + p.FirstName + " born " + p.DateOfBirth.ToString("yyyy-MM-dd") + " sex " + p.Sex);
                Console.WriteLine("address " + p.Address + ", " + p.City + " " + p.State + " " + p.Zip + " phone " + p.HomePhone1);
                return 0;
            });

            Job("hl7-default", "FILE   (read the header of any HL7 message, as incoming messages are routed)", args =>
            {
                if (args.Length < 1) return 1;
                var message = new JaltaLio.HL7.Default.Incoming.DefaultMessage();
                // Only the header is printed, since the default message is read for routing rather
                // than for its content.
                message.Parse(Hl7Text(args[0]));
                var h = message.Header;
                Console.WriteLine("type " + h.MessageType + " from " + h.SendingApplication + "/" + h.SendingFacility + " to " + h.RecevingApplication + "/" + h.RecevingFacility);
                return 0;
            });

            Job("hl7-patient", "compass|pelrato ID LAST FIRST YYYYMMDD SEX   (build an outgoing ADT^A04 patient message)", args =>
            {
                // Six arguments are needed: the target, the id, the last name, the first name, the
                // birth date and the sex.
                if (args.Length < 6) return 1;
                // The date must be exactly eight digits, year then month then day; any other shape
                // throws FormatException before a message is built.
                var dob = DateTime.ParseExact(args[4], "yyyyMMdd", null);
                var now = DateTime.Now;
                // Typed as the base class, so both branches share the single Serialize call below.
                HL7Message message;
                // Both targets are filled with the same fields and one fresh Guid as the control
                // id; an unknown target returns 1.
                if (args[0].ToLowerInvariant() == "compass")
                    message = new JaltaLio.HL7.Compass.Outgoing.PatientMessage
                    {
                        Header = new JaltaLio.HL7.Compass.Outgoing.HeaderInfo { SendingApplication = "JaltaLio", Timestamp = now, MessageControl = Guid.NewGuid().ToString() },
                        Event = new JaltaLio.HL7.Compass.Outgoing.EventInfo { Timestamp = now },
                        Patient = new JaltaLio.HL7.Compass.Outgoing.PatientInfo { InternalId = args[1], LastName = args[2], FirstName = args[3], DateOfBirth = dob, Sex = args[5] }
                    };
                else if (args[0].ToLowerInvariant() == "pelrato")
                    message = new JaltaLio.HL7.PelraTo.Outgoing.PatientMessage
                    {
                        Header = new JaltaLio.HL7.PelraTo.Outgoing.HeaderInfo { SendingApplication = "JaltaLio", Timestamp = now, MessageControl = Guid.NewGuid().ToString() },
                        Event = new JaltaLio.HL7.PelraTo.Outgoing.EventInfo { Timestamp = now },
                        Patient = new JaltaLio.HL7.PelraTo.Outgoing.PatientInfo { InternalId = args[1], LastName = args[2], FirstName = args[3], DateOfBirth = dob, Sex = args[5] }
                    };
                else return 1;
                // Each default segment delimiter in the serialized text is swapped for the
                // platform newline, so the console shows one segment per line.
                Console.WriteLine(message.Serialize().Replace(HL7Message.DefaultSegmentDelimiter, Environment.NewLine));
                return 0;
            });

            Job("hl7-ack", "CONTROLID [ERROR]   (build the ACK answering a received message; AE when ERROR is given)", args =>
            {
                if (args.Length < 1) return 1;
                // The control id given is placed both in the header and in the acknowledgement,
                // tying this ACK to the received message it answers.
                var message = new JaltaLio.HL7.PelraTo.Outgoing.AckMessage
                {
                    Header = new JaltaLio.HL7.PelraTo.Outgoing.HeaderAckInfo { SendingApplication = "JaltaLio", Timestamp = DateTime.Now, MessageType = "ACK", EventType = "", MessageControl = args[0] },
                    Ack = new JaltaLio.HL7.PelraTo.Outgoing.AckInfo { Result = args.Length > 1 ? "AE" : "AA", MessageControl = args[0] }
                };
                // The error segment is added only in the AE case and carries only the second
                // argument; any further arguments are ignored.
                if (args.Length > 1) message.AckError = new JaltaLio.HL7.PelraTo.Outgoing.AckErrorInfo { ErrorText = args[1] };
                Console.WriteLine(message.Serialize().Replace(HL7Message.DefaultSegmentDelimiter, Environment.NewLine));
                return 0;
            });
        }
    }
}
