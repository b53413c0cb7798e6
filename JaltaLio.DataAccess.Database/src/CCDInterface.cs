/*
 * Builds a clinical summary document for one patient as XML and returns it as text. The public
 * method creates one XmlDocument and hands it to private helpers that run in a fixed order, each
 * with the element its output belongs under. First come the prolog nodes and the root with its
 * constant header children, then the patient, author, custodian and care-period blocks, then a
 * structuredBody that receives allergy, problem, medication and test-result sections. Each helper
 * reads its own rows through Client and appends straight into the shared document, so the order of
 * the calls is the order of the elements in the output. Each section writes a readable table
 * inside its text element, then coded entries from a second pass over the same rows. Nothing is
 * caught, so a failing lookup or conversion ends the whole export with that exception.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The class declares no fields of its own. Each call to the public method creates its own
    /// XmlDocument and passes it down, so nothing carries over from one export to the next apart
    /// from what the Client lookups return.
    /// </summary>
    public class CCDInterface : DataAccessObject, ICCDInterface
    {
        //Exports the patient with all related fields in database into an XML Document
        public string CreateCCDDocumentFromPatient(int nPatientId, CCDDocumentMode eMode)
        {
            // The provider and facility come from global defaults rather than from the patient, so
            // every document carries the same author facility, custodian and service-event
            // provider.
            int nProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
            // The facility id is used by three helpers: author, custodian and documentationOf. The
            // first two each fetch the facility row themselves.
            int nFacilityId = Client.GlobalSettings.GetDefaultFacilityIdById();
            // XmlDocument accepts only nodes it created itself. That is why this single instance
            // is passed to every helper, rather than each helper building its own document and
            // merging the results.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlClinicalDocument = null;
            XmlElement xmlStructuredBody = null;

            //Create CCD Header
            createCCDHeader(xmlDoc);
            // createCCDHeader has already run, so the declaration, comment and stylesheet
            // instruction sit before the root that this call appends. The returned root is the
            // parent for every block added below.
            xmlClinicalDocument = createCCDClinicalDocument(xmlDoc);
            // The four blocks below are appended to the root after its header children, in this
            // order: recordTarget, author, custodian, documentationOf. Moving a call moves its
            // block in the output.
            createCCDRecordTarget(xmlDoc, xmlClinicalDocument, nPatientId);
            // The author and custodian helpers each look up the facility row separately with the
            // same id, so one export reads that row twice.
            createCCDAuthor(xmlDoc, xmlClinicalDocument, nFacilityId);
            createCCDCustodian(xmlDoc, xmlClinicalDocument, nFacilityId);
            // The care-period start is the patient's creation date, looked up inside this helper.
            // The end is the time of the call.
            createCCDDocumentationOf(xmlDoc, xmlClinicalDocument, nPatientId, nProviderId, nFacilityId);

            //Create CCD Components
            xmlStructuredBody = createCCDComponentStructureBody(xmlDoc, xmlClinicalDocument);
            // The sections land under structuredBody in the order of these calls: allergies,
            // problems, medications, then test results. Each section gets its own component
            // element.
            createCCDComponentAllergies(xmlDoc, xmlStructuredBody, nPatientId);
            createCCDComponentDiagnosis(xmlDoc, xmlStructuredBody, nPatientId);
            // Only this section reads eMode. The other sections write the same output in every
            // mode.
            createCCDComponentMedications(xmlDoc, xmlStructuredBody, nPatientId, eMode);
            // The results helper also appends an XML comment directly to structuredBody after its
            // own component, so that comment ends up as the last child of the body.
            createCCDComponentLabResults(xmlDoc, xmlStructuredBody, nPatientId);

            // XmlTextWriter writes to a StringWriter, whose encoding is UTF-16. The resulting
            // text's own declaration still reads UTF-8 from the header node.
            StringWriter sw = new StringWriter();
            // XmlTextWriter's default settings write no indentation or line breaks between
            // elements, so the returned text is one continuous run of markup.
            XmlTextWriter xmltw = new XmlTextWriter(sw);
            // WriteTo walks the whole document, prolog nodes included, so the returned string
            // starts with the declaration that createCCDHeader added.
            xmlDoc.WriteTo(xmltw);

            return sw.ToString();
        }

        /// <summary>
        /// Adds the three nodes that come before the root element: the XML declaration, a comment
        /// and a stylesheet processing instruction. XmlDocument keeps its children in the order
        /// they are appended, so this must run while the document is still empty, before the root
        /// element goes in.
        /// </summary>
        private void createCCDHeader(XmlDocument xmlDoc)
        {
            // The empty standalone argument leaves the standalone attribute out of the
            // declaration.
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", ""));
            // The comment and the processing instruction both sit before the root element.
            // Anything opening the document meets the stylesheet instruction before any clinical
            // content.
            xmlDoc.AppendChild(xmlDoc.CreateComment("Created by JaltaLio program"));
            // The href is a bare relative file name, so it is resolved against wherever the
            // document is opened from.
            xmlDoc.AppendChild(xmlDoc.CreateProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"template.xsl\""));
        }

        /// <summary>
        /// Creates the ClinicalDocument root, makes it the document element and fills it with the
        /// header children: realm, type id, four template ids, document id, code, title, effective
        /// time, confidentiality and language. Every value is a constant except effectiveTime,
        /// which is the clock at the moment of the call. Within this block, two exports of the same
        /// patient therefore differ only in that stamp. The root is returned because every later
        /// block, from recordTarget to the body component, is appended to it after these children.
        /// </summary>
        private XmlElement createCCDClinicalDocument(XmlDocument xmlDoc)
        {
            XmlElement xmlElem = null;
            XmlElement xmlNewElem = null;

            xmlNewElem = xmlDoc.CreateElement("ClinicalDocument");
            // The default namespace is added as a plain attribute. Child elements are created
            // without a namespace URI, so in the DOM they belong to no namespace and only look
            // namespaced once serialised as text.
            xmlNewElem.Attributes.Append(xmlDoc.CreateAttribute("xmlns"));
            xmlNewElem.Attributes["xmlns"].Value = "urn:hl7-org:v3";
            xmlNewElem.Attributes.Append(xmlDoc.CreateAttribute("xmlns:sdtc"));
            xmlNewElem.Attributes["xmlns:sdtc"].Value = "urn:hl7-org:sdtc";
            // CreateAttribute with a prefix and namespace URI makes the serialiser also emit the
            // xmlns:xsi declaration this attribute needs.
            xmlNewElem.Attributes.Append(xmlDoc.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance"));
            xmlNewElem.Attributes["xsi:schemaLocation"].Value = "urn:hl7-org:v3 http://xreg2.nist.gov:8080/hitspValidation/schema/cdar2c32/infrastructure/cda/C32_CDA.xsd";
            // Appending makes this element the document element. XmlDocument allows only one, so
            // appending another element directly to xmlDoc would throw.
            xmlDoc.AppendChild(xmlNewElem);
            // xmlclnCDA is computed but not used afterwards.
            string xmlclnCDA = xmlNewElem.OuterXml;

            // From here each child is created, given its attributes and appended to the root in
            // turn. The order of these appends is the order of the header children in the output.
            xmlElem = xmlDoc.CreateElement("realmCode");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "US";
            xmlNewElem.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("typeId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.1.3";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("extension"));
            xmlElem.Attributes["extension"].Value = "POCD_HD000040";
            xmlNewElem.AppendChild(xmlElem);

            // Four templateId elements follow, each pairing a root identifier with an
            // assigning-authority label. They are written in this order and none of them depends
            // on patient data.
            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.27.1776";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "CDA/R2";
            xmlNewElem.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.3";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HL7/CDT Header";
            xmlNewElem.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.1.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "IHE/PCC";
            xmlNewElem.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.32.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP/C32";
            xmlNewElem.AppendChild(xmlElem);

            // The root and extension of this id are both constant strings, so every document made
            // here carries the same id whatever the patient.
            xmlElem = xmlDoc.CreateElement("id");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.72";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("extension"));
            xmlElem.Attributes["extension"].Value = "CCD Document";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "NIST Healthcare Project";
            xmlNewElem.AppendChild(xmlElem);

            // The document type code is written with its display name and with both the identifier
            // and the name of its code system. All four values are constants.
            xmlElem = xmlDoc.CreateElement("code");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "34133-9";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
            xmlElem.Attributes["displayName"].Value = "Summarization of episode note";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
            xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
            xmlElem.Attributes["codeSystemName"].Value = "LOINC";
            xmlNewElem.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("title");
            // AppendChild returns the node it appended, so the chained second AppendChild puts the
            // text node inside the new title element. The same chaining builds every element that
            // holds text in this class.
            xmlNewElem.AppendChild(xmlElem).AppendChild(xmlDoc.CreateTextNode("Healthcare Record"));

            // This stamp is the moment this method runs. The author time written later is read
            // from the clock again on its own.
            xmlElem = xmlDoc.CreateElement("effectiveTime");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
            // The document time uses local time, formatted as yyyyMMddHHmmss with no time-zone
            // offset.
            xmlElem.Attributes["value"].Value = DateTime.Now.ToString("yyyyMMddHHmmss");
            xmlNewElem.AppendChild(xmlElem);

            // The confidentiality code is a constant, so every export carries the same value
            // whatever the patient.
            xmlElem = xmlDoc.CreateElement("confidentialityCode");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "N";
            xmlNewElem.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("languageCode");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "nn-CC";
            xmlNewElem.AppendChild(xmlElem);

            // The caller keeps this reference. All later blocks and the body component are
            // appended to it after languageCode, in the order the caller runs the helpers.
            return xmlNewElem;
        }

        /// <summary>
        /// Gathers the patient's identity, contact and demographic values from five lookups into
        /// local variables, then writes recordTarget/patientRole and the nested patient element.
        /// The lookups cover the basic row, the personal-info row, the race code, the present
        /// address and the employer address. Each row may come back null and is then skipped,
        /// leaving its strings empty. The writing half checks those strings and omits most optional
        /// elements whose source is still empty. Gender, the name and the birth time are always
        /// written.
        /// </summary>
        private void createCCDRecordTarget(XmlDocument xmlDoc, XmlElement xmlClinicalDocument, int nPatientId)
        {
            //Patient Data
            string sLastName = "", sFirstName = "", sMiddleInitial = "";
            // The date of birth defaults to now, so a missing patient row yields today's date as
            // birthTime.
            DateTime dDOB = DateTime.Now;
            // Every string starts as an empty string, never null, so the Length checks further
            // down are safe to run whichever rows were missing.
            string sChartId = "", sEmail = "", sSex = "", sSex_Desc = "", sMaritalStatus = "", sMaritalStatus_Desc = "";
            string sRaceDesc = "", sRaceValue = "";
            // The flag defaults to false, so a patient with no personal-info row still gets the
            // English languageCommunication block at the end.
            bool btRequireInterpreter = false;
            //Primary Address
            string sAddress = "", sAptNo = "", sCity = "", sState = "", sZip = "", sPhone = "", sCell = "";
            //Employer Address Data
            string sWorkAddress = "", sWorkCity = "", sWorkState = "", sWorkZip = "", sWorkPhone = "";

            // When no row is found, the names stay empty and dDOB keeps the current time.
            DataRow drPatientBasic = Client.Patients.GetById(nPatientId, true);
            if (drPatientBasic != null)
            {
                // Convert.ToString turns a DBNull column into an empty string, so a null name is
                // written as an empty given or family element rather than failing.
                sLastName = Convert.ToString(drPatientBasic["lastname"]);
                sFirstName = Convert.ToString(drPatientBasic["firstname"]);
                // Convert.ToDateTime throws on DBNull, so any patient row that is found must carry
                // a date of birth, or the whole export fails here.
                dDOB = Convert.ToDateTime(drPatientBasic["dob"]);
            }


            // The personal-info row supplies the chart id, middle initial, email, sex, marital
            // status, race text and the interpreter flag. With no row, all of these keep their
            // empty or false defaults.
            DataRow drPatientPersonalInfo = Client.PatientPersonalInfo.GetFieldsForCCDInterfaceByPatientId(nPatientId);
            if (drPatientPersonalInfo != null)
            {
                // The chart id becomes the extension of the patientRole id. A DBNull column gives
                // an empty extension.
                sChartId = Convert.ToString(drPatientPersonalInfo["chartid"]);
                // The SSN is normalised by stripping dashes, dots and spaces but is not written
                // anywhere in this method.
                string sSSN = Convert.ToString(drPatientPersonalInfo["ssn"]).Replace("-", "").Replace(".", "")
                    .Replace(" ", "");
                sMiddleInitial = Convert.ToString(drPatientPersonalInfo["middleinitial"]);
                sEmail = Convert.ToString(drPatientPersonalInfo["email"]);
                // When there is no personal-info row, this whole block is skipped. sSex and
                // sSex_Desc then stay empty, and the gender element further down is written with
                // an empty code and an empty display name.
                sSex = Convert.ToString(drPatientPersonalInfo["sex"]);
                // Any sex value other than "F", including empty or missing, is written as male.
                if (sSex == "F")
                {
                    sSex = "F";
                    sSex_Desc = "Female";
                }
                else
                {
                    sSex = "M";
                    sSex_Desc = "Male";
                }
                // Marital status values not listed here, and "Unknown", leave the code empty, and
                // the maritalStatusCode element is then omitted below.
                switch (Convert.ToString(drPatientPersonalInfo["maritalstatus"]))
                {
                    // The switch compares whole strings case-sensitively. A stored "single", or
                    // "Single" with a trailing space, matches no case and leaves the marital code
                    // empty.
                    case "Single":
                        sMaritalStatus = "S";
                        sMaritalStatus_Desc = "Never Married";
                        break;
                    case "Married":
                        sMaritalStatus = "M";
                        sMaritalStatus_Desc = "Married";
                        break;
                    case "Divorced":
                        sMaritalStatus = "D";
                        sMaritalStatus_Desc = "Divorced";
                        break;
                    case "Widowed":
                        sMaritalStatus = "W";
                        sMaritalStatus_Desc = "Widowed";
                        break;
                    case "Legally Separated":
                        sMaritalStatus = "L";
                        sMaritalStatus_Desc = "Legally Separated";
                        break;
                    // Unknown deliberately clears the code so that no maritalStatusCode is
                    // written.
                    case "Unknown":
                        sMaritalStatus = "";
                        sMaritalStatus_Desc = "";
                        break;
                }
                // The raw race text is kept as it is. It is the key for the value lookup below and
                // also the displayName written on raceCode.
                sRaceDesc = Convert.ToString(drPatientPersonalInfo["race"]);
                // Convert.ToBoolean throws on DBNull, so requireinterpreter must be set whenever
                // the personal-info row exists.
                btRequireInterpreter = Convert.ToBoolean(drPatientPersonalInfo["requireinterpreter"]);
            }
            // The race lookup runs even when the personal-info row is missing, in which case it is
            // given an empty description. raceCode is written only if the lookup returns a
            // non-empty value.
            sRaceValue = Client.Races.GetRaceValueByDescription(sRaceDesc);

            // The present-address fields feed the home addr block and two of the telecom checks.
            // With no row they all stay empty, and neither the block nor those telecoms are
            // written.
            DataRow drPatientPresentAddress = Client.PatientPresentAddress.GetByPatientId(nPatientId, false);
            if (drPatientPresentAddress != null)
            {
                sAddress = Convert.ToString(drPatientPresentAddress["address"]);
                // The apartment number comes only from the present address. When non-empty, it
                // becomes a second streetAddressLine in the home addr.
                sAptNo = Convert.ToString(drPatientPresentAddress["apt"]);
                sCity = Convert.ToString(drPatientPresentAddress["city"]);
                sState = Convert.ToString(drPatientPresentAddress["state"]);
                sZip = Convert.ToString(drPatientPresentAddress["zip"]);
                sPhone = Convert.ToString(drPatientPresentAddress["homephone"]);
                sCell = Convert.ToString(drPatientPresentAddress["cell"]);
            }
            // The employer row has no apartment field, so the work address never gets a second
            // street line.
            DataRow drPatientEmployerAddress = Client.PatientEmployerAddress.GetByPatientId(nPatientId, false);
            if (drPatientEmployerAddress != null)
            {
                sWorkAddress = Convert.ToString(drPatientEmployerAddress["address"]);
                sWorkCity = Convert.ToString(drPatientEmployerAddress["city"]);
                sWorkState = Convert.ToString(drPatientEmployerAddress["state"]);
                sWorkZip = Convert.ToString(drPatientEmployerAddress["zip"]);
                // The employer number is read from a column named phone, where the present address
                // uses homephone and cell.
                sWorkPhone = Convert.ToString(drPatientEmployerAddress["phone"]);
            }

            // Despite its name, xmlAttr holds an element, just as xmlElem does.
            XmlElement xmlAttr = null;
            XmlElement xmlElem = null;
            XmlElement xmlRecordTarget = null;
            XmlElement xmlPatientRole = null;
            XmlElement xmlAddr = null;
            XmlElement xmlPatient = null;
            XmlElement xmlPatientName = null;
            XmlElement xmlLanguageCommunication = null;

            // recordTarget is attached to the root at once, so it comes right after the header
            // children. patientRole then receives id, addr, telecom and patient, in that order.
            xmlRecordTarget = xmlDoc.CreateElement("recordTarget");
            xmlClinicalDocument.AppendChild(xmlRecordTarget);
            xmlPatientRole = xmlDoc.CreateElement("patientRole");
            xmlRecordTarget.AppendChild(xmlPatientRole);

            // The id root is the literal text ChartID and the extension is the chart number, which
            // is an empty string when no personal-info row was found.
            xmlAttr = xmlDoc.CreateElement("id");
            xmlAttr.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlAttr.Attributes["root"].Value = "ChartID";
            xmlAttr.Attributes.Append(xmlDoc.CreateAttribute("extension"));
            xmlAttr.Attributes["extension"].Value = sChartId;
            xmlPatientRole.AppendChild(xmlAttr);

            // The home addr block is written if any one of street, city, state or zip is present.
            // Empty parts still produce empty child elements. The apartment line is added only
            // when non-empty.
            if (sAddress.Length > 0 || sCity.Length > 0 || sState.Length > 0 || sZip.Length > 0)
            {
                // The home addr uses "HP" and the employer block below uses "WP". When both have
                // data, two addr elements sit side by side, home first.
                xmlAddr = xmlDoc.CreateElement("addr");
                xmlAddr.Attributes.Append(xmlDoc.CreateAttribute("use"));
                xmlAddr.Attributes["use"].Value = "HP";        
                xmlPatientRole.AppendChild(xmlAddr);
                xmlAddr.AppendChild(xmlDoc.CreateElement("streetAddressLine")).AppendChild(xmlDoc.CreateTextNode(sAddress));
                if (sAptNo.Length > 0)
                {
                    xmlAddr.AppendChild(xmlDoc.CreateElement("streetAddressLine")).AppendChild(xmlDoc.CreateTextNode(sAptNo));
                }
                xmlAddr.AppendChild(xmlDoc.CreateElement("city")).AppendChild(xmlDoc.CreateTextNode(sCity));
                xmlAddr.AppendChild(xmlDoc.CreateElement("state")).AppendChild(xmlDoc.CreateTextNode(sState));
                xmlAddr.AppendChild(xmlDoc.CreateElement("postalCode")).AppendChild(xmlDoc.CreateTextNode(sZip));
            }

            // The work addr follows the home addr. Either one can appear without the other,
            // because each is gated only by its own four fields.
            if (sWorkAddress.Length > 0 || sWorkCity.Length > 0 || sWorkState.Length > 0 || sWorkZip.Length > 0)
            {
                xmlAddr = xmlDoc.CreateElement("addr");
                xmlAddr.Attributes.Append(xmlDoc.CreateAttribute("use"));
                xmlAddr.Attributes["use"].Value = "WP";
                xmlPatientRole.AppendChild(xmlAddr);
                xmlAddr.AppendChild(xmlDoc.CreateElement("streetAddressLine")).AppendChild(xmlDoc.CreateTextNode(sWorkAddress));
                xmlAddr.AppendChild(xmlDoc.CreateElement("city")).AppendChild(xmlDoc.CreateTextNode(sWorkCity));
                xmlAddr.AppendChild(xmlDoc.CreateElement("state")).AppendChild(xmlDoc.CreateTextNode(sWorkState));
                xmlAddr.AppendChild(xmlDoc.CreateElement("postalCode")).AppendChild(xmlDoc.CreateTextNode(sWorkZip));
            }

            // bTelFilled records whether any of the four telecom checks below wrote an element.
            // Only the fallback at the end reads it.
            bool bTelFilled = false;
            // Phone numbers are written only when they are exactly 10 characters. They are split
            // 3-3-4, so "5551234567" becomes "tel:555-123-4567". Any other length, including
            // formatted numbers with dashes, is skipped silently.
            if (sPhone.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("use"));
                xmlElem.Attributes["use"].Value = "HP";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "tel:" + sPhone.Substring(0, 3) + "-" + sPhone.Substring(3, 3) + "-" + sPhone.Substring(6, 4);
                xmlPatientRole.AppendChild(xmlElem);
                bTelFilled = true;
            }
            // The cell number follows the same ten-character rule as the home phone and is marked
            // "MC".
            if (sCell.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("use"));
                xmlElem.Attributes["use"].Value = "MC";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "tel:" + sCell.Substring(0, 3) + "-" + sCell.Substring(3, 3) + "-" + sCell.Substring(6, 4);
                xmlPatientRole.AppendChild(xmlElem);
                bTelFilled = true;
            }
            // The employer phone is the third number checked. When all three pass, patientRole
            // gets them in the order home, cell, work.
            if (sWorkPhone.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("use"));
                xmlElem.Attributes["use"].Value = "WP";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "tel:" + sWorkPhone.Substring(0, 3) + "-" + sWorkPhone.Substring(3, 3) + "-" + sWorkPhone.Substring(6, 4);
                xmlPatientRole.AppendChild(xmlElem);
                bTelFilled = true;
            }
            // Email has no length rule. Any non-empty value is written, also with use "HP", after
            // the phone numbers.
            if (sEmail.Length > 0)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("use"));
                xmlElem.Attributes["use"].Value = "HP";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "mailto://" + sEmail;
                xmlPatientRole.AppendChild(xmlElem);
                bTelFilled = true;
            }
            // When no phone, cell, work phone or email was written, a single telecom with
            // nullFlavor UNK is added so that patientRole still carries a telecom element.
            if (!bTelFilled)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "UNK";
                xmlPatientRole.AppendChild(xmlElem);
            }
            // patient is appended after every telecom, so it is the last child of patientRole.
            xmlPatient = xmlDoc.CreateElement("patient");
            xmlPatientRole.AppendChild(xmlPatient);

            xmlPatientName = xmlDoc.CreateElement("name");
            xmlPatient.AppendChild(xmlPatientName);
            // The first given element is always written, and is empty when no first name was
            // found. The middle initial adds a second given element only when present, and family
            // comes last.
            xmlPatientName.AppendChild(xmlDoc.CreateElement("given")).AppendChild(xmlDoc.CreateTextNode(sFirstName));
            if (sMiddleInitial.Length > 0)
            {
                xmlPatientName.AppendChild(xmlDoc.CreateElement("given")).AppendChild(xmlDoc.CreateTextNode(sMiddleInitial));
            }
            xmlPatientName.AppendChild(xmlDoc.CreateElement("family")).AppendChild(xmlDoc.CreateTextNode(sLastName));

            // administrativeGenderCode is written every time. maritalStatusCode and raceCode below
            // are skipped when their codes are empty.
            xmlElem = xmlDoc.CreateElement("administrativeGenderCode");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = sSex;
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
            xmlElem.Attributes["displayName"].Value = sSex_Desc;
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
            xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.5.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
            xmlElem.Attributes["codeSystemName"].Value = "HL7 AdministrativeGender";
            xmlPatient.AppendChild(xmlElem);

            // Only the date part is written. A dob of 9 March 1975 becomes "19750309", and when no
            // patient row was found this is today's date.
            xmlElem = xmlDoc.CreateElement("birthTime");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value")).Value = dDOB.ToString("yyyyMMdd");
            xmlElem.Attributes["value"].Value = dDOB.ToString("yyyyMMdd");
            xmlPatient.AppendChild(xmlElem);

            // sMaritalStatus is non-empty only when one of the five recognised values matched in
            // the switch above.
            if (sMaritalStatus.Length > 0)
            {
                xmlElem = xmlDoc.CreateElement("maritalStatusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = sMaritalStatus;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = sMaritalStatus_Desc;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.5.2";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlElem.Attributes["codeSystemName"].Value = "HL7 Marital status";
                xmlPatient.AppendChild(xmlElem);
            }

            // The code comes from the race lookup, while displayName is the race text stored for
            // the patient, not text returned by the lookup.
            if (sRaceValue.Length > 0)
            {
                xmlElem = xmlDoc.CreateElement("raceCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = sRaceValue;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = sRaceDesc;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.238";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlElem.Attributes["codeSystemName"].Value = "HL7 Race";
                xmlPatient.AppendChild(xmlElem);
            }
            
            // The languageCommunication block with en-US is written only when no interpreter is
            // required. Patients who need one get no language element at all.
            if (!btRequireInterpreter)
            {
                // This block is appended last inside patient, after any marital and race codes.
                xmlLanguageCommunication = xmlDoc.CreateElement("languageCommunication");
                xmlPatient.AppendChild(xmlLanguageCommunication);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.2";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP/C83";
                xmlLanguageCommunication.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.2.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE/PCC";
                xmlLanguageCommunication.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("languageCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "en-US";
                xmlLanguageCommunication.AppendChild(xmlElem);
            }
        }

        /// <summary>
        /// Writes the author block. It holds a timestamp, then assignedAuthor with an empty id, the
        /// facility's address and numbers, the logged-in user's name, and a representedOrganization
        /// that repeats the facility's name, numbers and address. Values come from one facility
        /// lookup and one user-name lookup. Every facility field falls back to an empty string when
        /// the facility row is missing, so the two addr elements are then written empty.
        /// </summary>
        private void createCCDAuthor(XmlDocument xmlDoc, XmlElement xmlClinicalDocument, int nFacilityId)
        {
            // Phone and fax are both read here. The custodian block further down reads the phone
            // but no fax, so only this block can carry fax numbers.
            string sFacilityName = "", sAddress = "", sCity = "", sState = "", sZip = "", sPhone = "", sFax = "";
            // The author name is the logged-in user, while the address and telecom describe the
            // default facility, not the user.
            string sUserName = Client.Users.GetUserNameById(Client.LoggedUserId);

            // createCCDCustodian fetches the same id again. The two lookups are independent of
            // each other.
            DataRow drFacility = Client.ServiceFacilities.GetById(nFacilityId);
            if (drFacility != null)
            {
                sFacilityName = Convert.ToString(drFacility["name"]);
                sAddress = Convert.ToString(drFacility["address"]);
                sCity = Convert.ToString(drFacility["city"]);
                sState = Convert.ToString(drFacility["state"]);
                sZip = Convert.ToString(drFacility["zip"]);
                sPhone = Convert.ToString(drFacility["phone"]);
                sFax = Convert.ToString(drFacility["fax"]);
            }

            XmlElement xmlAttr = null;
            XmlElement xmlElem = null;
            XmlElement xmlAuthor = null;
            XmlElement xmlAssignedAuthor = null;
            XmlElement xmlRepresentedOrganization = null;

            //Create <author> element and uder...
            xmlAuthor = xmlDoc.CreateElement("author");
            // author is attached to the root at once. Because this helper runs second, it follows
            // recordTarget.
            xmlClinicalDocument.AppendChild(xmlAuthor);
            xmlAttr = xmlDoc.CreateElement("time");
            xmlAttr.Attributes.Append(xmlDoc.CreateAttribute("value"));
            // The author time is read from the clock apart from the header effectiveTime, so the
            // two stamps can differ by however long the earlier helpers took.
            xmlAttr.Attributes["value"].Value = DateTime.Now.ToString("yyyyMMddHHmmss");
            xmlAuthor.AppendChild(xmlAttr);
            // assignedAuthor is built while detached and is attached to author only after its
            // person name has been added. Its id element carries no attributes.
            xmlAssignedAuthor = xmlDoc.CreateElement("assignedAuthor");
            xmlAssignedAuthor.AppendChild(xmlDoc.CreateElement("id"));
            XmlElement xmlAddr = xmlDoc.CreateElement("addr");
            // addr is added before the telecoms, so the children of assignedAuthor run id, addr,
            // telecom, assignedPerson, then representedOrganization.
            xmlAssignedAuthor.AppendChild(xmlAddr);
            // Unlike the patient address, the author addr element is always present. Its address
            // lines are filled only when at least one address field exists, otherwise it is left
            // empty.
            if (sAddress.Length > 0 || sCity.Length > 0 || sState.Length > 0 || sZip.Length > 0)
            {
                xmlAddr.AppendChild(xmlDoc.CreateElement("streetAddressLine")).AppendChild(xmlDoc.CreateTextNode(sAddress));
                xmlAddr.AppendChild(xmlDoc.CreateElement("city")).AppendChild(xmlDoc.CreateTextNode(sCity));
                xmlAddr.AppendChild(xmlDoc.CreateElement("state")).AppendChild(xmlDoc.CreateTextNode(sState));
                xmlAddr.AppendChild(xmlDoc.CreateElement("postalCode")).AppendChild(xmlDoc.CreateTextNode(sZip));
            }
            // Phone and fax follow the same ten-character rule as the patient numbers. A stored
            // value of any other length leaves that telecom out.
            if (sPhone.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "tel:" + sPhone.Substring(0, 3) + "-" + sPhone.Substring(3, 3) + "-" + sPhone.Substring(6, 4);
                xmlAssignedAuthor.AppendChild(xmlElem);
            }
            if (sFax.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "fax:" + sFax.Substring(0, 3) + "-" + sFax.Substring(3, 3) + "-" + sFax.Substring(6, 4);
                xmlAssignedAuthor.AppendChild(xmlElem);
            }
            // The user name becomes plain text inside assignedPerson/name, written as one string
            // and not split into given and family parts.
            xmlAssignedAuthor.AppendChild(xmlDoc.CreateElement("assignedPerson")).AppendChild(xmlDoc.CreateElement("name")).AppendChild(xmlDoc.CreateTextNode(sUserName));
            // From here on, assignedAuthor is part of the tree, so the organization appended to it
            // at the end of the method still appears in the output.
            xmlAuthor.AppendChild(xmlAssignedAuthor);

            // The organization element is filled while detached. Its children are name, telecoms
            // and addr, in that order.
            xmlRepresentedOrganization = xmlDoc.CreateElement("representedOrganization");
            xmlRepresentedOrganization.AppendChild(xmlDoc.CreateElement("name")).AppendChild(xmlDoc.CreateTextNode(sFacilityName));
            // The organization's telecoms repeat the facility phone and fax from assignedAuthor.
            // Both use the "tel:" prefix here, where the author's fax above uses "fax:".
            if (sPhone.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "tel:" + sPhone.Substring(0, 3) + "-" + sPhone.Substring(3, 3) + "-" + sPhone.Substring(6, 4);
                xmlRepresentedOrganization.AppendChild(xmlElem);
            }
            if (sFax.Length == 10)
            {
                xmlElem = xmlDoc.CreateElement("telecom");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "tel:" + sFax.Substring(0, 3) + "-" + sFax.Substring(3, 3) + "-" + sFax.Substring(6, 4);
                xmlRepresentedOrganization.AppendChild(xmlElem);
            }

            // xmlAddr now refers to a new addr element. The one created earlier is already
            // attached to assignedAuthor and keeps its content.
            xmlAddr = xmlDoc.CreateElement("addr");
            xmlRepresentedOrganization.AppendChild(xmlAddr);
            if (sAddress.Length > 0 || sCity.Length > 0 || sState.Length > 0 || sZip.Length > 0)
            {
                xmlAddr.AppendChild(xmlDoc.CreateElement("streetAddressLine")).AppendChild(xmlDoc.CreateTextNode(sAddress));
                xmlAddr.AppendChild(xmlDoc.CreateElement("city")).AppendChild(xmlDoc.CreateTextNode(sCity));
                xmlAddr.AppendChild(xmlDoc.CreateElement("state")).AppendChild(xmlDoc.CreateTextNode(sState));
                xmlAddr.AppendChild(xmlDoc.CreateElement("postalCode")).AppendChild(xmlDoc.CreateTextNode(sZip));
            }

            // representedOrganization is attached inside assignedAuthor after the person, so it
            // follows assignedPerson in the output.
            xmlAssignedAuthor.AppendChild(xmlRepresentedOrganization);
        }

        /// <summary>
        /// Writes the custodian block from its own facility lookup: custodian, then
        /// assignedCustodian, then representedCustodianOrganization with an empty id, the facility
        /// name, a phone telecom and an addr. There is no fax and no person here. Every value falls
        /// back to an empty string when the facility row is missing.
        /// </summary>
        private void createCCDCustodian(XmlDocument xmlDoc, XmlElement xmlClinicalDocument, int nFacilityId)
        {
            string sFacilityName = "", sAddress = "", sCity = "", sState = "", sZip = "", sPhone = "";

            // The facility id is the same one the author block used. If the row is missing, the
            // name element is still written, with empty text.
            DataRow drFacility = Client.ServiceFacilities.GetById(nFacilityId);
            if (drFacility != null)
            {
                sFacilityName = Convert.ToString(drFacility["name"]);
                sAddress = Convert.ToString(drFacility["address"]);
                sCity = Convert.ToString(drFacility["city"]);
                sState = Convert.ToString(drFacility["state"]);
                sZip = Convert.ToString(drFacility["zip"]);
                sPhone = Convert.ToString(drFacility["phone"]);
            }

            XmlElement xmlAttr = null;
            XmlElement xmlCustodian = null;
            XmlElement xmlAssignedCustodian = null;
            XmlElement xmlRepresentedCustodianOrganization = null;
            XmlElement xmlAddr = null;

            xmlCustodian = xmlDoc.CreateElement("custodian");
            xmlClinicalDocument.AppendChild(xmlCustodian);

            xmlAssignedCustodian = xmlDoc.CreateElement("assignedCustodian");
            xmlCustodian.AppendChild(xmlAssignedCustodian);

            xmlRepresentedCustodianOrganization = xmlDoc.CreateElement("representedCustodianOrganization");
            // The organization's children come in the order id, name, telecom, addr. Each is
            // appended in that sequence, and the last two are added after the organization is
            // already attached to assignedCustodian.
            xmlRepresentedCustodianOrganization.AppendChild(xmlDoc.CreateElement("id"));
            xmlRepresentedCustodianOrganization.AppendChild(xmlDoc.CreateElement("name")).AppendChild(xmlDoc.CreateTextNode(sFacilityName));
            xmlAssignedCustodian.AppendChild(xmlRepresentedCustodianOrganization);

            // The telecom is written only for a ten-character phone and has no use attribute.
            if (sPhone.Length == 10)
            {
                xmlAttr = xmlDoc.CreateElement("telecom");
                xmlAttr.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlAttr.Attributes["value"].Value = "tel:" + sPhone.Substring(0, 3) + "-" + sPhone.Substring(3, 3) + "-" + sPhone.Substring(6, 4);
                xmlRepresentedCustodianOrganization.AppendChild(xmlAttr);
            }

            // As in the author block, the custodian always gets an addr element, which stays empty
            // when the facility has no address data.
            xmlAddr = xmlDoc.CreateElement("addr");
            xmlRepresentedCustodianOrganization.AppendChild(xmlAddr);

            if (sAddress.Length > 0 || sCity.Length > 0 || sState.Length > 0 || sZip.Length > 0)
            {
                xmlAddr.AppendChild(xmlDoc.CreateElement("streetAddressLine")).AppendChild(xmlDoc.CreateTextNode(sAddress));
                xmlAddr.AppendChild(xmlDoc.CreateElement("city")).AppendChild(xmlDoc.CreateTextNode(sCity));
                xmlAddr.AppendChild(xmlDoc.CreateElement("state")).AppendChild(xmlDoc.CreateTextNode(sState));
                xmlAddr.AppendChild(xmlDoc.CreateElement("postalCode")).AppendChild(xmlDoc.CreateTextNode(sZip));
            }
        }

        /// <summary>
        /// Adds documentationOf with a single serviceEvent. When the patient's creation date passes
        /// the year check below, the event carries a low and high period running from that date to
        /// the current time. Otherwise serviceEvent holds only its classCode.
        /// </summary>
        private void createCCDDocumentationOf(XmlDocument xmlDoc, XmlElement xmlClinicalDocument, int nPatientId, int nProviderId, int nFacilityId)
        {
            // The creation date is used both for the year check and for the low value.
            DateTime dateBegin = Client.Patients.GetCreateDateById(nPatientId);
            DateTime dateEnd = System.DateTime.Now;
            XmlElement xmlElem = null;
            XmlElement xmlDocumentationOf = null;
            XmlElement xmlServiceEvent = null;
            XmlElement xmlEffectiveTime = null;

            xmlDocumentationOf = xmlDoc.CreateElement("documentationOf");
            xmlClinicalDocument.AppendChild(xmlDocumentationOf);
            xmlServiceEvent = xmlDoc.CreateElement("serviceEvent");
            xmlServiceEvent.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
            // The classCode is a constant, the same for every patient.
            xmlServiceEvent.Attributes["classCode"].Value = "PCPR";
            xmlDocumentationOf.AppendChild(xmlServiceEvent);

            // A patient creation date in the year 2000 or earlier is treated as unusable, and the
            // service event is then written with no effectiveTime at all. Otherwise the care
            // period runs from that creation date to now.
            if (dateBegin.Year > 2000)
            {
                xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                xmlServiceEvent.AppendChild(xmlEffectiveTime);

                xmlElem = xmlDoc.CreateElement("low");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                // Both bounds have second precision. A patient created on 1 June 2010 at 08:30:00
                // gives low "20100601083000", and high is the time of this call in the same
                // format.
                xmlElem.Attributes["value"].Value = dateBegin.ToString("yyyyMMddHHmmss");
                xmlEffectiveTime.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("high");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = dateEnd.ToString("yyyyMMddHHmmss");
                xmlEffectiveTime.AppendChild(xmlElem);
            }
        }

        /// <summary>
        /// Creates the body wrapper: a component appended to the root that holds a structuredBody.
        /// The structuredBody is returned so that each section helper can append its own component
        /// to it. The caller runs this after documentationOf, so the body follows every header
        /// block.
        /// </summary>
        private XmlElement createCCDComponentStructureBody(XmlDocument xmlDoc, XmlElement xmlClinicalDocument)
        {
            XmlElement xmlComponent = null;
            XmlElement xmlStructuredBody = null;

            xmlComponent = xmlDoc.CreateElement("component");
            xmlClinicalDocument.AppendChild(xmlComponent);

            xmlStructuredBody = xmlDoc.CreateElement("structuredBody");
            xmlComponent.AppendChild(xmlStructuredBody);

            return xmlStructuredBody;
        }

        /// <summary>
        /// Writes the allergy section. It has constant section identifiers and title, then a
        /// four-column table with one row per allergy. After that comes one entry per allergy,
        /// holding an act, an allergy observation, an optional reaction observation and a status
        /// observation. The table and the entries both walk the same DataSet rows in the same
        /// order. An empty result leaves the table body empty and adds no entries.
        /// </summary>
        private void createCCDComponentAllergies(XmlDocument xmlDoc, XmlElement xmlStructuredBody, int nPatientId)
        {
            // Only allergies returned by GetNotUpToDateByPatientId are exported, and the same rows
            // feed both the table and the entries.
            DataSet dsAllergies = Client.ClinicalAllergies.GetNotUpToDateByPatientId(nPatientId);
            XmlElement xmlElem = null;
            XmlElement xmlComponent;
            XmlElement xmlSection;
            XmlElement xmlText;
            XmlElement xmlTable;
            XmlElement xmlThead;
            XmlElement xmlHeaderRow;
            XmlElement xmlTBody;

            //Create component
            xmlComponent = xmlDoc.CreateElement("component");
            // Every section is wrapped in its own component under structuredBody. An XML comment
            // naming the section is the component's first child and comes before section.
            xmlStructuredBody.AppendChild(xmlComponent);
            xmlComponent.AppendChild(xmlDoc.CreateComment("Allergies/Reactions"));
            xmlSection = xmlDoc.CreateElement("section");
            xmlComponent.AppendChild(xmlSection);

            // The three templateId elements are written in a fixed order and are followed by an
            // XML comment inside the section.
            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.102";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP/C83";
            xmlSection.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.3.13";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
            xmlSection.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.2";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HL7 CCD";
            xmlSection.AppendChild(xmlElem);
            xmlSection.AppendChild(xmlDoc.CreateComment("Allergies/Reactions section template"));

            // The section code and its display name are constants, so the section is labelled the
            // same way for every patient.
            xmlElem = xmlDoc.CreateElement("code");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "48765-2";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
            xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
            xmlElem.Attributes["codeSystemName"].Value = "LOINC";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
            xmlElem.Attributes["displayName"].Value = "Allergies";
            xmlSection.AppendChild(xmlElem);

            xmlSection.AppendChild(xmlDoc.CreateElement("title")).AppendChild(xmlDoc.CreateTextNode("Allergies and Adverse Reactions"));
            xmlText = xmlDoc.CreateElement("text");
            xmlSection.AppendChild(xmlText);

            // The border and width attributes are constants. The table holds one header row and
            // one body row per allergy.
            xmlTable = xmlDoc.CreateElement("table");
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("border"));
            xmlTable.Attributes["border"].Value = "1";
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("width"));
            xmlTable.Attributes["width"].Value = "100%";
            xmlText.AppendChild(xmlTable);

            xmlThead = xmlDoc.CreateElement("thead");
            xmlTable.AppendChild(xmlThead);

            // The header has four cells, and every body row below adds exactly four td cells.
            // Changing one side means changing the other.
            xmlHeaderRow = xmlDoc.CreateElement("tr");
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Type"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Substance"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Reaction"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Status"));
            xmlThead.AppendChild(xmlHeaderRow);

            xmlTBody = xmlDoc.CreateElement("tbody");
            xmlTable.AppendChild(xmlTBody);
            // The display table and the coded entries come from two separate passes over the same
            // rows. Entries are appended to the section after the text element, so they follow the
            // whole table.
            foreach (DataRow drA in dsAllergies.Tables[0].Rows)
            {
                // The DataRow indexer returns DBNull for a null column, and DBNull.ToString gives
                // an empty string. A missing allergy or reaction text therefore gives an empty
                // cell, not an error.
                string sAllergy = drA["allergy"].ToString();
                string sReaction = drA["reaction"].ToString();
                // "active" must be non-null, because Convert.ToBoolean on DBNull throws.
                string sActive = Convert.ToBoolean(drA["active"])?"Active":"Inactive";
                // The Type cell holds the same literal for every row. Nothing in the row selects a
                // different type.
                string sType = "Drug allergy (disorder)";
                // xmlHeaderRow is reused for body rows. Each pass creates a new tr and appends it
                // to tbody.
                xmlHeaderRow = xmlDoc.CreateElement("tr");
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sType));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sAllergy));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sReaction));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sActive));
                xmlTBody.AppendChild(xmlHeaderRow);
            }
            //Create entry
            foreach (DataRow drA in dsAllergies.Tables[0].Rows)
            {
                // The allergy id is taken from column 0 of the row and is used to fetch the
                // entry's GUID.
                int nAllergyId = Convert.ToInt32(drA[0].ToString());
                // The allergy observation's code pair is the same for every entry, and its display
                // text differs from the Type text shown in the table.
                string sAllergyType = "Propensity to adverse reactions (disorder)";
                string sAllergyTypeCode = "420134006";
                // sAllergyTypeSectionId is always empty here, so only the nullFlavor UNK code
                // branch below runs, and the substance appears only as the playingEntity name.
                string sAllergyTypeSectionId = "";
                // sAllergy ends up as the playingEntity name. sReaction appears only as the
                // displayName of the reaction value.
                string sAllergy = drA["allergy"].ToString();
                string sReaction = drA["reaction"].ToString();
                // The reaction sub-observation is written only when a SNOMED reaction code exists.
                // Reactions that have text but no code get no manifestation entry.
                string sCode = drA["ReactionSnomed"].ToString();
                string sActive = Convert.ToBoolean(drA["active"])?"Active":"Inactive";
                // The status code is chosen from the same flag as the Active/Inactive text, so the
                // code and displayName always agree.
                string sActiveCode = Convert.ToBoolean(drA["active"]) ? "55561003" : "73425007";

                // There is one GUID lookup per allergy. The value becomes the root of the allergy
                // observation's id, while the act's own id element is left empty.
                string sGuid = Client.ClinicalAllergies.GetGuidById(nAllergyId);

                XmlElement xmlEntry = null;
                XmlElement xmlAct = null;
                XmlElement xmlObservationRel = null;
                XmlElement xmlObservation = null;
                XmlElement xmlCode = null;
                XmlElement xmlSubObservation = null;
                XmlElement xmlEffectiveTime = null;
                XmlElement xmlParticipant = null;
                XmlElement xmlParticipantRole = null;
                XmlElement xmlPlayingEntity = null;

                // The entry is attached to the section before its act is built. Entries therefore
                // appear in row order, after the text element.
                xmlEntry = xmlDoc.CreateElement("entry");
                xmlEntry.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlEntry.Attributes["typeCode"].Value = "DRIV";
                xmlSection.AppendChild(xmlEntry);

                // The act wraps everything for one allergy. It holds four templateIds, an XML
                // comment, an empty id, a code with nullFlavor NA, a completed status and an
                // effectiveTime whose bounds are both unknown.
                xmlAct = xmlDoc.CreateElement("act");
                xmlAct.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlAct.Attributes["classCode"].Value = "ACT";
                xmlAct.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlAct.Attributes["moodCode"].Value = "EVN";
                xmlEntry.AppendChild(xmlAct);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.27";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "CCD";
                xmlAct.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.6";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                xmlAct.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.5.3";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlAct.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.5.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlAct.AppendChild(xmlElem);
                xmlAct.AppendChild(xmlDoc.CreateComment("Allergy act template"));

                xmlElem = xmlDoc.CreateElement("id");
                xmlAct.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "NA";
                xmlAct.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlAct.AppendChild(xmlElem);

                // Both bounds are written as nullFlavor UNK, so no onset or end date for the
                // allergy is exported.
                xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                xmlAct.AppendChild(xmlEffectiveTime);

                xmlElem = xmlDoc.CreateElement("low");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "UNK";
                xmlEffectiveTime.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("high");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "UNK";
                xmlEffectiveTime.AppendChild(xmlElem);
                // The SUBJ relationship carries the allergy observation itself. inversionInd is
                // written as the string "false".
                xmlObservationRel = xmlDoc.CreateElement("entryRelationship");
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlObservationRel.Attributes["typeCode"].Value = "SUBJ";
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("inversionInd"));
                xmlObservationRel.Attributes["inversionInd"].Value = "false";
                xmlAct.AppendChild(xmlObservationRel);
                xmlObservation = xmlDoc.CreateElement("observation");
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlObservation.Attributes["classCode"].Value = "OBS";
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlObservation.Attributes["moodCode"].Value = "EVN";
                xmlObservationRel.AppendChild(xmlObservation);

                // These three templateIds carry only a root attribute, unlike the act's
                // templateIds, which also name an assigning authority.
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.6";
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.5";
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.28";
                xmlObservation.AppendChild(xmlElem);
                xmlObservation.AppendChild(xmlDoc.CreateComment("Allergy observation template. NOTE that the HITSP/C83 requirement for code (i.e. allergy type) differs from the IHE PCC recommendation for code."));
                xmlElem = xmlDoc.CreateElement("id");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = sGuid;
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = sAllergyTypeCode;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = sAllergyType;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlElem.Attributes["codeSystemName"].Value = "SNOMED CT";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlObservation.AppendChild(xmlElem);
                xmlText = xmlDoc.CreateElement("text");
                xmlObservation.AppendChild(xmlText);
                xmlElem = xmlDoc.CreateElement("reference");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "PtrToValueInSectionText";
                xmlText.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlObservation.AppendChild(xmlElem);
                // The observation's effectiveTime has only a low bound, marked unknown, and no
                // high bound.
                xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                xmlObservation.AppendChild(xmlEffectiveTime);
                xmlElem = xmlDoc.CreateElement("low");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "UNK";
                xmlEffectiveTime.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("value");
                // This xsi:type attribute is created from a qualified name string without a
                // namespace URI, unlike xsi:schemaLocation on the root element.
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                xmlElem.Attributes["xsi:type"].Value = "CD";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "NA";
                xmlObservation.AppendChild(xmlElem);

                xmlObservation.AppendChild(xmlDoc.CreateComment("Note that IHE/PCC and HITSP/C32 differ in how to represent the drug, substance, or food that one is allergic to. IHE/PCC expects to see that information in <value> and HITSP/C32 expects to see it in <participant>."));
                // The substance is carried through participant, participantRole and playingEntity.
                // participantRole also gets empty addr and telecom elements ahead of
                // playingEntity.
                xmlParticipant = xmlDoc.CreateElement("participant");
                xmlParticipant.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlParticipant.Attributes["typeCode"].Value = "CSM";
                xmlObservation.AppendChild(xmlParticipant);
                xmlParticipantRole = xmlDoc.CreateElement("participantRole");
                xmlParticipantRole.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlParticipantRole.Attributes["classCode"].Value = "MANU";
                xmlParticipantRole.AppendChild(xmlDoc.CreateElement("addr"));
                xmlParticipantRole.AppendChild(xmlDoc.CreateElement("telecom"));
                xmlParticipant.AppendChild(xmlParticipantRole);
                xmlPlayingEntity = xmlDoc.CreateElement("playingEntity");
                xmlPlayingEntity.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlPlayingEntity.Attributes["classCode"].Value = "MMAT";
                xmlParticipantRole.AppendChild(xmlPlayingEntity);
                if (sAllergyTypeSectionId.Length > 0)
                {
                    xmlCode = xmlDoc.CreateElement("code");
                    xmlCode.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlCode.Attributes["code"].Value = sAllergyTypeSectionId;
                    xmlCode.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                    xmlCode.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.88";
                    xmlCode.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                    xmlCode.Attributes["displayName"].Value = sAllergy;
                    xmlText = xmlDoc.CreateElement("originalText");
                    xmlElem = xmlDoc.CreateElement("reference");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = "PtrToValueInSectionText";
                    xmlText.AppendChild(xmlElem);
                    xmlCode.AppendChild(xmlText);
                    xmlPlayingEntity.AppendChild(xmlCode);
                }
                else
                {
                    xmlCode = xmlDoc.CreateElement("code");
                    xmlCode.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                    xmlCode.Attributes["nullFlavor"].Value = "UNK";
                    xmlText = xmlDoc.CreateElement("originalText");
                    xmlElem = xmlDoc.CreateElement("reference");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = "PtrToValueInSectionText";
                    xmlText.AppendChild(xmlElem);
                    xmlCode.AppendChild(xmlText);
                    xmlPlayingEntity.AppendChild(xmlCode);
                }
                // The name element follows the code, so playingEntity holds code, then name.
                xmlPlayingEntity.AppendChild(xmlDoc.CreateElement("name")).AppendChild(xmlDoc.CreateTextNode(sAllergy));
                if (sCode.Length > 0)
                {
                    xmlObservationRel = xmlDoc.CreateElement("entryRelationship");
                    xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                    xmlObservationRel.Attributes["typeCode"].Value = "MFST";
                    xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("inversionInd"));
                    xmlObservationRel.Attributes["inversionInd"].Value = "true";
                    xmlObservation.AppendChild(xmlObservationRel);
                    xmlSubObservation = xmlDoc.CreateElement("observation");
                    xmlSubObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                    xmlSubObservation.Attributes["classCode"].Value = "OBS";
                    xmlSubObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                    xmlSubObservation.Attributes["moodCode"].Value = "EVN";
                    xmlObservationRel.AppendChild(xmlSubObservation);
                    xmlElem = xmlDoc.CreateElement("templateId");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                    xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.54";
                    xmlSubObservation.AppendChild(xmlElem);
                    xmlSubObservation.AppendChild(xmlDoc.CreateComment("Reaction observation template"));
                    xmlElem = xmlDoc.CreateElement("code");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlElem.Attributes["code"].Value = "ASSERTION";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                    xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.5.4";
                    xmlSubObservation.AppendChild(xmlElem);
                    xmlElem = xmlDoc.CreateElement("statusCode");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlElem.Attributes["code"].Value = "completed";
                    xmlSubObservation.AppendChild(xmlElem);
                    xmlElem = xmlDoc.CreateElement("value");
                    // The attribute here is named "xsi:type", like the other value elements in
                    // this file.
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                    xmlElem.Attributes["xsi:type"].Value = "CD";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlElem.Attributes["code"].Value = sCode;
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                    xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                    xmlElem.Attributes["displayName"].Value = sReaction;
                    xmlSubObservation.AppendChild(xmlElem);
                }
                // The status relationship is appended after the optional reaction relationship. An
                // entry with a reaction code lists the reaction first and the status second.
                // Without one, the status is the only nested relationship.
                xmlObservationRel = xmlDoc.CreateElement("entryRelationship");
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlObservationRel.Attributes["typeCode"].Value = "REFR";
                xmlObservation.AppendChild(xmlObservationRel);
                // xmlSubObservation now refers to a new element. The reaction observation created
                // above is already attached and keeps its content.
                xmlSubObservation = xmlDoc.CreateElement("observation");
                xmlSubObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlSubObservation.Attributes["classCode"].Value = "OBS";
                xmlSubObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlSubObservation.Attributes["moodCode"].Value = "EVN";
                xmlObservationRel.AppendChild(xmlSubObservation);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.39";
                xmlSubObservation.AppendChild(xmlElem);
                xmlSubObservation.AppendChild(xmlDoc.CreateComment("Alert status observation template "));
                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "33999-4";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = "Status";
                xmlSubObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlSubObservation.AppendChild(xmlElem);
                // The status value has type CE. For example, an active allergy gives code 55561003
                // with displayName "Active", and an inactive one gives 73425007 with "Inactive".
                xmlElem = xmlDoc.CreateElement("value");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                xmlElem.Attributes["xsi:type"].Value = "CE";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = sActiveCode;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = sActive;
                xmlSubObservation.AppendChild(xmlElem);
            }
        }

        /// <summary>
        /// Writes the problem section from every diagnosis row returned for the patient. It builds
        /// a three-column table whose rows carry CondID ids, then one entry per row. Each entry
        /// holds a problem act, a problem observation whose text reference points back to its table
        /// row, and a nested status observation. Both passes walk the same DataSet. Active and
        /// inactive diagnoses take different branches for the status code and for the act's high
        /// bound.
        /// </summary>
        private void createCCDComponentDiagnosis(XmlDocument xmlDoc, XmlElement xmlStructuredBody, int nPatientId)
        {
            // No filter is applied here: each returned row gets a table row and an entry, whether
            // active or not.
            DataSet dsPatientDiagnosis = Client.ClinicalDiagnoses.GetByPatientId(nPatientId);
            XmlElement xmlElem = null;
            XmlElement xmlComponent;
            XmlElement xmlSection;
            XmlElement xmlText;
            XmlElement xmlTable;
            XmlElement xmlThead;
            XmlElement xmlHeaderRow;
            XmlElement xmlTBody;

            //Create diagnosis components
            xmlComponent = xmlDoc.CreateElement("component");
            xmlStructuredBody.AppendChild(xmlComponent);
            xmlComponent.AppendChild(xmlDoc.CreateComment("Problems"));
            xmlSection = xmlDoc.CreateElement("section");
            xmlComponent.AppendChild(xmlSection);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.103";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP/C83";
            xmlSection.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.3.6";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
            xmlSection.AppendChild(xmlElem);
            
            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.11";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HL7 CCD";
            xmlSection.AppendChild(xmlElem);
            xmlSection.AppendChild(xmlDoc.CreateComment("Problems section template"));

            xmlElem = xmlDoc.CreateElement("code");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "11450-4";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
            xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
            xmlElem.Attributes["codeSystemName"].Value = "LOINC";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
            xmlElem.Attributes["displayName"].Value = "Problem list";
            xmlSection.AppendChild(xmlElem);

            xmlSection.AppendChild(xmlDoc.CreateElement("title")).AppendChild(xmlDoc.CreateTextNode("Problems"));
            xmlText = xmlDoc.CreateElement("text");
            xmlSection.AppendChild(xmlText);
            xmlTable = xmlDoc.CreateElement("table");
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("border"));
            xmlTable.Attributes["border"].Value = "1";
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("width"));
            xmlTable.Attributes["width"].Value = "100%";
            xmlText.AppendChild(xmlTable);
            xmlThead = xmlDoc.CreateElement("thead");
            xmlTable.AppendChild(xmlThead);
            // There are three header cells, matched by exactly three td cells in every body row
            // below.
            xmlHeaderRow = xmlDoc.CreateElement("tr");
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Problem"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Effective Dates"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Problem Status"));
            
            xmlThead.AppendChild(xmlHeaderRow);

            xmlTBody = xmlDoc.CreateElement("tbody");
            xmlTable.AppendChild(xmlTBody);
            foreach (DataRow drPatientDiagnosis in dsPatientDiagnosis.Tables[0].Rows)
            {
                // Each table row gets ID "CondID-" plus the diagnosis id. The observation text
                // reference "#CondID-…" below points back to this row, so both must be built from
                // the same id.
                string sProblemId = "CondID-" + drPatientDiagnosis["cdiagnosisid"].ToString();
                string sProblem, sStartDate, sStatus;
                DateTime dateStartDate;
                // The effective-dates cell uses the "MMM d, yyyy" pattern with the current
                // culture, for example "Mar 5, 2011". The coded entries use yyyyMMdd instead.
                dateStartDate = Convert.ToDateTime(drPatientDiagnosis["entrydate"]);
                sStartDate = dateStartDate.ToString("MMM d, yyyy");
                sProblem = drPatientDiagnosis["description"].ToString();
                // Convert.ToBoolean throws on DBNull, so every diagnosis row needs the active flag
                // set. The same column also drives the status branch in the entries loop.
                sStatus = Convert.ToBoolean(drPatientDiagnosis["active"]) ? "Active" : "Inactive"; ;
                xmlHeaderRow = xmlDoc.CreateElement("tr");
                xmlHeaderRow.Attributes.Append(xmlDoc.CreateAttribute("ID"));
                xmlHeaderRow.Attributes["ID"].Value = sProblemId;
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sProblem));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sStartDate));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sStatus));
                xmlTBody.AppendChild(xmlHeaderRow);
            }
            //Create diagnosis entries
            foreach (DataRow drPatientDiagnosis in dsPatientDiagnosis.Tables[0].Rows)
            {
                // The entry loop takes the id from column 0, while the table loop reads
                // "cdiagnosisid". The "#CondID-" references resolve only if column 0 is that same
                // id.
                int nProblemId = Convert.ToInt32(drPatientDiagnosis[0].ToString());
                string sProblemId = "CondID-" + nProblemId.ToString();
                // An empty diagcode column leads to the value branch further down, whose
                // translation is unknown.
                string sCode = drPatientDiagnosis["diagcode"].ToString();
                string sProblem = drPatientDiagnosis["description"].ToString();
                // entrydate is converted in both loops, so it must be non-null on every row, or
                // the conversion throws.
                DateTime dateStartDate = Convert.ToDateTime(drPatientDiagnosis["entrydate"]);
                // Convert.ToDateTime throws on DBNull, so this row must always carry an endDate
                // value. An unset date is expected to arrive as a year of 1900 or earlier, which
                // the checks below treat as missing.
                DateTime dateEndDate = Convert.ToDateTime(drPatientDiagnosis["endDate"]);
                string sActiveCode, sStatus, sStatusCode;
                // Active problems use statusCode "active". Inactive ones use "completed". The
                // SNOMED code paired with each display text is reused in the status observation at
                // the end of the entry.
                if (Convert.ToBoolean(drPatientDiagnosis["active"]))
                {
                    sActiveCode = "Active";
                    sStatusCode = "active";
                    sStatus = "55561003";
                }
                else
                {
                    sActiveCode = "Inactive";
                    sStatusCode = "completed";
                    sStatus = "73425007";
                }

                // The same GUID is written as the id root of both the act and the problem
                // observation inside it.
                string sGuid = Client.ClinicalDiagnoses.GetGuidById(nProblemId);
                XmlElement xmlEntry = null;
                XmlElement xmlAct = null;
                XmlElement xmlStatus = null;
                XmlElement xmlEffectiveTime = null;
                XmlElement xmlObservationRel = null;
                XmlElement xmlObservation = null;
                XmlElement xmlCode = null;
                XmlElement xmlValue = null;

                xmlEntry = xmlDoc.CreateElement("entry");
                xmlEntry.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlEntry.Attributes["typeCode"].Value = "DRIV";
                xmlSection.AppendChild(xmlEntry);

                // The act holds four templateIds, an XML comment, the GUID id, a code with
                // nullFlavor NA, the status code and an effectiveTime.
                xmlAct = xmlDoc.CreateElement("act");
                xmlAct.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlAct.Attributes["classCode"].Value = "ACT";
                xmlAct.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlAct.Attributes["moodCode"].Value = "EVN";
                xmlEntry.AppendChild(xmlAct);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.7";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                xmlAct.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.27";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "CCD";
                xmlAct.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.5.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlAct.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.5.2";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlAct.AppendChild(xmlElem);
                xmlAct.AppendChild(xmlDoc.CreateComment(" Problem act template "));

                xmlElem = xmlDoc.CreateElement("id");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = sGuid;
                xmlAct.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                xmlElem.Attributes["nullFlavor"].Value = "NA";
                xmlAct.AppendChild(xmlElem);
                
                xmlStatus = xmlDoc.CreateElement("statusCode");
                xmlStatus.Attributes.Append(xmlDoc.CreateAttribute("code"));
                // For example, an inactive diagnosis writes statusCode "completed" here. Its
                // status observation at the end of the entry then shows code 73425007 with text
                // "Inactive".
                xmlStatus.Attributes["code"].Value = sStatusCode;
                xmlAct.AppendChild(xmlStatus);
                xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                xmlAct.AppendChild(xmlEffectiveTime);
                xmlElem = xmlDoc.CreateElement("low");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                // For example, an entrydate of 5 March 2011 gives low "20110305". The table shows
                // the same date as "Mar 5, 2011".
                xmlElem.Attributes["value"].Value = dateStartDate.ToString("yyyyMMdd");
                xmlEffectiveTime.AppendChild(xmlElem);
                // On the problem act, only non-active problems get a high bound. It is the end
                // date when that date's year is after 1900, otherwise nullFlavor UNK. An active
                // problem's act has only a low bound.
                if (sStatusCode.CompareTo("active") != 0)
                {
                    // For an inactive problem, an endDate of 15 January 2012 gives high
                    // "20120115". An endDate of 1 January 1900 gives a high with nullFlavor UNK.
                    if (dateEndDate.Year > 1900)
                    {
                        xmlElem = xmlDoc.CreateElement("high");
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                        xmlElem.Attributes["value"].Value = dateEndDate.ToString("yyyyMMdd");
                        xmlEffectiveTime.AppendChild(xmlElem);
                    }
                    else
                    {
                        xmlElem = xmlDoc.CreateElement("high");
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                        xmlElem.Attributes["nullFlavor"].Value = "UNK";
                        xmlEffectiveTime.AppendChild(xmlElem);
                    }
                    
                }

                // The SUBJ relationship holds the problem observation. inversionInd is written as
                // the string "false".
                xmlObservationRel = xmlDoc.CreateElement("entryRelationship");
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlObservationRel.Attributes["typeCode"].Value = "SUBJ";
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("inversionInd"));
                xmlObservationRel.Attributes["inversionInd"].Value = "false";
                xmlAct.AppendChild(xmlObservationRel);
                xmlObservation = xmlDoc.CreateElement("observation");
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlObservation.Attributes["classCode"].Value = "OBS";
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlObservation.Attributes["moodCode"].Value = "EVN";
                xmlObservationRel.AppendChild(xmlObservation);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.28";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "CCD";
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.5";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlObservation.AppendChild(xmlElem);
                xmlObservation.AppendChild(xmlDoc.CreateComment("Problem observation template - NOT episode template"));
                xmlElem = xmlDoc.CreateElement("id");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = sGuid;
                xmlObservation.AppendChild(xmlElem);
                // The observation code is a constant pair, the same for every problem. The problem
                // itself is identified by the value element further down.
                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "64572001";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = "Condition";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlElem.Attributes["codeSystemName"].Value = "SNOMED-CT";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlObservation.AppendChild(xmlElem);
                xmlText = xmlDoc.CreateElement("text");
                xmlObservation.AppendChild(xmlText);
                xmlElem = xmlDoc.CreateElement("reference");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                // This reference targets the table row built from the same diagnosis. For example,
                // id 42 gives "#CondID-42" here and ID "CondID-42" on the row.
                xmlElem.Attributes["value"].Value = "#" + sProblemId;
                xmlText.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlObservation.AppendChild(xmlElem);
                xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                xmlObservation.AppendChild(xmlEffectiveTime);
                xmlElem = xmlDoc.CreateElement("low");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = dateStartDate.ToString("yyyyMMdd");
                xmlEffectiveTime.AppendChild(xmlElem);
                // The problem observation takes the end date whenever its year is after 1900,
                // whatever the status. Years of 1900 or earlier are treated as "no end date
                // recorded" and the high element is omitted.
                if (dateEndDate.Year > 1900)
                {
                    xmlElem = xmlDoc.CreateElement("high");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = dateEndDate.ToString("yyyyMMdd");
                    xmlEffectiveTime.AppendChild(xmlElem);
                }
                // With an ICD-9-CM code, the value carries nullFlavor OTH and the real code goes
                // in a translation. Without a code, the translation itself is nullFlavor UNK. In
                // both cases a value element is always present.
                if (sCode.Length > 0)
                {
                    // For example, diagcode "123.4" with description "Sample problem" gives a
                    // value with nullFlavor OTH, holding a translation with code "123.4" and
                    // displayName "Sample problem".
                    xmlValue = xmlDoc.CreateElement("value");
                    xmlValue.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                    xmlValue.Attributes["xsi:type"].Value = "CD";
                    xmlValue.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                    xmlValue.Attributes["nullFlavor"].Value = "OTH";
                    xmlElem = xmlDoc.CreateElement("translation");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlElem.Attributes["code"].Value = sCode;
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                    xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.103";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                    xmlElem.Attributes["displayName"].Value = sProblem;
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                    xmlElem.Attributes["codeSystemName"].Value = "ICD-9CM (diagnoses)";
                    xmlValue.AppendChild(xmlElem);
                    xmlObservation.AppendChild(xmlValue);
                }
                else
                {
                    xmlValue = xmlDoc.CreateElement("value");
                    xmlValue.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                    xmlValue.Attributes["xsi:type"].Value = "CD";
                    xmlValue.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                    xmlValue.Attributes["nullFlavor"].Value = "OTH";
                    xmlElem = xmlDoc.CreateElement("translation");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                    xmlElem.Attributes["nullFlavor"].Value = "UNK";
                    xmlValue.AppendChild(xmlElem);
                    xmlObservation.AppendChild(xmlValue);
                }
                // From here on, xmlObservation refers to the nested status observation. Anything
                // appended to xmlObservation after this point lands in the status observation, not
                // in the problem observation.
                xmlObservationRel = xmlDoc.CreateElement("entryRelationship");
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlObservationRel.Attributes["typeCode"].Value = "REFR";
                xmlObservation.AppendChild(xmlObservationRel);
                xmlObservation = xmlDoc.CreateElement("observation");
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlObservation.Attributes["classCode"].Value = "OBS";
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlObservation.Attributes["moodCode"].Value = "EVN";
                xmlObservationRel.AppendChild(xmlObservation);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.50";
                xmlObservation.AppendChild(xmlElem);
                xmlObservation.AppendChild(xmlDoc.CreateComment(" Problem status observation template "));
                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "33999-4";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = "Status";
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("value");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                xmlElem.Attributes["xsi:type"].Value = "CE";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                // In this method sStatus carries the numeric code and sActiveCode the display
                // text. The allergy and medication sections use similar names the other way round.
                xmlElem.Attributes["code"].Value = sStatus;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = sActiveCode;
                xmlObservation.AppendChild(xmlElem);
            }
        }

        /// <summary>
        /// Writes the medication section. It builds a table with an optional End Date column, then
        /// one substanceAdministration entry per medication. Each entry holds a start and end
        /// period, an optional frequency, route and dose, the product code, and a status
        /// observation. The two passes read the same DataTable but make the Active/Inactive and
        /// Immunizations-mode decisions separately. A change to either rule must be made in both
        /// loops, or the table and the entries will list different medications.
        /// </summary>
        private void createCCDComponentMedications(XmlDocument xmlDoc, XmlElement xmlStructuredBody, int nPatientId, CCDDocumentMode eMode)
        {
            // Only the first table of the returned set is used. Both medication loops read this
            // same DataTable.
            DataTable dtMedications = Client.ClinicalMedications.GetByPatientId(nPatientId).Tables[0];
            XmlElement xmlElem = null;
            XmlElement xmlComponent;
            XmlElement xmlSection;
            XmlElement xmlText;
            XmlElement xmlTable;
            XmlElement xmlThead;
            XmlElement xmlHeaderRow;
            XmlElement xmlTBody;
            // xmlCode is declared once here and reused for each entry's product code.
            XmlElement xmlCode = null;

            //Create medications components
            xmlComponent = xmlDoc.CreateElement("component");
            xmlStructuredBody.AppendChild(xmlComponent);
            xmlComponent.AppendChild(xmlDoc.CreateComment("Medications"));
            xmlSection = xmlDoc.CreateElement("section");
            xmlComponent.AppendChild(xmlSection);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.112";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP/C83";
            xmlSection.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.3.19";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
            xmlSection.AppendChild(xmlElem);
            
            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.8";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HL7 CCD";
            xmlSection.AppendChild(xmlElem);
            xmlSection.AppendChild(xmlDoc.CreateComment("Medications section template"));

            xmlElem = xmlDoc.CreateElement("code");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "10160-0";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
            xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
            xmlElem.Attributes["codeSystemName"].Value = "LOINC";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
            xmlElem.Attributes["displayName"].Value = "History of medication use";
            xmlSection.AppendChild(xmlElem);

            xmlSection.AppendChild(xmlDoc.CreateElement("title")).AppendChild(xmlDoc.CreateTextNode("Medications"));
            xmlText = xmlDoc.CreateElement("text");
            xmlSection.AppendChild(xmlText);
            xmlTable = xmlDoc.CreateElement("table");
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("border"));
            xmlTable.Attributes["border"].Value = "1";
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("width"));
            xmlTable.Attributes["width"].Value = "100%";
            xmlText.AppendChild(xmlTable);
            xmlThead = xmlDoc.CreateElement("thead");
            xmlTable.AppendChild(xmlThead);
            // Outside Immunizations mode the header has five cells. In that mode it has four.
            xmlHeaderRow = xmlDoc.CreateElement("tr");
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Medication"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Instructions"));
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Start Date"));
            // The End Date column exists only outside Immunizations mode. The matching cell in
            // each row is guarded by the same mode test, and the two must change together to keep
            // the column count aligned.
            if (eMode != CCDDocumentMode.Immunizations)
            {
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("End Date"));
            }
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Status"));


            xmlThead.AppendChild(xmlHeaderRow);

            xmlTBody = xmlDoc.CreateElement("tbody");
            xmlTable.AppendChild(xmlTBody);
            // These locals are shared by both loops. The entries loop reassigns each one before
            // reading it.
            string sMedName, sInstructions, sStartDate, sEndDate, sStatus;
            DateTime dateEndDate;
            DateTime dateStartDate;
            foreach (DataRow drM in dtMedications.Rows)
            {
                sMedName = drM["medname"].ToString();
                sInstructions = drM["instructions"].ToString();
                // entrydate and expirationdate are converted for every row, and Convert.ToDateTime
                // throws on DBNull. Both columns must therefore be set, even for long-term
                // medications.
                dateStartDate = Convert.ToDateTime(drM["entrydate"]);
                sStartDate = dateStartDate.ToString("MMM d, yyyy");
                dateEndDate = Convert.ToDateTime(drM["expirationdate"]);
                // Convert.ToBoolean throws on DBNull, so the LongTerm flag must be set on every
                // row.
                bool bLongTerm = Convert.ToBoolean(drM["LongTerm"]);
                // A medication counts as Active when it is long-term or its expiration date is
                // after today. The times are dropped before comparing, so a medication expiring
                // today is already Inactive. The entries loop below makes the same decision and
                // must stay in step with this one.
                sStatus = (bLongTerm || dateEndDate.Date > DateTime.Now.Date) ? "Active" : "Inactive";
                // Long-term medications show a single space rather than an expiration date in the
                // End Date column. The cell stays in place so the row keeps the same number of
                // columns as the header.
                sEndDate = !bLongTerm ? Convert.ToDateTime(drM["expirationdate"]).ToString("MMM d, yyyy") : " ";
                // In Immunizations mode, inactive medications are left out of the table. The
                // entries loop applies the same rule, so the table and the coded entries list the
                // same medications.
                if ((eMode == CCDDocumentMode.Immunizations) && (sStatus == "Inactive"))
                {
                    continue;
                }
                // An empty instruction is replaced by "." so that the table cell always has text.
                if (sInstructions.Length == 0)
                {
                    sInstructions = ".";
                }
                xmlHeaderRow = xmlDoc.CreateElement("tr");
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sMedName));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sInstructions));
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sStartDate));
                if (eMode != CCDDocumentMode.Immunizations)
                {
                    xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sEndDate));
                }
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("td")).AppendChild(xmlDoc.CreateTextNode(sStatus));
                xmlTBody.AppendChild(xmlHeaderRow);
            }
            //Create medications entries
            foreach (DataRow drM in dtMedications.Rows)
            {
                // The medication id comes from column 0 of the row.
                int nMedId = Convert.ToInt32(drM[0].ToString());
                // The RxNorm code is copied unchanged into the product code attribute. An empty
                // column writes an empty code attribute.
                string sRxnormCode = drM["rxnormcode"].ToString();
                sMedName = drM["medname"].ToString();
                string sGenericName = drM["genericname"].ToString();
                string sBrandName = drM["brandname"].ToString();
                string sStrength = drM["strength"].ToString();
                // dose is read as an integer, so a fractional dose stored in the row would fail
                // conversion here.
                int nDose = Convert.ToInt32(drM["dose"]);
                string sDoseUnit = drM["doseunit"].ToString();
                // sDoseUnitCode is looked up here, but the dose quantity below writes the unit
                // name sDoseUnit.
                string sDoseUnitCode = Client.MedicationDosesUnits.GetCodeByName(sDoseUnit);
                // routeid and frequencyid go through Convert.ToInt32, which throws on DBNull. Both
                // ids must be present even when no route or frequency row matches them.
                int nRouteId = Convert.ToInt32(drM["routeid"]);
                string sRouteCode = "";
                string sRouteName = "";
                int nFrequencyId = Convert.ToInt32(drM["frequencyid"]);
                string sFrequency = "";
                string sUnit = "";
                sInstructions = drM["instructions"].ToString();
                dateStartDate = Convert.ToDateTime(drM["entrydate"]);
                dateEndDate = Convert.ToDateTime(drM["expirationdate"]);
                // DataRow lookups by column name fall back to a case-insensitive match. "LongTerm"
                // here and "longterm" below reach the same column, provided the table has no two
                // columns that differ only in case.
                bool bLongTerm = Convert.ToBoolean(drM["LongTerm"]);

                string sStatusCode;
                // This must give the same Active/Inactive result as the table loop. Here the
                // long-term flag is read through the lowercase column name "longterm", while the
                // table loop uses "LongTerm".
                if ((dateEndDate.Date > DateTime.Now.Date) || Convert.ToBoolean(drM["longterm"]))
                {
                    sStatus = "Active";
                    // For example, a long-term medication whose expiration date is already past
                    // still comes out Active here, with code 55561003.
                    sStatusCode = "55561003";
                }
                else
                {
                    sStatus = "Inactive";
                    sStatusCode = "73425007";
                }

                // There is one GUID lookup per medication row. It becomes the root of the
                // substanceAdministration id.
                string sGuid = Client.ClinicalMedications.GetGuidById(nMedId);

                // The GUID lookup above runs before this skip, so it is also called for
                // medications that are left out in Immunizations mode.
                if ((eMode == CCDDocumentMode.Immunizations) && (sStatus == "Inactive"))
                {
                    continue;
                }
                //Medication Entry
                DataRow drMedicationFrequency = Client.MedicationFrequencies.GetById(nFrequencyId);
                if (drMedicationFrequency != null)
                {
                    sFrequency = Convert.ToString(drMedicationFrequency["value"]);
                    sUnit = Convert.ToString(drMedicationFrequency["unit"]);
                }
                DataRow drMedicationRoute = Client.MedicationRoutes.GetById(nRouteId);
                if (drMedicationRoute != null)
                {
                    sRouteCode = Convert.ToString(drMedicationRoute["code"]);
                    sRouteName = Convert.ToString(drMedicationRoute["name"]);
                }
                XmlElement xmlEntry = null;
                XmlElement xmlAdministration = null;
                XmlElement xmlRoute = null;
                XmlElement xmlConsumable = null;
                XmlElement xmlManufactured = null;
                XmlElement xmlManufacturedMaterial = null;
                XmlElement xmlObservationRel = null;
                XmlElement xmlObservation = null;
                XmlElement xmlEffectiveTime = null;

                xmlEntry = xmlDoc.CreateElement("entry");
                xmlEntry.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlEntry.Attributes["typeCode"].Value = "DRIV";
                xmlSection.AppendChild(xmlEntry);

                // substanceAdministration is the only child of entry. Its children come in the
                // order templateIds, comment, id, statusCode, effectiveTime elements, routeCode,
                // doseQuantity, consumable, entryRelationship.
                xmlAdministration = xmlDoc.CreateElement("substanceAdministration");
                xmlAdministration.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlAdministration.Attributes["classCode"].Value = "SBADM";
                xmlAdministration.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlAdministration.Attributes["moodCode"].Value = "EVN";
                xmlEntry.AppendChild(xmlAdministration);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.24";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "CCD";
                xmlAdministration.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.7.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlAdministration.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.7";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlAdministration.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.8";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                xmlAdministration.AppendChild(xmlElem);
                xmlAdministration.AppendChild(xmlDoc.CreateComment("Medication activity template "));
                xmlElem = xmlDoc.CreateElement("id");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = sGuid;
                xmlAdministration.AppendChild(xmlElem);
                // statusCode is "completed" for every medication, active or not. The Active or
                // Inactive state is carried only by the status observation at the end of the
                // entry.
                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlAdministration.AppendChild(xmlElem);
                xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                xmlEffectiveTime.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                xmlEffectiveTime.Attributes["xsi:type"].Value = "IVL_TS";
                xmlAdministration.AppendChild(xmlEffectiveTime);
                xmlElem = xmlDoc.CreateElement("low");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                // For example, an entrydate of 3 February 2011 gives low "20110203". A
                // non-long-term expiration of 3 August 2011 gives high "20110803".
                xmlElem.Attributes["value"].Value = dateStartDate.ToString("yyyyMMdd");
                xmlEffectiveTime.AppendChild(xmlElem);
                // A long-term medication has an open end, written as high with nullFlavor UNK.
                // Every other medication is closed at its expiration date, even when that date is
                // still in the future.
                if (bLongTerm)
                {
                    xmlElem = xmlDoc.CreateElement("high");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                    xmlElem.Attributes["nullFlavor"].Value = "UNK";
                    xmlEffectiveTime.AppendChild(xmlElem);
                }
                else
                {
                    xmlElem = xmlDoc.CreateElement("high");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = dateEndDate.ToString("yyyyMMdd");
                    xmlEffectiveTime.AppendChild(xmlElem);
                }
                // A second effectiveTime, typed PIVL_TS, carries the dosing frequency. It is
                // written only when the frequency row supplies both a value and a unit, so a
                // partial frequency is dropped rather than written half-filled.
                if ((sFrequency.Length > 0) && (sUnit.Length > 0))
                {
                    // For example, a frequency row with value "8" and unit "h" produces a period
                    // element with value="8" and unit="h".
                    xmlEffectiveTime = xmlDoc.CreateElement("effectiveTime");
                    xmlEffectiveTime.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                    xmlEffectiveTime.Attributes["xsi:type"].Value = "PIVL_TS";
                    xmlAdministration.AppendChild(xmlEffectiveTime);
                    xmlElem = xmlDoc.CreateElement("period");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = sFrequency;
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("unit"));
                    xmlElem.Attributes["unit"].Value = sUnit;
                    xmlEffectiveTime.AppendChild(xmlElem);
                }
                // routeCode needs only a route code. sRouteName is written as displayName even
                // when it is empty.
                if (sRouteCode.Length > 0)
                {
                    xmlRoute = xmlDoc.CreateElement("routeCode");
                    xmlRoute.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlRoute.Attributes["code"].Value = sRouteCode;
                    xmlRoute.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                    xmlRoute.Attributes["codeSystem"].Value = "2.16.840.1.113883.3.26.1.1";
                    xmlRoute.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                    xmlRoute.Attributes["codeSystemName"].Value = "HL7 RouteOfAdministration";
                    xmlRoute.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                    xmlRoute.Attributes["displayName"].Value = sRouteName;
                    // The translation element under routeCode is always written with empty text.
                    xmlRoute.AppendChild(xmlDoc.CreateElement("translation")).AppendChild(xmlDoc.CreateTextNode(""));
                    xmlAdministration.AppendChild(xmlRoute);
                }
                // doseQuantity is written only for a positive dose. A zero dose omits the element
                // entirely. A dose unit without a dose is never written.
                if (nDose > 0)
                {
                    // xmlRoute is reused for doseQuantity. A dose of 2 with unit "mg" gives
                    // value="2" unit="mg", and a dose of 2 with an empty unit gives value="2"
                    // alone.
                    xmlRoute = xmlDoc.CreateElement("doseQuantity");
                    xmlRoute.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlRoute.Attributes["value"].Value = nDose.ToString();
                    xmlAdministration.AppendChild(xmlRoute);
                    if (sDoseUnit.Length > 0)
                    {
                        xmlRoute.Attributes.Append(xmlDoc.CreateAttribute("unit"));
                        xmlRoute.Attributes["unit"].Value = sDoseUnit;
                    }
                }
                //Create medication consumable
                xmlConsumable = xmlDoc.CreateElement("consumable");
                // consumable holds manufacturedProduct, which has three templateIds and a
                // manufacturedMaterial. The material's code carries the product code, the
                // medication name and an originalText.
                xmlAdministration.AppendChild(xmlConsumable);
                xmlManufactured = xmlDoc.CreateElement("manufacturedProduct");
                xmlConsumable.AppendChild(xmlManufactured);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.7.2";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlManufactured.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.53";
                xmlManufactured.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.8.2";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                xmlManufactured.AppendChild(xmlElem);
                xmlManufacturedMaterial = xmlDoc.CreateElement("manufacturedMaterial");
                xmlManufactured.AppendChild(xmlManufacturedMaterial);
                xmlCode = xmlDoc.CreateElement("code");
                xmlCode.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlCode.Attributes["code"].Value = sRxnormCode;
                xmlCode.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlCode.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.88";
                xmlCode.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlCode.Attributes["displayName"].Value = sMedName;
                xmlCode.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlCode.Attributes["codeSystemName"].Value = "RxNorm";
                // originalText holds the medication name as text, followed by a reference element.
                // The name therefore appears both as displayName and as text content.
                xmlText = xmlDoc.CreateElement("originalText");
                xmlText.AppendChild(xmlDoc.CreateTextNode(sMedName));
                xmlElem = xmlDoc.CreateElement("reference");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                // Medication and result text references use the fixed string
                // "PtrToValueInsectionText" rather than the ID of a table row.
                xmlElem.Attributes["value"].Value = "PtrToValueInsectionText";
                xmlText.AppendChild(xmlElem);
                xmlCode.AppendChild(xmlText);
                xmlManufacturedMaterial.AppendChild(xmlCode);

                //Create status observation template
                xmlObservationRel = xmlDoc.CreateElement("entryRelationship");
                // The status relationship is the last child of substanceAdministration and is
                // written for every medication that reaches this point.
                xmlObservationRel.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlObservationRel.Attributes["typeCode"].Value = "REFR";
                xmlAdministration.AppendChild(xmlObservationRel);
                xmlObservation = xmlDoc.CreateElement("observation");
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlObservation.Attributes["classCode"].Value = "OBS";
                xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlObservation.Attributes["moodCode"].Value = "EVN";
                xmlObservationRel.AppendChild(xmlObservation);
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.47";
                xmlObservation.AppendChild(xmlElem);
                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "33999-4";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = "Status";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlElem.Attributes["codeSystemName"].Value = "LOINC";
                xmlObservation.AppendChild(xmlElem);
                // The value's code and displayName both come from the Active/Inactive decision
                // above, so they always match.
                xmlElem = xmlDoc.CreateElement("value");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                xmlElem.Attributes["xsi:type"].Value = "CE";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = sStatusCode;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                xmlElem.Attributes["displayName"].Value = sStatus;
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
                xmlElem.Attributes["codeSystemName"].Value = "SNOMED CT";
                xmlObservation.AppendChild(xmlElem);
            }
        }

        /// <summary>
        /// Writes the results section in two parts that are built independently. The table has one
        /// column per lab result, headed by its collected date, and one row per test-result row:
        /// either a spanning test heading or a subtest with one value per lab result. The coded
        /// entries come from a separate query. Each of its rows becomes an organizer that holds a
        /// procedure plus one observation per result row sharing its lab result id and test name.
        /// </summary>
        private void createCCDComponentLabResults(XmlDocument xmlDoc, XmlElement xmlStructuredBody, int nPatientId)
        {
            XmlElement xmlElem = null;
            XmlElement xmlComponent;
            XmlElement xmlSection;
            XmlElement xmlText;
            XmlElement xmlTable;
            XmlElement xmlThead;
            XmlElement xmlHeaderRow;
            XmlElement xmlTBody;
            //Create Diagnosis Results components
            xmlComponent = xmlDoc.CreateElement("component");
            // This component and section follow the medications section under structuredBody.
            xmlStructuredBody.AppendChild(xmlComponent);
            xmlComponent.AppendChild(xmlDoc.CreateComment("Diagnostic Results"));
            xmlSection = xmlDoc.CreateElement("section");
            xmlComponent.AppendChild(xmlSection);

            // This section has two templateIds, one fewer than the other sections, followed by an
            // XML comment.
            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.122";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP/C83";
            xmlSection.AppendChild(xmlElem);
            
            xmlElem = xmlDoc.CreateElement("templateId");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
            xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.3.28";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
            xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
            xmlSection.AppendChild(xmlElem);
            xmlSection.AppendChild(xmlDoc.CreateComment("Diagnostic Results section template"));

            xmlElem = xmlDoc.CreateElement("code");
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
            xmlElem.Attributes["code"].Value = "30954-2";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
            xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystemName"));
            xmlElem.Attributes["codeSystemName"].Value = "LOINC";
            xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
            xmlElem.Attributes["displayName"].Value = "Results";
            xmlSection.AppendChild(xmlElem);

            xmlSection.AppendChild(xmlDoc.CreateElement("title")).AppendChild(xmlDoc.CreateTextNode("Diagnostic Results"));
            xmlText = xmlDoc.CreateElement("text");
            xmlSection.AppendChild(xmlText);
            xmlTable = xmlDoc.CreateElement("table");
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("border"));
            xmlTable.Attributes["border"].Value = "1";
            xmlTable.Attributes.Append(xmlDoc.CreateAttribute("width"));
            xmlTable.Attributes["width"].Value = "100%";
            xmlText.AppendChild(xmlTable);
            xmlThead = xmlDoc.CreateElement("thead");
            xmlTable.AppendChild(xmlThead);
            // Both data sets are fetched before the header is built. Lab results supply the date
            // columns, and test results supply one row per test or subtest.
            DataSet dsLabResults = Client.LabResults.GetByPatientId(nPatientId);
            // The test-result rows drive the table rows. They are not joined to the lab results
            // here. Each cell value is fetched separately in the inner loop.
            DataSet dsTestResults = Client.TestResults.GetByPatientId(nPatientId);
            // nCols counts one column per lab result plus the leading "Tests" column, so a
            // group-heading row can span the whole table. Example: three lab results give nCols =
            // 4, which is the colspan written for each test-name row.
            int nCols = dsLabResults.Tables[0].Rows.Count + 1;
            // The header starts with the Tests cell, then one cell per lab result. This loop fixes
            // the column order that every value row has to follow.
            xmlHeaderRow = xmlDoc.CreateElement("tr");
            xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode("Tests"));
            foreach (DataRow drLabResult in dsLabResults.Tables[0].Rows)
            {
                string sDateName;
                DateTime date;
                // collected must be set on every lab result, or Convert.ToDateTime throws on
                // DBNull.
                date = Convert.ToDateTime(drLabResult["collected"]);
                sDateName = date.ToString("MMM d, yyyy");
                xmlHeaderRow.AppendChild(xmlDoc.CreateElement("th")).AppendChild(xmlDoc.CreateTextNode(sDateName));
            }
            xmlThead.AppendChild(xmlHeaderRow);
            xmlTBody = xmlDoc.CreateElement("tbody");
            xmlTable.AppendChild(xmlTBody);
            // Rows are written in the order the query returns them. A heading row and its subtests
            // appear together only if the query orders them that way.
            foreach (DataRow drTestResult in dsTestResults.Tables[0].Rows)
            {
                string sTestName = drTestResult["testname"].ToString();
                string sSubTestName = drTestResult["subtestname"].ToString();
                xmlHeaderRow = xmlDoc.CreateElement("tr");
                // A blank subtest name or the literal "EMPTY" marks a test-level heading row. That
                // row gets one bold-italic cell spanning every column and no result cells. Any
                // other row gets its subtest name followed by one value cell per lab result.
                if ((sSubTestName.Length == 0) || (sSubTestName.CompareTo("EMPTY") == 0))
                {
                    XmlElement xmlTD = xmlDoc.CreateElement("td");
                    xmlTD.Attributes.Append(xmlDoc.CreateAttribute("colspan"));
                    xmlTD.Attributes["colspan"].Value = nCols.ToString();
                    xmlHeaderRow.AppendChild(xmlTD);
                    XmlElement xmlContent = xmlDoc.CreateElement("content");
                    xmlContent.Attributes.Append(xmlDoc.CreateAttribute("styleCode"));
                    xmlContent.Attributes["styleCode"].Value = "BoldItalics";
                    xmlContent.AppendChild(xmlDoc.CreateTextNode(sTestName));
                    xmlTD.AppendChild(xmlContent);
                }
                else
                {
                    XmlElement xmlTD = xmlDoc.CreateElement("td");
                    xmlTD.AppendChild(xmlDoc.CreateTextNode(sSubTestName));
                    xmlHeaderRow.AppendChild(xmlTD);
                    // The value cells are filled in the same order as the date header cells above,
                    // because both loops walk dsLabResults.Tables[0].Rows. Keep the two loops over
                    // the same rows in the same order, or the values will land under the wrong
                    // dates.
                    foreach (DataRow drLabResult in dsLabResults.Tables[0].Rows)
                    {
                        // labresultid must be set, because a DBNull here throws in
                        // Convert.ToInt32.
                        int nLabResultId = Convert.ToInt32(drLabResult["labresultid"]);
                        // Each cell value is fetched with its own call per lab result and subtest,
                        // so the number of lookups grows with rows times columns.
                        string sValue = Client.TestResults.GetTestResultByLabResultId(nLabResultId, sTestName, sSubTestName);
                        xmlTD = xmlDoc.CreateElement("td");
                        // The returned text is written unchanged into its cell. One td per lab
                        // result keeps every value row as wide as the header.
                        xmlTD.AppendChild(xmlDoc.CreateTextNode(sValue));
                        xmlHeaderRow.AppendChild(xmlTD);
                    }
                }
                xmlTBody.AppendChild(xmlHeaderRow);
            }
            
            // The comment is appended to structuredBody, not to the section, so it appears after
            // this whole component in the output.
            xmlStructuredBody.AppendChild(xmlDoc.CreateComment("HITSP/C83 requires Diagnostic Results to have both Procedure and Results, but gives no guidance as to how they should be related together. If Result requires a specimen, the Procedure to obtain the specimen could be under the specimen. This example simply groups a Procedure with the Results obtained from that Procedure. This is probably not the best way to do it, but satisfies the requirements of both IHE/PCC and HITSP/C83 for Diagnostic Results. "));
            // Each row of GetAllByPatientId becomes one organizer entry. Its results are then
            // gathered by lab result id together with test name.
            DataSet dsUniqueLabResults = Client.TestResults.GetAllByPatientId(nPatientId);
            // Each row becomes one entry under the section, after the table.
            foreach (DataRow drUniqueLabResults in dsUniqueLabResults.Tables[0].Rows)
            {
                // Both ids are converted through ToString. A DBNull becomes an empty string, and
                // Convert.ToInt32 throws FormatException on it.
                int nLabResultId = Convert.ToInt32(drUniqueLabResults["LabResultId"].ToString());
                int nTestResultId = Convert.ToInt32(drUniqueLabResults["TestResultId"].ToString());
                string sTestName = drUniqueLabResults["testname"].ToString();
                string sCode = drUniqueLabResults["Snomed"].ToString();
                // The reported time is used for the organizer, the procedure and every
                // observation, so all of them share one timestamp.
                DateTime dateReported = Convert.ToDateTime(drUniqueLabResults["reported"]);
                // The organizer id is the GUID of the row's TestResultId, not of the lab result.
                string sGuid = Client.TestResults.GetGuidById(nTestResultId);

                XmlElement xmlEntry;
                xmlEntry = xmlDoc.CreateElement("entry");
                xmlEntry.Attributes.Append(xmlDoc.CreateAttribute("typeCode"));
                xmlEntry.Attributes["typeCode"].Value = "DRIV";
                xmlSection.AppendChild(xmlEntry);

                // The organizer's children come in the order templateId, comment, id, code,
                // statusCode, effectiveTime, then components.
                XmlElement xmlOrganizer = xmlDoc.CreateElement("organizer");
                xmlOrganizer.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlOrganizer.Attributes["classCode"].Value = "BATTERY";
                xmlOrganizer.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlOrganizer.Attributes["moodCode"].Value = "EVN";
                xmlEntry.AppendChild(xmlOrganizer);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.32";
                xmlOrganizer.AppendChild(xmlElem);

                xmlOrganizer.AppendChild(xmlDoc.CreateComment("Result organizer template "));

                xmlElem = xmlDoc.CreateElement("id");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = sGuid;
                xmlOrganizer.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("code");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "43789009";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlOrganizer.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlOrganizer.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("effectiveTime");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                // For example, a reported time of 14 April 2011 09:05:30 gives "20110414090530"
                // here, on the procedure and on every observation.
                xmlElem.Attributes["value"].Value = dateReported.ToString("yyyyMMddHHmmss");
                xmlOrganizer.AppendChild(xmlElem);

                // The first component holds the procedure. The observation components added in the
                // inner loop are appended to the organizer after it, so the procedure always comes
                // first.
                xmlComponent = xmlDoc.CreateElement("component");
                xmlOrganizer.AppendChild(xmlComponent);

                XmlElement xmlProcedure;
                xmlProcedure = xmlDoc.CreateElement("procedure");
                xmlProcedure.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                xmlProcedure.Attributes["classCode"].Value = "PROC";
                xmlProcedure.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                xmlProcedure.Attributes["moodCode"].Value = "EVN";
                xmlComponent.AppendChild(xmlProcedure);

                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.17";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                xmlProcedure.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.29";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "CCD";
                xmlProcedure.AppendChild(xmlElem);
                
                xmlElem = xmlDoc.CreateElement("templateId");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.19";
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                xmlProcedure.AppendChild(xmlElem);

                // The procedure id is left without attributes.
                xmlElem =  xmlDoc.CreateElement("id");
                xmlProcedure.AppendChild(xmlElem);

                XmlElement xmlCode = xmlDoc.CreateElement("code");
                xmlCode.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlCode.Attributes["code"].Value = "43789009";
                xmlCode.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                xmlCode.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.96";
                xmlProcedure.AppendChild(xmlCode);
                // The test name appears twice in the procedure: as text inside the code's
                // originalText, and as text inside the procedure's text element. Each is followed
                // by the same constant reference.
                XmlElement xmlOriginalText = xmlDoc.CreateElement("originalText");
                xmlOriginalText.AppendChild(xmlDoc.CreateTextNode(sTestName));
                xmlCode.AppendChild(xmlOriginalText);

                xmlElem = xmlDoc.CreateElement("reference");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "Ptr to text  in parent Section";
                xmlOriginalText.AppendChild(xmlElem);

                xmlText = xmlDoc.CreateElement("text");
                xmlText.AppendChild(xmlDoc.CreateTextNode(sTestName));
                xmlProcedure.AppendChild(xmlText);
                xmlElem = xmlDoc.CreateElement("reference");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = "Ptr to text  in parent Section";
                xmlText.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("statusCode");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                xmlElem.Attributes["code"].Value = "completed";
                xmlProcedure.AppendChild(xmlElem);

                xmlElem = xmlDoc.CreateElement("effectiveTime");
                xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                xmlElem.Attributes["value"].Value = dateReported.ToString("yyyyMMddHHmmss");
                xmlProcedure.AppendChild(xmlElem);
                // Each organizer holds one procedure component, followed by one observation
                // component per result row with the same lab result and test name.
                DataSet dsResults = Client.TestResults.GetByLabResultIdAndTestName(nLabResultId, sTestName);
                // An empty result set leaves the organizer with the procedure component only.
                foreach (DataRow drTR in dsResults.Tables[0].Rows)
                {
                    // Each result row has its own GUID lookup, used as the root of the observation
                    // id.
                    int nResultId = Convert.ToInt32(drTR["TestResultId"].ToString());
                    string sSubtestName = drTR["subtestname"].ToString();
                    string sSubtestLoinc = drTR["loinc"].ToString();
                    string sNumericalResult = drTR["numericalresult"].ToString();
                    string sUnit = drTR["unit"].ToString();
                    string sTextResult = drTR["textresult"].ToString();
                    // Convert.ToBoolean throws on DBNull, so inrange must be set on every result
                    // row.
                    bool bInRange = Convert.ToBoolean(drTR["inrange"]);
                    string sReferenceRange = drTR["referencerange"].ToString();
                    string sTestResultGuid = Client.TestResults.GetGuidById(nResultId);
                    // A result without a LOINC code gets the placeholder "0000-0" so that the code
                    // attribute is never empty.
                    if (sSubtestLoinc.Length == 0)
                    {
                        sSubtestLoinc = "0000-0";
                    }
                    xmlComponent = xmlDoc.CreateElement("component");
                    xmlOrganizer.AppendChild(xmlComponent);
                    XmlElement xmlObservation = xmlDoc.CreateElement("observation");
                    xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("classCode"));
                    xmlObservation.Attributes["classCode"].Value = "OBS";
                    xmlObservation.Attributes.Append(xmlDoc.CreateAttribute("moodCode"));
                    xmlObservation.Attributes["moodCode"].Value = "EVN";
                    xmlComponent.AppendChild(xmlObservation);

                    xmlElem = xmlDoc.CreateElement("templateId");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                    xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.15";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                    xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                    xmlObservation.AppendChild(xmlElem);
                    xmlElem = xmlDoc.CreateElement("templateId");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                    xmlElem.Attributes["root"].Value = "2.16.840.1.113883.10.20.1.31";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                    xmlElem.Attributes["assigningAuthorityName"].Value = "CCD";
                    xmlObservation.AppendChild(xmlElem);
                    xmlElem = xmlDoc.CreateElement("templateId");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                    xmlElem.Attributes["root"].Value = "1.3.6.1.4.1.19376.1.5.3.1.4.13";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                    xmlElem.Attributes["assigningAuthorityName"].Value = "IHE PCC";
                    xmlObservation.AppendChild(xmlElem);
                    xmlElem = xmlDoc.CreateElement("templateId");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                    xmlElem.Attributes["root"].Value = "2.16.840.1.113883.3.88.11.83.15.1";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("assigningAuthorityName"));
                    xmlElem.Attributes["assigningAuthorityName"].Value = "HITSP C83";
                    xmlObservation.AppendChild(xmlElem);
                    
                    xmlObservation.AppendChild(xmlDoc.CreateComment(" Result observation template "));
                    xmlElem = xmlDoc.CreateElement("id");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("root"));
                    xmlElem.Attributes["root"].Value = sTestResultGuid;
                    xmlObservation.AppendChild(xmlElem);
                    // The observation code is the LOINC value or its placeholder, with the subtest
                    // name as displayName. A blank subtest name gives an empty displayName.
                    xmlElem = xmlDoc.CreateElement("code");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlElem.Attributes["code"].Value = sSubtestLoinc;
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("codeSystem"));
                    xmlElem.Attributes["codeSystem"].Value = "2.16.840.1.113883.6.1";
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("displayName"));
                    xmlElem.Attributes["displayName"].Value = sSubtestName;
                    xmlObservation.AppendChild(xmlElem);
                    xmlText = xmlDoc.CreateElement("text");
                    xmlObservation.AppendChild(xmlText);
                    xmlElem = xmlDoc.CreateElement("reference");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = "PtrToValueInsectionText";
                    xmlText.AppendChild(xmlElem);

                    xmlElem = xmlDoc.CreateElement("statusCode");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("code"));
                    xmlElem.Attributes["code"].Value = "completed";
                    xmlObservation.AppendChild(xmlElem);
                    xmlElem = xmlDoc.CreateElement("effectiveTime");
                    xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                    xmlElem.Attributes["value"].Value = dateReported.ToString("yyyyMMddHHmmss");
                    xmlObservation.AppendChild(xmlElem);
                    // A numeric result is written as PQ, with a unit when one exists. When there
                    // is no numeric result, the value is nullFlavor UNK, and sTextResult is not
                    // written. bInRange is read but not written.
                    if ((sNumericalResult.Length > 0) && (sUnit.Length > 0))
                    {
                        // For example, numericalresult "5.4" with unit "mmol/L" gives type PQ with
                        // value "5.4" and unit "mmol/L". "5.4" with no unit gives PQ with the
                        // value only. An empty numericalresult gives nullFlavor UNK whatever the
                        // unit.
                        xmlElem = xmlDoc.CreateElement("value");
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                        xmlElem.Attributes["xsi:type"].Value = "PQ";
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                        xmlElem.Attributes["value"].Value = sNumericalResult;
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("unit"));
                        xmlElem.Attributes["unit"].Value = sUnit;
                        xmlObservation.AppendChild(xmlElem);
                    }
                    else if(sNumericalResult.Length > 0)
                    {
                        xmlElem = xmlDoc.CreateElement("value");
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("xsi:type"));
                        xmlElem.Attributes["xsi:type"].Value = "PQ";
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("value"));
                        xmlElem.Attributes["value"].Value = sNumericalResult;
                        xmlObservation.AppendChild(xmlElem);
                    }
                    else
                    {
                        xmlElem = xmlDoc.CreateElement("value");
                        xmlElem.Attributes.Append(xmlDoc.CreateAttribute("nullFlavor"));
                        xmlElem.Attributes["nullFlavor"].Value = "UNK";
                        xmlObservation.AppendChild(xmlElem);
                    }
                    // A referenceRange is always written, even when the range text is empty.
                    XmlElement xmlReferenceRange = xmlDoc.CreateElement("referenceRange");
                    xmlObservation.AppendChild(xmlReferenceRange);
                    XmlElement xmlObservationRange = xmlDoc.CreateElement("observationRange");
                    xmlReferenceRange.AppendChild(xmlObservationRange);
                    // The range text is plain text inside observationRange/text. An empty range
                    // gives an empty text element.
                    xmlText = xmlDoc.CreateElement("text");
                    xmlText.AppendChild(xmlDoc.CreateTextNode(sReferenceRange));
                    xmlObservationRange.AppendChild(xmlText);
                }
            }
        }
    }
}
