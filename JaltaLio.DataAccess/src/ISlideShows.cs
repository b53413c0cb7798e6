/*
 * Declares slide-show data access on top of IDataAccessObject. Reads come back as ADO.NET DataSet
 * and DataRow objects, Insert takes only a title and returns an int, and every other write is
 * keyed by the slide-show id.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;

    public interface ISlideShows : IDataAccessObject
    {
        DataSet GetForComboBox();
        DataRow GetById(int nSlideShowId);
        int GetBGImageStorageIdById(int nSlideShowId);
        int Insert(string strTitle);
        void Update(int nSlideShowId, string strTitle);
        void UpdateSettings(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize);
        /// <summary>
        /// Takes the same eleven settings arguments as UpdateSettings, then two canvas dimensions
        /// with height before width; both are plain ints, so a call that swaps them still compiles.
        /// </summary>
        void UpdateSettingsAndImageCanvas(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize, int nHeightCanvas, int nWidthCanvas);
        /// <summary>
        /// Has the same leading parameters as UpdateSettingsAndImageCanvas, but its two trailing
        /// ints are image height and width instead of canvas ones, again height first.
        /// </summary>
        void UpdateSettingsAndImageSize(int nSlideShowId, string strBgColor, string strBgImageStyle, string strBgBorderStyle, int nDelay, int nStep, bool bStrechImage, bool bCenterImage, bool bAspectratio, bool bClearClientArea, int nDefaultSize, int nHeight, int nWidth);
        void Delete(int nSlideShowId);
    }
}
