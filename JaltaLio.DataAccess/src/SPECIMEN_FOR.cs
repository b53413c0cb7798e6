/*
 * Specimen purposes numbered from 1 with no zero member, so a default field holds an undefined 0.
 */
namespace JaltaLio.DataAccess
{
    public enum SPECIMEN_FOR
    {
        HISTOLOGY = 1,
        ALOGECIA = 2,
        DIRECT_IMMONFLUORESCENCE = 3,
        T_CELL_MARKERS = 4,
        CONSULTATION_ON_REFERRED_SLIDES = 5,
        CONSULTATION_REFERRED_MATERIAL = 6,
        DERM = 7
    }
}
