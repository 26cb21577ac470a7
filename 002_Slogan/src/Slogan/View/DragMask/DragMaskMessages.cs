/*
 * Plain message payloads for drag and mask overlays; each class carries only the fields a sender
 * fills in and a receiver reads, with no behaviour of its own.
 */
using Slogan.CommManager;

namespace Slogan.View.DragMask
{
    /// <summary>
    /// 拖拽遮罩消息, 只触发一次
    /// </summary>
    public class DragMaskMessage
	{
        public PosMessageArgs UpdateMessageInfo { get; set; }
        public string WindowTag { get; set; }
    }

    /// <summary>
    /// 在目标设备上展示拖拽遮罩
    /// </summary>
    public class DragMaskShowMessage
    {
        public int TargetDisplayId { get; set; }
    }

    /// <summary>
    /// 在目标设备上展示提示遮罩
    /// </summary>
    public class ShowOtherMaskMessage
    {
        public int TargetDisplayId { get; set; }
    }

	public class ShowOtherLoadingMaskMessage
	{
		public string ViewToken { get; set; }
	}
}
