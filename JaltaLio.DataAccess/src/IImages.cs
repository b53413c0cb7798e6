/*
 * Stores images, each with a name, a default markup tool, a category and a disabled flag.
 * InsertFromList takes three lists side by side. Nothing in the signature ties them together, so
 * keeping them the same length is up to the caller.
 */
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IImages : IDataAccessObject, IDataAccessCacheObject
    {
        int GetStorageIdById(int nImageId);
        int Insert(string strImageName, int nDefaultMarkupTool, int nImageCategoryId, bool bDisabled);
        void InsertFromList(string strPractice, List<string> listImagesNames, List<string> listCategories, List<byte[]> listImages);
        void Update(int nImageId, string strImageName, int nDefaultMarkupTool, int nImageCategoryId, bool bDisabled);
        void UpdateNotResize(int nImageId);
    }
}
