namespace JaltaLio.Definitions
{
    /// <summary>
    /// Date a document retention rule counts from (DocumentRetentionRules.RuleStartDateType).
    /// </summary>
    public enum DocumentRetentionRuleDateTypes
    {
        DocumentCreateDate = 0,
        DocumentDate = 1
    }

    /// <summary>
    /// Unit of a document retention rule's RuleTimeUnits (DocumentRetentionRules.RuleTimeType).
    /// </summary>
    public enum DocumentRetentionRuleTimeTypes
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Year = 3
    }
}
