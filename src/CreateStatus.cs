namespace DalviDor
{
    /// <summary>
    /// Outcome of the CreateAction form.
    /// </summary>
    public enum CreateStatus
    {
        Cancelled,
        Created
    }
}
