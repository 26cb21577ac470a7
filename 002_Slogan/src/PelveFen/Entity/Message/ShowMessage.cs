/*
 * Empty marker classes whose type alone signals a show, close or popup-close request.
 */
namespace PelveFen.Entity.Message
{
    public class ShowMessage
    {
    }

    public class CloseMessage
    {
    }

    public class CloseMessageTemplate02
    {
    }

    public class CloseMessageTemplate03
    {
    }

    public class ClosePopMessage
    {
    }
}
