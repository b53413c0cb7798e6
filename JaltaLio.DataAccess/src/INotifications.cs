/*
 * Declares registering and removing a device from admin. It also declares adding a notification
 * whose user id may be null, with key-value data attached.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface INotifications : IDataAccessObject
    {
        void AddDeviceFromAdmin(string deviceToken, string deviceType, string deviceId);
        void DeleteDeviceFromAdmin();
        void AddNotification(int? userId, string title, string subTitle, string body, string targetDevices, Dictionary<string, object> data);
    }
}
