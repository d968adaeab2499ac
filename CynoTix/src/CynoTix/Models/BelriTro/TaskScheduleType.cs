namespace CynoTix.Models.BelriTro
{
    /// <summary>
    /// Kind of TaskSchedules row: its integer is stored and posted, its name goes into the
    /// "type=" query of TaskSchedules/Multiple.
    /// </summary>
    public enum TaskScheduleType
    {
        Measure,
        Warning
    }
}
