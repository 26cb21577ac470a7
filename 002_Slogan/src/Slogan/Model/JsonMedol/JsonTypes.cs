/*
 * Names the kinds of message the phone sends. msg_type tells a command from information. cmd_type
 * and info_type list the commands and the kinds of information under the names the phone uses.
 * Since each kind is looked up by name, a renamed member no longer matches.
 */
namespace Slogan.Model.JsonMedol
{
    /// <summary>
    /// The msg_type of a message from the phone.
    /// </summary>
    public enum msg_type
    {
        /// <summary>
        /// Tells whether the message's type name is looked up in cmd_type or in info_type.
        /// </summary>
        cmd,
        info
    }

    /// <summary>
    /// The cmd_type names of the commands the phone sends (parsed by name).
    /// </summary>
    public enum cmd_type
    {
        file_open,
        file_transfer,
        hungup_call,
        synergy_disconnect,
        synergy_disconnect_bt,
        screen_off,
        file_transfer_mode,
        file_pc_backup,
        viewType,
        /// <summary>
        /// ShowCover and HideCover keep their mixed case and have no underscore. Leave them spelled
        /// as they stand, because the name is what gets matched.
        /// </summary>
        ShowCover,
        HideCover,
        synergy_pc_input_mode_start,
        synergy_pc_update_cursor_position,
        synergy_pc_input_mode_stop,
        reqksc,
        start_mirror_result,
        launcherswitchstatus,
        show_drag_guide,
        api_level,
        displayID,
        open_mirage_window_status,
        stop_mirage_window_done,
        close_mirage_window,
        send_file_to_pc_error,
        net_check_req,
        sendfilecancel,
        heycast_error,
        enable_key_event,
        synergy_interrupt_ring_phone,
        codec_info,
        split_screen_state
    }

    /// <summary>
    /// The info_type names of the information the phone sends (parsed by name).
    /// </summary>
    public enum info_type
    {
        device_name,
        battery_info,
        incall_info,
        incallui_info,
        navigationbar_state,
        screen_state,
        brand,
        device_id,
        vplaying,
        phone_model,
        wallpaper_info,
        resolution,
        /// <summary>
        /// viewType also appears in cmd_type. The two enums are separate types, so one name can be
        /// both a command and a kind of information.
        /// </summary>
        viewType,
        accept_pc_control,
        NewFile,
        sendfiletopc,
        sendfiletopcdone,
        app_info,
        app_info_update,
        open_mirage_window_by_phone,
        appcall_info,
        vdc_audio_device_info_incallui,
        vdc_audio_enable_result,
        vdc_audio_disable_result,
        vdc_audio_enable_result_notification,
        vdc_audio_disable_result_notification,
        vdc_audio_device_info,
        synergy_show_privacy_toast,
        start_mirror,
        is_fold_device,
        fold_mode_change
    }
}
