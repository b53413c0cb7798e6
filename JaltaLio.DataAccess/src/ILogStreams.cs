/*
 * Keeps a stream name and sequence token for log groups. Every method is keyed by the group name
 * string.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface ILogStreams : IDataAccessObject
    {
        DataRow GetByGroup(string strLogGroup);
        void Insert(string strLogGroup, string strStreamName);
        void Update(string strLogGroup, string strStreamName, string strSequenceToken);
        void DeleteByGroup(string strLogGroup);
    }
}
