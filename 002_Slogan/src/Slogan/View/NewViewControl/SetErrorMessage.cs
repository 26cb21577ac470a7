/*
 * Message carrying how many check rows to mark as failed.
 */
namespace Slogan.View.NewViewControl
{
    public class SetErrorMessage
    {
        public int ErrorCount { get; set; }
    }
}
