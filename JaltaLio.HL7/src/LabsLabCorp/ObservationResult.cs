using System.Collections.Generic;

namespace JaltaLio.HL7.LabsLabCorp
{

    /// <summary>
    /// One result line from an OBX segment. Each HL7Data attribute gives segment, field and
    /// component, and component 0 maps the whole field. The date fields stay strings, so the
    /// yyyyMMddHHmm format describes the expected text and is not a parse into DateTime. The NTE
    /// and ZEF lists hold the segments tied to this observation, so an empty list means no notes or
    /// no embedded data. btPDFData and strPDFData have no HL7Data attribute, so attribute-driven
    /// mapping never fills them and they must be set in code.
    /// </summary>
    public class ObservationResult
    {
        /// <summary>
        /// OBX-1
        /// </summary> 
        [HL7Data("OBX",1, 0)]
        public string SetID { get; set; }
       
        /// <summary>
        /// OBX-2        
        /// </summary> 
        [HL7Data("OBX", 2, 0)]
        public string DataType { get; set; }
        
        /// <summary>
        ///  OBX-3     
        /// </summary> 
        [HL7Data("OBX", 3, 1)]
        public string ObservationID { get; set; }
        
        /// <summary>
        /// OBX-3.2
        /// </summary> 
        [HL7Data("OBX", 3, 2)]
        public string ObservationName { get; set; }
        
        /// <summary>
        /// OBX-3.3
        /// </summary> 
        [HL7Data("OBX", 3, 3)]
        public string CodingSystem { get; set; }
       
        /// <summary>
        /// OBX-3.4 LONIC Code
        /// </summary> 
        [HL7Data("OBX", 3, 4)]
        public string LOINC { get; set; }
       
        /// <summary>
        /// OBX-3.5
        /// </summary>  
        [HL7Data("OBX", 3, 5)]
        public string LOINCText { get; set; }
       
        /// <summary>
        /// OBX-4
        /// </summary> 
        [HL7Data("OBX", 4, 0)]
        public string SubID { get; set; }
        
        /// <summary>
        ///  OBX - 5.1
        /// </summary> 
        [HL7Data("OBX", 5, 1)]
        public string ObservationValue { get; set; }
        
        /// <summary>
        /// OBX - 5.2
        /// </summary> 
        [HL7Data("OBX", 5, 2)]
        public string ObservationDataType { get; set; }
        
        /// <summary>
        /// OBX- 5.3
        /// </summary> 
        [HL7Data("OBX", 5, 3)]
        public string DataSybType { get; set; }
       
        /// <summary>
        /// OBX-5.4
        /// </summary> 
        [HL7Data("OBX", 5, 4)]
        public string Encoding { get; set; }
       
        /// <summary>
        /// OBX - 5.5
        /// </summary> 
        [HL7Data("OBX", 5, 5)]
        public string DataText { get; set; }
        
        /// <summary>
        /// OBX-6.1
        /// </summary> 
        [HL7Data("OBX", 6, 1)]
        public string Units { get; set; }
        
        /// <summary>
        /// OBX-6.2
        /// </summary> 
        [HL7Data("OBX", 6, 2)]
        public string UnitsText { get; set; }
        
        /// <summary>
        /// OBX-6.3
        /// </summary> 
        [HL7Data("OBX", 6, 3)]
        public string UnitsCodingSystem { get; set; }
        
        /// <summary>
        /// OBX-7
        /// </summary> 
        [HL7Data("OBX", 7, 0)]
        public string ReferenceRange { get; set; }
        
        /// <summary>
        /// OBX-8 : HIGH HGB
        /// </summary> 
        [HL7Data("OBX", 8, 0)]
        public string AbnormalFlags { get; set; }
        
        /// <summary>
        /// OBX-10 : T - Tech D - Dr to Dr
        /// </summary>       
        [HL7Data("OBX", 10, 0)]
        public string NatureAbnormalText { get; set; }
        
        /// <summary>
        /// OBX - 11.  : F for Acessioned Only 
        /// </summary> 
        [HL7Data("OBX", 11, 0)]
        public string ResultStatus { get; set; }
        
        /// <summary>
        /// OBX-12 : 20090818133200(Results last change)
        /// </summary> 
        [HL7Format("yyyyMMddHHmm")]
        [HL7Data("OBX", 12, 0)]
        public string DateofLastChange { get; set; }
       
        /// <summary>
        /// OBX 14 - Observation DateTime : 20090818133200
        /// </summary>        
        [HL7Format("yyyyMMddHHmm")]
        [HL7Data("OBX", 14, 0)]
        public string DateOfObservation { get; set; }
       
        /// <summary>
        /// OBX 15 - Lab Number
        /// </summary> 
        [HL7Data("OBX", 15, 0)]
        public string ProducerReference { get; set; }
       
