SELECT
    IF(CONCAT(Users.FirstName, ' ', Users.LastName) != ' ', CONCAT(Users.FirstName, ' ', Users.LastName), Users.UserName) AS Employee,
    IFNULL(ServiceFacilities.Name, '') AS Location,
    COUNT(*) AS Sessions,
    ROUND(SUM(TimeClockSesions.WorkedTime) / 60, 2) AS Hours,
    SUM(TimeClockSesions.TotalPay) AS Pay
FROM TimeClockSesions
    INNER JOIN Users ON (Users.UserId = TimeClockSesions.UserId)
    LEFT JOIN ServiceFacilities ON (ServiceFacilities.ServiceFacilityId = TimeClockSesions.ServiceFacilityId)
WHERE TimeClockSesions.DeletedUserId = 0 AND YEAR(TimeClockSesions.StopTime) > 1900
GROUP BY Users.UserId, TimeClockSesions.ServiceFacilityId
ORDER BY Employee, Location
