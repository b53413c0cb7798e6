/*
 * Declares slide data access: slides are read as a DataSet per slide show or as one DataRow, and
 * written through Insert, Update and Delete.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;

    public interface ISlides : IDataAccessObject
    {
        DataSet GetBySlideShowId(int nSlideShowId);
        DataRow GetById(int nSlideId);
        int GetSlideStorageIdById(int nSlideId);
        /// <summary>
        /// Only Insert takes the owning slide-show id, since Update has no such parameter.
        /// </summary>
        int Insert(int nSlideShowId, string strTitle, int nStyle, int nTransition, int nShowTime);
        void Update(int nSlideId, string strTitle, int nStyle, int nTransition, int nShowTime);
        void Delete(int nSlideId);
    }
}