        /// <summary>
        /// OBX 23 - ^Labname                 
        /// </summary> 
        [HL7Data("OBX", 23, 0)]
        public string PerformingLab { get; set; }
       
        /// <summary>
        /// OBX 24 - ^CA^
        /// </summary> 
        [HL7Data("OBX", 24, 0)]
        public string PerformingAddress { get; set; }
       
        /// <summary>
        /// OBX- 25 -  ^^
        /// </summary> 
        [HL7Data("OBX", 25, 0)]
        public string PerformingOrgMedicalDirector { get; set; }
       
        /// <summary>
        /// OBX- 28
        /// </summary> 
        [HL7Data("OBX", 28, 0)]
        public string LocalProcessControl { get; set; }
       
        /// <summary>                
        /// NTE segment
        /// </summary> 
        [HL7Data("NTE", 0, 0)]
        public List<NotesCommentsInfo> NotesComments { get; set; }

        /// <summary>
        /// ZEF Segment
        /// </summary>
        [HL7Data("ZEF", 0, 0)]
        public List<EncapsulatedDataZEF> EncapsulatedData { get; set; }

        /// <summary>
        /// OBX 5-> Observation value will contain pdf base64 info
        /// </summary>
        public byte[] btPDFData { get; set; }

        /// <summary>
        /// OBX 5-> Observation value will contain pdf base64 info
        /// </summary>
        public string strPDFData { get; set; }
    }

    /// <summary>
    /// Custom ZEF segment carrying embedded data for one observation. Several ZEF segments can
    /// appear in order, and SetID tells them apart. EmdeddedData keeps its spelling, since code
    /// that reads it by name must match exactly.
    /// </summary>
    public class EncapsulatedDataZEF
    {
        /// <summary>
        /// ZEF -1
        /// </summary> 
        [HL7Data("ZEF",1, 0)]
        public string SetID { get; set; }

        /// <summary>
        /// ZEF - 2
        /// </summary> 
        [HL7Data("ZEF",2, 0)]
        public string EmdeddedData { get; set; }       
    }

    /// <summary>
    /// Custom ZPS segment describing a performing site. Address, city, state and zip come from
    /// components of field 4, and component 2 is never mapped. The director's name comes from
    /// components of field 7, and components 5 and 6 are skipped. Adding a component means adding a
    /// property with the matching component number.
    /// </summary>
    public class PlaceOfServiceZPS
    {
        /// <summary>
        /// ZPS - 1
        /// </summary> 
        [HL7Data("ZPS", 1, 0)]
        public string SetID { get; set; }

        /// <summary>
        ///  ZPS - 2 Facility Mnemonic 
        /// </summary>       
        [HL7Data("ZPS", 2, 0)]
        public string FacilityMnemonic { get; set; }
       
        /// <summary>
        /// ZPS - 3 Facility Name  
        /// </summary>  
        [HL7Data("ZPS", 3, 0)]
        public string FacilityName { get; set; }
        
        /// <summary>
        /// ZPS - 4.1 Address
        /// </summary> 
        [HL7Data("ZPS", 4, 1)]
        public string Address { get; set; }
        
        /// <summary>
        /// ZPS - 4.3
        /// </summary> 
        [HL7Data("ZPS", 4, 3)]
        public string City { get; set; }
       
        /// <summary>
        /// ZPS - 4.4
        /// </summary> 
        [HL7Data("ZPS", 4, 4)]
        public string State { get; set; }
       
        /// <summary>
        /// ZPS - 4.5
        /// </summary> 
        [HL7Data("ZPS", 4, 5)]
        public string Zip { get; set; }
        
        /// <summary>
        /// ZPS 5.  Phone
        /// </summary> 
        [HL7Data("ZPS", 5, 0)]
        public string Phone { get; set; }
       
        /// <summary>
        /// ZPS 7.1
        /// </summary> 
        [HL7Data("ZPS", 7, 1)]
        public string DirectorTitle { get; set; }
       
        /// <summary>
        /// ZPS 7.2
        /// </summary> 
        [HL7Data("ZPS", 7, 2)]
        public string Lastname { get; set; }
       
        /// <summary>
        /// ZPS 7.3
        /// </summary> 
        [HL7Data("ZPS", 7, 3)]
        public string FirstName { get; set; }
       
        /// <summary>
        /// ZPS 7.4
        /// </summary> 
        [HL7Data("ZPS", 7, 4)]
        public string Middle { get; set; }
        
        /// <summary>
        ///  ZPS 7.7
        /// </summary> 
        [HL7Data("ZPS", 7, 7)]
        public string Degree { get; set; }

        /// <summary>
        /// ZPS 9:  CLIA 
        /// </summary> 
        [HL7Data("ZPS", 9, 0)]
        public string CLIA { get; set; }      
    }
}
