/*
 * Records login attempts in the Logins table and tracks which logins are still active through the
 * IsLogged flag. The name-based Insert resolves device and operating system names to ids, creating
 * entries that don't exist, before calling the id-based Insert. LogOut and LogOutConcurrences both
 * work from Client.LoginId: LogOut clears the current login, and LogOutConcurrences clears the
 * other active logins of the same practice, user and device.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class Logins : DataAccessObject, ILogins
    {
        public int Insert(int practiceId, int userId, string device, string operatingSystem, string error, bool bIsLogged = false)
        {
            // A result of 0 or less means the name is unknown, so a new device is inserted and its
            // returned id is used.
            int nDeviceId = Client.Devices.GetIdByName(device);
            if (nDeviceId <= 0)
                nDeviceId = Client.Devices.Insert(device);

            int nOperatingSystemId = Client.OperatingSystems.GetIdByName(operatingSystem);
            if (nOperatingSystemId <= 0)
                nOperatingSystemId = Client.OperatingSystems.Insert(operatingSystem);

            // Passes on whatever the id-based overload returns.
            return Insert(practiceId, userId, nDeviceId, nOperatingSystemId, error, bIsLogged);
        }

        /// <summary>
        /// Date is set by the database's NOW(). The method returns the value of Client.Execute.
        /// </summary>
        public int Insert(int practiceId, int userId, int deviceId, int operatingSystemId, string error, bool bIsLogged = false)
        {
            string     strQuery         = "INSERT INTO {PracticesPrefix}Logins (PracticeId, UserId, DeviceId, OperatingSystemId, Date, Error, IsLogged) VALUES (?practiceId, ?userId, ?deviceId, ?operatingSystemId, NOW(), ?error, ?isLogged)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                 { "?practiceId",         practiceId        },
                 { "?userId",             userId            },
                 { "?deviceId",           deviceId          },
                 { "?operatingSystemId",  operatingSystemId },
                 { "?error",              error             },
                 { "?isLogged",           bIsLogged         }
            };

            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Keeps one active login per practice, user and device by clearing IsLogged on every other
        /// matching row. The current login itself is excluded and stays as it is.
        /// </summary>
        public void LogOutConcurrences()
        {
            int nLoginId = Client.LoginId;
            DataRow row = GetById(nLoginId);
            // If Client.LoginId matches no row, nothing is updated.
            if (row != null)
            {
                int nPracticeId = Convert.ToInt32(row["PracticeId"]);
                int nUserId = Convert.ToInt32(row["UserId"]);
                int nDeviceId = Convert.ToInt32(row["DeviceId"]);

                string strQuery = @"UPDATE {PracticesPrefix}Logins SET IsLogged = 0
                            WHERE Id!=?Id 
                                AND PracticeId=?PracticeId 
                                AND UserId=?UserId 
                                AND DeviceId=?DeviceId
                                AND IsLogged=1";

                Dictionary<string, object> parameters = new Dictionary<string, object>
                 {
                      { "?Id", nLoginId },
                      { "?PracticeId", nPracticeId },
                      { "?UserId", nUserId },
                      { "?DeviceId", nDeviceId }
                 };

                Client.Execute(strQuery, parameters);
            }
        }

        /// <summary>
        /// Clears IsLogged only on the current login's row; other sessions of the same user are
        /// left unchanged.
        /// </summary>
        public void LogOut()
        {
            int nLoginId = Client.LoginId;

            string strQuery = @"UPDATE {PracticesPrefix}Logins 
                            SET IsLogged = 0 
                          WHERE Id=?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                 {
                      { "?Id", nLoginId }
                 };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// The LEFT JOIN still returns the login when its device row is missing; DeviceName is then
        /// a database null.
        /// </summary>
        private DataRow GetById(int nId)
        {
            string strQuery = "SELECT log.*, dev.Name AS DeviceName FROM {PracticesPrefix}Logins AS log LEFT JOIN {PracticesPrefix}devices AS dev ON(dev.Id = log.DeviceId) WHERE log.Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?Id", nId }
            };
            return Client.GetDataRow(strQuery, parameters);
        }
    }
}
