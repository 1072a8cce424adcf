namespace Alrato.Data
{
    /// <summary>
    /// Handles a change that is about to happen; setting e.Cancel stops it.
    /// </summary>
    public delegate void CancelableChangeEventHandler(CancelableAutoChangeEventArgs e);

    /// <summary>
    /// Handles the changes of one committed batch.
    /// </summary>
    public delegate void BatchEventsHandler(BatchEventsArgs e);
}
