/*
 * Tests code lookup against a local fake Optum REST service loaded from a tab-separated file
 * beside this source file. The first test finds a CPT code by its term, reads its modifiers and an
 * ICD-10 diagnosis, records both for patient 7 and checks that the global days come from the code.
 * The second test checks spelling choices, and that a wrong secret gives an error and no codes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    public class OptumTests : PracticeJobTest
    {
        readonly PartnerServices.OptumService service;

        public OptumTests() : base("t031o")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SetAppSettings("OptumServiceFolder=" + Path.Combine(folder, "optum"));
            service = new PartnerServices.OptumService("http://127.0.0.1:" + port + "/rest/", "demo", "secret");
            service.Publish(Codes());
            PartnerServices.RedirectAsError.Register(service.Address);
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15');", "t031o_demo");
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with this source file's path, so the file is
        /// found beside the source whatever the working directory.
        /// </summary>
        static String Codes([CallerFilePath] String here = "") => Path.Combine(Path.GetDirectoryName(here), "optum-codes.tsv");

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        [Fact]
        public void ACodeFoundByItsTermIsRecordedWithItsGlobalDays()
        {
            client.OptumCodeService.SaveOptumCodeService(service.Address.ToString(), "demo", "secret");
            var found = client.OptumCodeService.GetCodesByTermSearch("eyelid skin", OptumCodeService.OptumCodeType.CPT, 25).Codes.Single();
            Assert.Equal("15823", found.Code);
            // The modifiers come back in the order 50, RT, LT.
            Assert.Equal(new[] { "50", "RT", "LT" }, client.OptumCodeService.GetModifiers(found.Code, OptumCodeService.OptumCodeType.CPT).Codes.Select(c => c.Code));
            // The code is asked for in lower case, and the recorded diagnosis below shows it in
            // upper case.
            var diagnosis = client.OptumCodeService.GetCode("h02831", OptumCodeService.OptumCodeType.ICD10cm).Codes.Single();

            var diagnoses = new DataTable();
            diagnoses.Columns.Add("Code");
            diagnoses.Columns.Add("Version", typeof(Int32));
            diagnoses.Columns.Add("Description");
            diagnoses.Rows.Add(diagnosis.Code, 10, diagnosis.Description);
            var procedures = new DataTable();
            foreach (var column in new[] { "Code", "TypeName", "Description", "Modifier1", "Modifier2", "Modifier3", "Modifier4", "ShortDescription" }) procedures.Columns.Add(column);
            // Only Modifier1 is set, to RT, so the listed procedure's modifiers must read just RT.
            procedures.Rows.Add(found.Code, "CPT", found.Description, "RT", "", "", "", "");
            var inserted = client.ClinicalProcedures.Insert(7, DateTime.Now, diagnoses, procedures);

            var procedure = client.ClinicalProcedures.GetByPatientForListView(7).Tables[0].Rows.Cast<DataRow>().Single();
            // The 1 pre-op and 90 post-op days are in neither inserted table, so they must come
            // from the found code's data; the column named icd9cm_code holds the diagnosis code.
            Assert.Equal(new Object[] { inserted["ProceduresIDs"].ToString(), "15823", "RT", "1", "90", "H02831" },
                new[] { procedure["cprocedureid"].ToString(), procedure["proccode"], procedure["modifiers"], procedure["gspreopdays"], procedure["gspostopdays"], procedure["icd9cm_code"] });
            Assert.Equal("Dermatochalasis of right upper eyelid", client.ClinicalDiagnoses.GetByPatientForListView(7).Tables[0].Rows.Cast<DataRow>().Single()["description"]);
        }

        [Fact]
        public void AnUnknownWordGivesTheChoicesAndWrongCredentialsFindNothing()
        {
            client.OptumCodeService.SaveOptumCodeService(service.Address.ToString(), "demo", "secret");
            // Only the misspelled word keratosys gets choices, so the joined text is a single
            // "target: choices" pair.
            var choices = client.OptumCodeService.GetChoices("acne vulgaris keratosys");
            Assert.True(choices.MultipleChoices);
            Assert.Equal("keratosys: keratosis", String.Join("; ", choices.Choices.Select(c => c.Target + ": " + String.Join(", ", c.Choices))));
            Assert.True(client.OptumCodeService.GetCodesByTermSearch("keratosys", OptumCodeService.OptumCodeType.All, 25).MultipleChoices);

            // The address and user stay the same but the secret is wrong, so searches must report
            // an error.
            client.OptumCodeService.SaveOptumCodeService(service.Address.ToString(), "demo", "wrong");
            Assert.True(client.OptumCodeService.GetCodesByTermSearch("acne", OptumCodeService.OptumCodeType.ICD10cm, 25).Error);
            // A null Codes list counts as empty here.
            Assert.Empty(client.OptumCodeService.GetCode("L700", OptumCodeService.OptumCodeType.ICD10cm).Codes ?? new System.Collections.Generic.List<OptumCodeService.OptumCode>());
        }
    }
}
