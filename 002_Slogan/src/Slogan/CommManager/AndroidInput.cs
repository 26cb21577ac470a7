namespace Slogan
{
    /// <summary>
    /// The input events the cast windows send to the phone, in Android's terms (NDK keycodes.h,
    /// input.h); the windows write them big-endian into the control packets themselves.
    /// </summary>
    public enum android_keycode
    {
        AKEYCODE_HOME = 3,
        AKEYCODE_BACK = 4,
        AKEYCODE_DPAD_UP = 19,
        AKEYCODE_DPAD_DOWN = 20,
        AKEYCODE_DPAD_LEFT = 21,
        AKEYCODE_DPAD_RIGHT = 22,
        AKEYCODE_VOLUME_UP = 24,
        AKEYCODE_VOLUME_DOWN = 25,
        AKEYCODE_COMMA = 55,
        AKEYCODE_PERIOD = 56,
        AKEYCODE_ALT_LEFT = 57,
        AKEYCODE_ALT_RIGHT = 58,
        AKEYCODE_SHIFT_LEFT = 59,
        AKEYCODE_SHIFT_RIGHT = 60,
        AKEYCODE_TAB = 61,
        AKEYCODE_SPACE = 62,
        AKEYCODE_ENTER = 66,
        AKEYCODE_DEL = 67,
        AKEYCODE_GRAVE = 68,
        AKEYCODE_MINUS = 69,
        AKEYCODE_EQUALS = 70,
        AKEYCODE_LEFT_BRACKET = 71,
        AKEYCODE_RIGHT_BRACKET = 72,
        AKEYCODE_BACKSLASH = 73,
        AKEYCODE_SEMICOLON = 74,
        AKEYCODE_APOSTROPHE = 75,
        AKEYCODE_SLASH = 76,
        AKEYCODE_PAGE_UP = 92,
        AKEYCODE_PAGE_DOWN = 93,
        AKEYCODE_FORWARD_DEL = 112,
        AKEYCODE_CTRL_LEFT = 113,
        AKEYCODE_CTRL_RIGHT = 114,
        AKEYCODE_MOVE_HOME = 122,
        AKEYCODE_MOVE_END = 123,
        AKEYCODE_INSERT = 124,
        AKEYCODE_NUM_LOCK = 143,
        AKEYCODE_NUMPAD_5 = 149,
        AKEYCODE_NUMPAD_DIVIDE = 154,
        AKEYCODE_NUMPAD_MULTIPLY = 155,
        AKEYCODE_NUMPAD_ENTER = 160,
        AKEYCODE_APP_SWITCH = 187
    }

    public enum android_metastate
    {
        AMETA_NONE = 0,
        AMETA_SHIFT_ON = 0x01,
        AMETA_ALT_ON = 0x02,
        AMETA_SYM_ON = 0x04,
        AMETA_ALT_LEFT_ON = 0x10,
        AMETA_ALT_RIGHT_ON = 0x20,
        AMETA_SHIFT_LEFT_ON = 0x40,
        AMETA_SHIFT_RIGHT_ON = 0x80,
        AMETA_CTRL_ON = 0x1000,
        AMETA_CTRL_LEFT_ON = 0x2000,
        AMETA_CTRL_RIGHT_ON = 0x4000,
        AMETA_CAPS_LOCK_ON = 0x100000,
        AMETA_NUM_LOCK_ON = 0x200000
    }

    public enum key_type
    {
        AKEY_EVENT_ACTION_DOWN = 0,
        AKEY_EVENT_ACTION_UP = 1
    }

    public enum android_motionevent_action
    {
        AMOTION_EVENT_ACTION_DOWN = 0,
        AMOTION_EVENT_ACTION_UP = 1,
        AMOTION_EVENT_ACTION_MOVE = 2
    }

    public enum android_motionevent_buttons
    {
        AMOTION_EVENT_BUTTON_PRIMARY = 1
    }

    /// <summary>
    /// A point on the phone's screen and the screen size it refers to.
    /// </summary>
    public class position
    {
        public int x { get; set; }

        public int y { get; set; }

        public short width { get; set; }

        public short height { get; set; }
    }

    public class inject_keycode_msg
    {
        public key_type action { get; set; }

        public android_keycode keycode { get; set; }

        public android_metastate metastate { get; set; }
    }

    public class inject_touch_event_msg
    {
        public android_motionevent_action action { get; set; }

        public long pointer_id { get; set; }

        public position position { get; set; }

        public int pressure { get; set; }

        public android_motionevent_buttons buttons { get; set; }
    }

    public class inject_scroll_event_msg
    {
        public position position { get; set; }

        public int hscroll { get; set; }

        public int vscroll { get; set; }
    }

    /// <summary>
    /// One control message to the phone: the event it carries.
    /// </summary>
    public class control_msg
    {
        public inject_keycode_msg inject_Keycode { get; set; }

        public inject_touch_event_msg inject_Touch_Event { get; set; }

        public inject_scroll_event_msg inject_Scroll_Event { get; set; }
    }
}
