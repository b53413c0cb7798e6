namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Bit flags for time slots; All is 0+1+2+4+8+16+32+64 = 127. MORNING, AFTERNOON and NIGHT
    /// join the slots before noon, from noon to 6 PM, and after 6 PM.
    /// </summary>
    public enum MyJaltaLioTimesOfDay
    {
        None = 0,
        Before8AM = 1,
        From8to10AM = 2,
        From10AMto12PM = 4,
        From12PMto2PM = 8,
        From2PMt4PM = 16,
        From4PMto6PM = 32,
        After6PM = 64,
        All = None + Before8AM + From8to10AM + From10AMto12PM + From12PMto2PM + From2PMt4PM + From4PMto6PM + After6PM,
        MORNING = Before8AM | From8to10AM | From10AMto12PM,
        AFTERNOON = From12PMto2PM | From2PMt4PM | From4PMto6PM,
        NIGHT = After6PM
    }
}
