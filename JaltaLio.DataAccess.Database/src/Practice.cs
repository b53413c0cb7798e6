namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The practice as the prescribe service stores it (prescribeservice.practices): its
    /// e-prescribing account and the address sent with each script. Not the data contract
    /// JaltaLio.DataAccess.Practice.
    /// </summary>
    public class Practice
    {
        public int PracticeId { get; set; }
        public string Name { get; set; }
        public string MembershipUsername { get; set; }
        public string NewCropAccountName { get; set; }
        public string NewCropAccountId { get; set; }
        public string NewCropSiteId { get; set; }
        public int NewCropLicensing { get; set; }
        public string Address { get; set; }
        public string Apt { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Zip4 { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
    }
}
