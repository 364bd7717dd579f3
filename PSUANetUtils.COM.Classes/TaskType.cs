namespace PSUANetUtils.COM.Classes
{
    /// <summary>
    /// Kind of job a QueueTask runs.
    /// </summary>
    enum TaskType { Custom };
}
