/*
 * Declares time-clock session access: list and single-row reads, checks for an open session and
 * for payment, inserts with or without times, and updates to times, total pay and pay rate.
 */
namespace JaltaLio.DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITimeClockSesions : IDataAccessObject
    {
        DataSet GetForListView(int nTimeClockUserId, int nFacilityId, bool bAnyDate, DateTime dt1, DateTime dt2);
        DataRow GetById(int nTimeClockSesionId);
        DataSet GetByComputer(string Computer);
        DataSet GetByUserId();
        bool GetUserLastSessionStillOpenOnSystem(int nTimeClockUserId, string Computer);
        bool HasPaid(int nTimeClockSesionId);

        /// <summary>
        /// Insert takes explicit start, stop and worked time, while InsertInfo takes only facility,
        /// user and computer and no times at all.
        /// </summary>
        int Insert(DateTime StartTime, DateTime StopTime, int WorkedTime,
            int ServiceFacilityId, int UserId, string Computer);
        int InsertInfo(int ServiceFacilityId, int UserId, string Computer);

        void Update(int TimeClockSesionId, DateTime StartTime, DateTime StopTime, int WorkedTime,
            int ServiceFacilityId, int UserId);
        /// <summary>
        /// Takes worked minutes together with the user and facility pair that ITimeClockPayRates
        /// also uses to key pay rates.
        /// </summary>
        void UpdateTotalPay(int nTimeClockSesionId, int nWorkedMins, int nTimeClockUserId, int nFacilityId);
        void UpdateStopTimeAndWorkedTime(int TimeClockSesionId);
        void UpdateNewPayRate(int nTimeClockSesionId, double dNewPayRate);

        void Delete(int TimeClockSesionId);
    }
}
