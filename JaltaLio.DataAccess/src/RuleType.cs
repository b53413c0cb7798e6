/*
 * Kind of rule, from 1 to 3, with None at 0 as the unset default.
 */
namespace JaltaLio.DataAccess
{
    public enum RuleType
    {
        None = 0,
        Clinical_Decision_Support_Rules = 1,
        Clinical_Reminder = 2,
        Patient_List = 3
    }
}
