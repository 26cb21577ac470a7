namespace Slogan
{
    /// <summary>
    /// The Windows result code of a file action (DragFileInfo.CurrentActionReulst); 1223
    /// (ERROR_CANCELLED) when the user cancelled it.
    /// </summary>
    public class ActionResult
    {
        public int ActionCode { get; set; }
    }
}
