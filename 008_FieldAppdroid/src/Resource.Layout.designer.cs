#pragma warning disable 1591

namespace FieldApp.droid {
	
	
	public partial class Resource {
		
		public partial class Id {
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Integer {
			
			// aapt resource value: 0x7f090000
			public const int abc_config_activityDefaultDur = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int abc_config_activityShortDur = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int app_bar_elevation_anim_duration = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int bottom_sheet_slide_duration = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int cancel_button_image_alpha = 2131296260;
			
			// aapt resource value: 0x7f090005
			public const int config_navAnimTime = 2131296261;
			
			// aapt resource value: 0x7f090006
			public const int config_tooltipAnimTime = 2131296262;
			
			// aapt resource value: 0x7f090007
			public const int design_snackbar_text_max_lines = 2131296263;
			
			// aapt resource value: 0x7f090008
			public const int design_tab_indicator_anim_duration_ms = 2131296264;
			
			// aapt resource value: 0x7f090009
			public const int google_play_services_version = 2131296265;
			
			// aapt resource value: 0x7f09000a
			public const int hide_password_duration = 2131296266;
			
			// aapt resource value: 0x7f09000b
			public const int material_motion_duration_long_1 = 2131296267;
			
			// aapt resource value: 0x7f09000c
			public const int material_motion_duration_long_2 = 2131296268;
			
			// aapt resource value: 0x7f09000d
			public const int material_motion_duration_medium_1 = 2131296269;
			
			// aapt resource value: 0x7f09000e
			public const int material_motion_duration_medium_2 = 2131296270;
			
			// aapt resource value: 0x7f09000f
			public const int material_motion_duration_short_1 = 2131296271;
			
			// aapt resource value: 0x7f090010
			public const int material_motion_duration_short_2 = 2131296272;
			
			// aapt resource value: 0x7f090011
			public const int material_motion_path = 2131296273;
			
			// aapt resource value: 0x7f090012
			public const int mr_cast_volume_slider_layout_animation_duration_ms = 2131296274;
			
			// aapt resource value: 0x7f090013
			public const int mr_controller_volume_group_list_animation_duration_ms = 2131296275;
			
			// aapt resource value: 0x7f090014
			public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131296276;
			
			// aapt resource value: 0x7f090015
			public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131296277;
			
			// aapt resource value: 0x7f090016
			public const int mr_update_routes_delay_ms = 2131296278;
			
			// aapt resource value: 0x7f090017
			public const int mtrl_badge_max_character_count = 2131296279;
			
			// aapt resource value: 0x7f090018
			public const int mtrl_btn_anim_delay_ms = 2131296280;
			
			// aapt resource value: 0x7f090019
			public const int mtrl_btn_anim_duration_ms = 2131296281;
			
			// aapt resource value: 0x7f09001a
			public const int mtrl_calendar_header_orientation = 2131296282;
			
			// aapt resource value: 0x7f09001b
			public const int mtrl_calendar_selection_text_lines = 2131296283;
			
			// aapt resource value: 0x7f09001c
			public const int mtrl_calendar_year_selector_span = 2131296284;
			
			// aapt resource value: 0x7f09001d
			public const int mtrl_card_anim_delay_ms = 2131296285;
			
			// aapt resource value: 0x7f09001e
			public const int mtrl_card_anim_duration_ms = 2131296286;
			
			// aapt resource value: 0x7f09001f
			public const int mtrl_chip_anim_duration = 2131296287;
			
			// aapt resource value: 0x7f090020
			public const int mtrl_tab_indicator_anim_duration_ms = 2131296288;
			
			// aapt resource value: 0x7f090021
			public const int show_password_duration = 2131296289;
			
			// aapt resource value: 0x7f090022
			public const int status_bar_notification_info_maxnum = 2131296290;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public partial class Interpolator {
			
			// aapt resource value: 0x7f0a0000
			public const int btn_checkbox_checked_mtrl_animation_interpolator_0 = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public const int btn_checkbox_checked_mtrl_animation_interpolator_1 = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public const int btn_checkbox_unchecked_mtrl_animation_interpolator_0 = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public const int btn_checkbox_unchecked_mtrl_animation_interpolator_1 = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public const int btn_radio_to_off_mtrl_animation_interpolator_0 = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public const int btn_radio_to_on_mtrl_animation_interpolator_0 = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int fast_out_slow_in = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int mr_fast_out_slow_in = 2131361799;
			
			// aapt resource value: 0x7f0a0008
			public const int mr_linear_out_slow_in = 2131361800;
			
			// aapt resource value: 0x7f0a0009
			public const int mtrl_fast_out_linear_in = 2131361801;
			
			// aapt resource value: 0x7f0a000a
			public const int mtrl_fast_out_slow_in = 2131361802;
			
			// aapt resource value: 0x7f0a000b
			public const int mtrl_linear = 2131361803;
			
			// aapt resource value: 0x7f0a000c
			public const int mtrl_linear_out_slow_in = 2131361804;
			
			static Interpolator() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0b0000
			public const int __arcore_education = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int abc_action_bar_title_item = 2131427329;
			
			// aapt resource value: 0x7f0b0002
			public const int abc_action_bar_up_container = 2131427330;
			
			// aapt resource value: 0x7f0b0003
			public const int abc_action_menu_item_layout = 2131427331;
			
			// aapt resource value: 0x7f0b0004
			public const int abc_action_menu_layout = 2131427332;
			
			// aapt resource value: 0x7f0b0005
			public const int abc_action_mode_bar = 2131427333;
			
			// aapt resource value: 0x7f0b0006
			public const int abc_action_mode_close_item_material = 2131427334;
			
			// aapt resource value: 0x7f0b0007
			public const int abc_activity_chooser_view = 2131427335;
			
			// aapt resource value: 0x7f0b0008
			public const int abc_activity_chooser_view_list_item = 2131427336;
			
			// aapt resource value: 0x7f0b0009
			public const int abc_alert_dialog_button_bar_material = 2131427337;
			
			// aapt resource value: 0x7f0b000a
			public const int abc_alert_dialog_material = 2131427338;
			
			// aapt resource value: 0x7f0b000b
			public const int abc_alert_dialog_title_material = 2131427339;
			
			// aapt resource value: 0x7f0b000c
			public const int abc_cascading_menu_item_layout = 2131427340;
			
			// aapt resource value: 0x7f0b000d
			public const int abc_dialog_title_material = 2131427341;
			
			// aapt resource value: 0x7f0b000e
			public const int abc_expanded_menu_layout = 2131427342;
			
			// aapt resource value: 0x7f0b000f
			public const int abc_list_menu_item_checkbox = 2131427343;
			
			// aapt resource value: 0x7f0b0010
			public const int abc_list_menu_item_icon = 2131427344;
			
			// aapt resource value: 0x7f0b0011
			public const int abc_list_menu_item_layout = 2131427345;
			
			// aapt resource value: 0x7f0b0012
			public const int abc_list_menu_item_radio = 2131427346;
			
			// aapt resource value: 0x7f0b0013
			public const int abc_popup_menu_header_item_layout = 2131427347;
			
			// aapt resource value: 0x7f0b0014
			public const int abc_popup_menu_item_layout = 2131427348;
			
			// aapt resource value: 0x7f0b0015
			public const int abc_screen_content_include = 2131427349;
			
			// aapt resource value: 0x7f0b0016
			public const int abc_screen_simple = 2131427350;
			
			// aapt resource value: 0x7f0b0017
			public const int abc_screen_simple_overlay_action_mode = 2131427351;
			
			// aapt resource value: 0x7f0b0018
			public const int abc_screen_toolbar = 2131427352;
			
			// aapt resource value: 0x7f0b0019
			public const int abc_search_dropdown_item_icons_2line = 2131427353;
			
			// aapt resource value: 0x7f0b001a
			public const int abc_search_view = 2131427354;
			
			// aapt resource value: 0x7f0b001b
			public const int abc_select_dialog_material = 2131427355;
			
			// aapt resource value: 0x7f0b001c
			public const int abc_tooltip = 2131427356;
			
			// aapt resource value: 0x7f0b001d
			public const int borderless_image_button = 2131427357;
			
			// aapt resource value: 0x7f0b001e
			public const int borderless_text_button = 2131427358;
			
			// aapt resource value: 0x7f0b001f
			public const int BottomTabLayout = 2131427359;
			
			// aapt resource value: 0x7f0b0020
			public const int browser_actions_context_menu_page = 2131427360;
			
			// aapt resource value: 0x7f0b0021
			public const int browser_actions_context_menu_row = 2131427361;
			
			// aapt resource value: 0x7f0b0022
			public const int camera_preview = 2131427362;
			
			// aapt resource value: 0x7f0b0023
			public const int camera_shutter_button = 2131427363;
			
			// aapt resource value: 0x7f0b0024
			public const int Counter = 2131427364;
			
			// aapt resource value: 0x7f0b0025
			public const int custom_dialog = 2131427365;
			
			// aapt resource value: 0x7f0b0026
			public const int daily_log_form_entry_heading = 2131427366;
			
			// aapt resource value: 0x7f0b0027
			public const int daily_log_list_item_cell = 2131427367;
			
			// aapt resource value: 0x7f0b0028
			public const int design_bottom_navigation_item = 2131427368;
			
			// aapt resource value: 0x7f0b0029
			public const int design_bottom_sheet_dialog = 2131427369;
			
			// aapt resource value: 0x7f0b002a
			public const int design_layout_snackbar = 2131427370;
			
			// aapt resource value: 0x7f0b002b
			public const int design_layout_snackbar_include = 2131427371;
			
			// aapt resource value: 0x7f0b002c
			public const int design_layout_tab_icon = 2131427372;
			
			// aapt resource value: 0x7f0b002d
			public const int design_layout_tab_text = 2131427373;
			
			// aapt resource value: 0x7f0b002e
			public const int design_menu_item_action_area = 2131427374;
			
			// aapt resource value: 0x7f0b002f
			public const int design_navigation_item = 2131427375;
			
			// aapt resource value: 0x7f0b0030
			public const int design_navigation_item_header = 2131427376;
			
			// aapt resource value: 0x7f0b0031
			public const int design_navigation_item_separator = 2131427377;
			
			// aapt resource value: 0x7f0b0032
			public const int design_navigation_item_subheader = 2131427378;
			
			// aapt resource value: 0x7f0b0033
			public const int design_navigation_menu = 2131427379;
			
			// aapt resource value: 0x7f0b0034
			public const int design_navigation_menu_item = 2131427380;
			
			// aapt resource value: 0x7f0b0035
			public const int design_text_input_end_icon = 2131427381;
			
			// aapt resource value: 0x7f0b0036
			public const int design_text_input_start_icon = 2131427382;
			
			// aapt resource value: 0x7f0b0037
			public const int dialogListViewRow = 2131427383;
			
			// aapt resource value: 0x7f0b0038
			public const int expand_button = 2131427384;
			
			// aapt resource value: 0x7f0b0039
			public const int extended_treeview_cell = 2131427385;
			
			// aapt resource value: 0x7f0b003a
			public const int FallbackTabbarDoNotUse = 2131427386;
			
			// aapt resource value: 0x7f0b003b
			public const int FallbackToolbarDoNotUse = 2131427387;
			
			// aapt resource value: 0x7f0b003c
			public const int file_store_cell = 2131427388;
			
			// aapt resource value: 0x7f0b003d
			public const int FlyoutContent = 2131427389;
			
			// aapt resource value: 0x7f0b003e
			public const int form_entry_bool = 2131427390;
			
			// aapt resource value: 0x7f0b003f
			public const int form_entry_button = 2131427391;
			
			// aapt resource value: 0x7f0b0040
			public const int form_entry_date = 2131427392;
			
			// aapt resource value: 0x7f0b0041
			public const int form_entry_enum = 2131427393;
			
			// aapt resource value: 0x7f0b0042
			public const int form_entry_heading = 2131427394;
			
			// aapt resource value: 0x7f0b0043
			public const int form_entry_helptext = 2131427395;
			
			// aapt resource value: 0x7f0b0044
			public const int form_entry_label = 2131427396;
			
			// aapt resource value: 0x7f0b0045
			public const int form_entry_latesttask = 2131427397;
			
			// aapt resource value: 0x7f0b0046
			public const int form_entry_navigate_horizontal = 2131427398;
			
			// aapt resource value: 0x7f0b0047
			public const int form_entry_navigate_multiline = 2131427399;
			
			// aapt resource value: 0x7f0b0048
			public const int form_entry_navigate_vertical = 2131427400;
			
			// aapt resource value: 0x7f0b0049
			public const int form_entry_photo = 2131427401;
			
			// aapt resource value: 0x7f0b004b
			public const int form_entry_photoview = 2131427403;
			
			// aapt resource value: 0x7f0b004a
			public const int form_entry_photo_button = 2131427402;
			
			// aapt resource value: 0x7f0b004c
			public const int form_entry_registrationitem = 2131427404;
			
			// aapt resource value: 0x7f0b004d
			public const int form_entry_segmentedcontrol = 2131427405;
			
			// aapt resource value: 0x7f0b004e
			public const int form_entry_signature = 2131427406;
			
			// aapt resource value: 0x7f0b004f
			public const int form_entry_taskattachment = 2131427407;
			
			// aapt resource value: 0x7f0b0050
			public const int form_entry_text = 2131427408;
			
			// aapt resource value: 0x7f0b0051
			public const int form_entry_text_multiline = 2131427409;
			
			// aapt resource value: 0x7f0b0052
			public const int form_entry_time = 2131427410;
			
			// aapt resource value: 0x7f0b0053
			public const int form_entry_time_duration = 2131427411;
			
			// aapt resource value: 0x7f0b0054
			public const int form_entry_userprofile = 2131427412;
			
			// aapt resource value: 0x7f0b0055
			public const int form_entry_webview = 2131427413;
			
			// aapt resource value: 0x7f0b0056
			public const int form_footer = 2131427414;
			
			// aapt resource value: 0x7f0b0057
			public const int form_section = 2131427415;
			
			// aapt resource value: 0x7f0b0058
			public const int formfieldButtonLayout = 2131427416;
			
			// aapt resource value: 0x7f0b0059
			public const int horizontal_viewpager = 2131427417;
			
			// aapt resource value: 0x7f0b005a
			public const int image_frame = 2131427418;
			
			// aapt resource value: 0x7f0b005b
			public const int image_rotate = 2131427419;
			
			// aapt resource value: 0x7f0b005c
			public const int list_item_cell = 2131427420;
			
			// aapt resource value: 0x7f0b005d
			public const int listViewRow = 2131427421;
			
			// aapt resource value: 0x7f0b005e
			public const int material_chip_input_combo = 2131427422;
			
			// aapt resource value: 0x7f0b005f
			public const int material_clock_display = 2131427423;
			
			// aapt resource value: 0x7f0b0060
			public const int material_clock_display_divider = 2131427424;
			
			// aapt resource value: 0x7f0b0061
			public const int material_clock_period_toggle = 2131427425;
			
			// aapt resource value: 0x7f0b0062
			public const int material_clock_period_toggle_land = 2131427426;
			
			// aapt resource value: 0x7f0b0063
			public const int material_clockface_textview = 2131427427;
			
			// aapt resource value: 0x7f0b0064
			public const int material_clockface_view = 2131427428;
			
			// aapt resource value: 0x7f0b0065
			public const int material_radial_view_group = 2131427429;
			
			// aapt resource value: 0x7f0b0066
			public const int material_textinput_timepicker = 2131427430;
			
			// aapt resource value: 0x7f0b0067
			public const int material_time_chip = 2131427431;
			
			// aapt resource value: 0x7f0b0068
			public const int material_time_input = 2131427432;
			
			// aapt resource value: 0x7f0b0069
			public const int material_timepicker = 2131427433;
			
			// aapt resource value: 0x7f0b006a
			public const int material_timepicker_dialog = 2131427434;
			
			// aapt resource value: 0x7f0b006b
			public const int material_timepicker_textinput_display = 2131427435;
			
			// aapt resource value: 0x7f0b006c
			public const int mini_fab = 2131427436;
			
			// aapt resource value: 0x7f0b006d
			public const int mr_cast_dialog = 2131427437;
			
			// aapt resource value: 0x7f0b006e
			public const int mr_cast_group_item = 2131427438;
			
			// aapt resource value: 0x7f0b006f
			public const int mr_cast_group_volume_item = 2131427439;
			
			// aapt resource value: 0x7f0b0070
			public const int mr_cast_header_item = 2131427440;
			
			// aapt resource value: 0x7f0b0071
			public const int mr_cast_media_metadata = 2131427441;
			
			// aapt resource value: 0x7f0b0072
			public const int mr_cast_route_item = 2131427442;
			
			// aapt resource value: 0x7f0b0073
			public const int mr_chooser_dialog = 2131427443;
			
			// aapt resource value: 0x7f0b0074
			public const int mr_chooser_list_item = 2131427444;
			
			// aapt resource value: 0x7f0b0075
			public const int mr_controller_material_dialog_b = 2131427445;
			
			// aapt resource value: 0x7f0b0076
			public const int mr_controller_volume_item = 2131427446;
			
			// aapt resource value: 0x7f0b0077
			public const int mr_picker_dialog = 2131427447;
			
			// aapt resource value: 0x7f0b0078
			public const int mr_picker_header_item = 2131427448;
			
			// aapt resource value: 0x7f0b0079
			public const int mr_picker_route_item = 2131427449;
			
			// aapt resource value: 0x7f0b007a
			public const int mr_playback_control = 2131427450;
			
			// aapt resource value: 0x7f0b007b
			public const int mr_volume_control = 2131427451;
			
			// aapt resource value: 0x7f0b007c
			public const int mtrl_alert_dialog = 2131427452;
			
			// aapt resource value: 0x7f0b007d
			public const int mtrl_alert_dialog_actions = 2131427453;
			
			// aapt resource value: 0x7f0b007e
			public const int mtrl_alert_dialog_title = 2131427454;
			
			// aapt resource value: 0x7f0b007f
			public const int mtrl_alert_select_dialog_item = 2131427455;
			
			// aapt resource value: 0x7f0b0080
			public const int mtrl_alert_select_dialog_multichoice = 2131427456;
			
			// aapt resource value: 0x7f0b0081
			public const int mtrl_alert_select_dialog_singlechoice = 2131427457;
			
			// aapt resource value: 0x7f0b0082
			public const int mtrl_calendar_day = 2131427458;
			
			// aapt resource value: 0x7f0b0083
			public const int mtrl_calendar_day_of_week = 2131427459;
			
			// aapt resource value: 0x7f0b0084
			public const int mtrl_calendar_days_of_week = 2131427460;
			
			// aapt resource value: 0x7f0b0085
			public const int mtrl_calendar_horizontal = 2131427461;
			
			// aapt resource value: 0x7f0b0086
			public const int mtrl_calendar_month = 2131427462;
			
			// aapt resource value: 0x7f0b0087
			public const int mtrl_calendar_month_labeled = 2131427463;
			
			// aapt resource value: 0x7f0b0088
			public const int mtrl_calendar_month_navigation = 2131427464;
			
			// aapt resource value: 0x7f0b0089
			public const int mtrl_calendar_months = 2131427465;
			
			// aapt resource value: 0x7f0b008a
			public const int mtrl_calendar_vertical = 2131427466;
			
			// aapt resource value: 0x7f0b008b
			public const int mtrl_calendar_year = 2131427467;
			
			// aapt resource value: 0x7f0b008c
			public const int mtrl_layout_snackbar = 2131427468;
			
			// aapt resource value: 0x7f0b008d
			public const int mtrl_layout_snackbar_include = 2131427469;
			
			// aapt resource value: 0x7f0b008e
			public const int mtrl_navigation_rail_item = 2131427470;
			
			// aapt resource value: 0x7f0b008f
			public const int mtrl_picker_actions = 2131427471;
			
			// aapt resource value: 0x7f0b0090
			public const int mtrl_picker_dialog = 2131427472;
			
			// aapt resource value: 0x7f0b0091
			public const int mtrl_picker_fullscreen = 2131427473;
			
			// aapt resource value: 0x7f0b0092
			public const int mtrl_picker_header_dialog = 2131427474;
			
			// aapt resource value: 0x7f0b0093
			public const int mtrl_picker_header_fullscreen = 2131427475;
			
			// aapt resource value: 0x7f0b0094
			public const int mtrl_picker_header_selection_text = 2131427476;
			
			// aapt resource value: 0x7f0b0095
			public const int mtrl_picker_header_title_text = 2131427477;
			
			// aapt resource value: 0x7f0b0096
			public const int mtrl_picker_header_toggle = 2131427478;
			
			// aapt resource value: 0x7f0b0097
			public const int mtrl_picker_text_input_date = 2131427479;
			
			// aapt resource value: 0x7f0b0098
			public const int mtrl_picker_text_input_date_range = 2131427480;
			
			// aapt resource value: 0x7f0b0099
			public const int NavigateDetailCell = 2131427481;
			
			// aapt resource value: 0x7f0b009a
			public const int normal_fab = 2131427482;
			
			// aapt resource value: 0x7f0b009b
			public const int notification_action = 2131427483;
			
			// aapt resource value: 0x7f0b009c
			public const int notification_action_tombstone = 2131427484;
			
			// aapt resource value: 0x7f0b009d
			public const int notification_media_action = 2131427485;
			
			// aapt resource value: 0x7f0b009e
			public const int notification_media_cancel_action = 2131427486;
			
			// aapt resource value: 0x7f0b009f
			public const int notification_template_big_media = 2131427487;
			
			// aapt resource value: 0x7f0b00a0
			public const int notification_template_big_media_custom = 2131427488;
			
			// aapt resource value: 0x7f0b00a1
			public const int notification_template_big_media_narrow = 2131427489;
			
			// aapt resource value: 0x7f0b00a2
			public const int notification_template_big_media_narrow_custom = 2131427490;
			
			// aapt resource value: 0x7f0b00a3
			public const int notification_template_custom_big = 2131427491;
			
			// aapt resource value: 0x7f0b00a4
			public const int notification_template_icon_group = 2131427492;
			
			// aapt resource value: 0x7f0b00a5
			public const int notification_template_lines_media = 2131427493;
			
			// aapt resource value: 0x7f0b00a6
			public const int notification_template_media = 2131427494;
			
			// aapt resource value: 0x7f0b00a7
			public const int notification_template_media_custom = 2131427495;
			
			// aapt resource value: 0x7f0b00a8
			public const int notification_template_part_chronometer = 2131427496;
			
			// aapt resource value: 0x7f0b00a9
			public const int notification_template_part_time = 2131427497;
			
			// aapt resource value: 0x7f0b00aa
			public const int PasswordAlertDialog = 2131427498;
			
			// aapt resource value: 0x7f0b00ab
			public const int preference = 2131427499;
			
			// aapt resource value: 0x7f0b00ac
			public const int preference_category = 2131427500;
			
			// aapt resource value: 0x7f0b00ad
			public const int preference_category_material = 2131427501;
			
			// aapt resource value: 0x7f0b00ae
			public const int preference_dialog_edittext = 2131427502;
			
			// aapt resource value: 0x7f0b00af
			public const int preference_dropdown = 2131427503;
			
			// aapt resource value: 0x7f0b00b0
			public const int preference_dropdown_material = 2131427504;
			
			// aapt resource value: 0x7f0b00b1
			public const int preference_information = 2131427505;
			
			// aapt resource value: 0x7f0b00b2
			public const int preference_information_material = 2131427506;
			
			// aapt resource value: 0x7f0b00b3
			public const int preference_list_fragment = 2131427507;
			
			// aapt resource value: 0x7f0b00b4
			public const int preference_material = 2131427508;
			
			// aapt resource value: 0x7f0b00b5
			public const int preference_recyclerview = 2131427509;
			
			// aapt resource value: 0x7f0b00b6
			public const int preference_widget_checkbox = 2131427510;
			
			// aapt resource value: 0x7f0b00b7
			public const int preference_widget_seekbar = 2131427511;
			
			// aapt resource value: 0x7f0b00b8
			public const int preference_widget_seekbar_material = 2131427512;
			
			// aapt resource value: 0x7f0b00b9
			public const int preference_widget_switch = 2131427513;
			
			// aapt resource value: 0x7f0b00ba
			public const int preference_widget_switch_compat = 2131427514;
			
			// aapt resource value: 0x7f0b00bb
			public const int RootLayout = 2131427515;
			
			// aapt resource value: 0x7f0b00bc
			public const int SegmentedControl = 2131427516;
			
			// aapt resource value: 0x7f0b00bd
			public const int select_dialog_item_material = 2131427517;
			
			// aapt resource value: 0x7f0b00be
			public const int select_dialog_multichoice_material = 2131427518;
			
			// aapt resource value: 0x7f0b00bf
			public const int select_dialog_singlechoice_material = 2131427519;
			
			// aapt resource value: 0x7f0b00c0
			public const int ShellContent = 2131427520;
			
			// aapt resource value: 0x7f0b00c1
			public const int signaturepadlayout = 2131427521;
			
			// aapt resource value: 0x7f0b00c2
			public const int support_simple_spinner_dropdown_item = 2131427522;
			
			// aapt resource value: 0x7f0b00c3
			public const int Tabbar = 2131427523;
			
			// aapt resource value: 0x7f0b00c4
			public const int tabs = 2131427524;
			
			// aapt resource value: 0x7f0b00c5
			public const int TaskViewCell = 2131427525;
			
			// aapt resource value: 0x7f0b00c6
			public const int test_action_chip = 2131427526;
			
			// aapt resource value: 0x7f0b00c7
			public const int test_chip_zero_corner_radius = 2131427527;
			
			// aapt resource value: 0x7f0b00c8
			public const int test_design_checkbox = 2131427528;
			
			// aapt resource value: 0x7f0b00c9
			public const int test_design_radiobutton = 2131427529;
			
			// aapt resource value: 0x7f0b00ca
			public const int test_navigation_bar_item_layout = 2131427530;
			
			// aapt resource value: 0x7f0b00cb
			public const int test_reflow_chipgroup = 2131427531;
			
			// aapt resource value: 0x7f0b00cc
			public const int test_toolbar = 2131427532;
			
			// aapt resource value: 0x7f0b00cd
			public const int test_toolbar_custom_background = 2131427533;
			
			// aapt resource value: 0x7f0b00ce
			public const int test_toolbar_elevation = 2131427534;
			
			// aapt resource value: 0x7f0b00cf
			public const int test_toolbar_surface = 2131427535;
			
			// aapt resource value: 0x7f0b00d0
			public const int text_view_with_line_height_from_appearance = 2131427536;
			
			// aapt resource value: 0x7f0b00d1
			public const int text_view_with_line_height_from_layout = 2131427537;
			
			// aapt resource value: 0x7f0b00d2
			public const int text_view_with_line_height_from_style = 2131427538;
			
			// aapt resource value: 0x7f0b00d3
			public const int text_view_with_theme_line_height = 2131427539;
			
			// aapt resource value: 0x7f0b00d4
			public const int text_view_without_line_height = 2131427540;
			
			// aapt resource value: 0x7f0b00d5
			public const int time_duration_dialog_layout = 2131427541;
			
			// aapt resource value: 0x7f0b00d6
			public const int toolbar = 2131427542;
			
			// aapt resource value: 0x7f0b00d7
			public const int toolbar_title_view = 2131427543;
			
			// aapt resource value: 0x7f0b00d8
			public const int TreeViewCell = 2131427544;
			
			// aapt resource value: 0x7f0b00d9
			public const int user_avatar = 2131427545;
			
			// aapt resource value: 0x7f0b00da
			public const int vertical_viewpager = 2131427546;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f0d0000
			public const int keep_arcore = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int license = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int license_cpu_features = 2131558402;
			
			// aapt resource value: 0x7f0d0003
			public const int license_libvidstab = 2131558403;
			
			// aapt resource value: 0x7f0d0004
			public const int license_x264 = 2131558404;
			
			// aapt resource value: 0x7f0d0005
			public const int license_x265 = 2131558405;
			
			// aapt resource value: 0x7f0d0006
			public const int license_xvidcore = 2131558406;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class Plurals {
			
			// aapt resource value: 0x7f0c0000
			public const int mtrl_badge_content_description = 2131492864;
			
			static Plurals() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Plurals() {
			}
		}
	}
}
#pragma warning restore 1591
