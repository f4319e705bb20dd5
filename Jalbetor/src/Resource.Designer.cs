#pragma warning disable 1591

namespace Jalbetor
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Array
		{
			
			public const int ascan_algorithm = 2130771968;
			
			public const int ascan_mode = 2130771969;
			
			public const int ascan_representation = 2130771970;
			
			public const int ascan_strobe = 2130771971;
			
			public const int cursor_type = 2130771972;
			
			public const int filter_2d = 2130771973;
			
			public const int language_keys = 2130771974;
			
			public const int language_values = 2130771975;
			
			public const int layout_hand = 2130771976;
			
			public const int map_direction_keys = 2130771977;
			
			public const int map_direction_values = 2130771978;
			
			public const int map_grid = 2130771979;
			
			public const int matrix_quality = 2130771980;
			
			public const int measurement_mode = 2130771981;
			
			public const int unit_keys = 2130771982;
			
			public const int unit_values = 2130771983;
			
			public const int vector_length_keys = 2130771984;
			
			public const int vector_length_values = 2130771985;
			
			public const int view_fit = 2130771986;
			
			public const int view_projection = 2130771987;
			
			public const int view_quality = 2130771988;
			
			public const int view_render_mode = 2130771989;
			
			public const int view_type = 2130771990;
		}
		
		public partial class Attribute
		{
			
			public const int allow_number_pad = 2130837504;
			
			public const int @checked = 2130837505;
			
			public const int custom_pad_name = 2130837506;
			
			public const int cw_entries = 2130837507;
			
			public const int decimals = 2130837508;
			
			public const int defaultBackground = 2130837509;
			
			public const int enabled = 2130837510;
			
			public const int entries = 2130837511;
			
			public const int hintText = 2130837512;
			
			public const int icon1 = 2130837513;
			
			public const int icon2 = 2130837514;
			
			public const int icon3 = 2130837515;
			
			public const int listKeys = 2130837516;
			
			public const int listValues = 2130837517;
			
			public const int maxval = 2130837518;
			
			public const int minval = 2130837519;
			
			public const int selectedKey = 2130837520;
			
			public const int sound = 2130837521;
			
			public const int src = 2130837522;
			
			public const int step = 2130837523;
			
			public const int sw_checked = 2130837524;
			
			public const int tb_decimals = 2130837525;
			
			public const int tb_title = 2130837526;
			
			public const int tb_unit = 2130837527;
			
			public const int tb_value = 2130837528;
			
			public const int tcl_allow_uncheck = 2130837529;
			
			public const int tcl_checked = 2130837530;
			
			public const int text = 2130837531;
			
			public const int textColor = 2130837532;
			
			public const int textSize = 2130837533;
			
			public const int textStyle = 2130837534;
			
			public const int title = 2130837535;
			
			public const int tl_divider = 2130837536;
			
			public const int tl_orientation = 2130837537;
			
			public const int tl_showDivider = 2130837538;
			
			public const int toggle = 2130837539;
			
			public const int type_variant = 2130837540;
			
			public const int value = 2130837541;
			
			public const int vibrate = 2130837542;
			
			public const int w_disabled_hint = 2130837543;
			
			public const int w_highlight_title = 2130837544;
			
			public const int w_hint = 2130837545;
		}
		
		public partial class Color
		{
			
			public const int action_bar_color = 2131034112;
			
			public const int ascan_axis = 2131034113;
			
			public const int ascan_cursor = 2131034114;
			
			public const int ascan_grid = 2131034115;
			
			public const int ascan_strobe1 = 2131034116;
			
			public const int ascan_strobe2 = 2131034117;
			
			public const int ascan_tgc = 2131034118;
			
			public const int ascan_wave = 2131034119;
			
			public const int Background = 2131034120;
			
			public const int cBlue = 2131034121;
			
			public const int cIsoSurColor = 2131034122;
			
			public const int colorLightText = 2131034123;
			
			public const int danger = 2131034124;
			
			public const int jalbetor_color_black = 2131034125;
			
			public const int jalbetor_color_sidebar_overlay = 2131034126;
			
			public const int OverlayColor = 2131034127;
			
			public const int plot_axis = 2131034128;
			
			public const int plot_cursor = 2131034129;
			
			public const int plot_cursor_labels = 2131034130;
			
			public const int plot_cursor_target1 = 2131034131;
			
			public const int plot_cursor_target2 = 2131034132;
			
			public const int plot_grid = 2131034133;
			
			public const int plot_series = 2131034134;
			
			public const int plot_size = 2131034135;
			
			public const int plot_strobe = 2131034136;
			
			public const int plot_strobe_active = 2131034137;
			
			public const int plot_strobe_elements = 2131034138;
			
			public const int Primary = 2131034139;
			
			public const int sidebar_overlay = 2131034140;
			
			public const int success = 2131034141;
			
			public const int text_default = 2131034142;
			
			public const int text_disabled = 2131034143;
			
			public const int text_selected = 2131034144;
			
			public const int topBarColor = 2131034145;
			
			public const int ultra_light_orange = 2131034146;
			
			public const int window_deepest = 2131034147;
		}
		
		public partial class Dimension
		{
			
			public const int ascanSize = 2131099648;
			
			public const int btnActionSize = 2131099649;
			
			public const int buttonHeight = 2131099650;
			
			public const int combo_item_height = 2131099651;
			
			public const int default_element_size = 2131099652;
			
			public const int element_padding = 2131099653;
			
			public const int GroupBtnMargin = 2131099654;
			
			public const int keyboard_horizontal_darken_width = 2131099655;
			
			public const int popup_indent = 2131099656;
			
			public const int popup_indent_x2 = 2131099657;
			
			public const int right_panel_width = 2131099658;
			
			public const int sensor_item_margin = 2131099659;
			
			public const int tabsLayoutItemWidth = 2131099660;
			
			public const int topbarPaddingHorizontal = 2131099661;
			
			public const int topbarPaddingVertical = 2131099662;
		}
		
		public partial class Drawable
		{
			
			public const int battery_10 = 2131165184;
			
			public const int battery_20 = 2131165185;
			
			public const int battery_30 = 2131165186;
			
			public const int battery_40 = 2131165187;
			
			public const int battery_50 = 2131165188;
			
			public const int battery_60 = 2131165189;
			
			public const int battery_70 = 2131165190;
			
			public const int battery_80 = 2131165191;
			
			public const int battery_90 = 2131165192;
			
			public const int battery_alert = 2131165193;
			
			public const int battery_unknown_bolt = 2131165194;
			
			public const int button_border_divider = 2131165195;
			
			public const int current_background_selector = 2131165196;
			
			public const int divider = 2131165197;
			
			public const int divider_item = 2131165198;
			
			public const int divider_space_small_vertical = 2131165199;
			
			public const int divider_top = 2131165200;
			
			public const int icon_chart = 2131165201;
			
			public const int icon_chip = 2131165202;
			
			public const int icon_client = 2131165203;
			
			public const int icon_indent = 2131165204;
			
			public const int icon_map = 2131165205;
			
			public const int icon_master = 2131165206;
			
			public const int icon_ruler = 2131165207;
			
			public const int icon_schedule = 2131165208;
			
			public const int icon_server = 2131165209;
			
			public const int icon_setup = 2131165210;
			
			public const int icon_slave = 2131165211;
			
			public const int icon_status_neg = 2131165212;
			
			public const int icon_status_pos = 2131165213;
			
			public const int icon_update = 2131165214;
			
			public const int icon_view = 2131165215;
			
			public const int ic_cloud_download_black_32dp = 2131165216;
			
			public const int ic_map_dir_down = 2131165217;
			
			public const int ic_map_dir_left = 2131165218;
			
			public const int ic_map_dir_none = 2131165219;
			
			public const int ic_map_dir_right = 2131165220;
			
			public const int ic_map_dir_up = 2131165221;
			
			public const int ic_small_battery = 2131165222;
			
			public const int ic_small_battery2 = 2131165223;
			
			public const int jalbetor_button_bg_light = 2131165224;
			
			public const int kot800 = 2131165225;
			
			public const int padding_button_background = 2131165226;
			
			public const int sidebar_list_divider = 2131165227;
			
			public const int Utils_Divider = 2131165228;
		}
		
		public partial class Id
		{
			
			public const int achart = 2131362346;
			
			public const int action0 = 2131361798;
			
			public const int actions = 2131361816;
			
			public const int action_bar = 2131361799;
			
			public const int action_bar_activity_content = 2131361800;
			
			public const int action_bar_container = 2131361801;
			
			public const int action_bar_root = 2131361802;
			
			public const int action_bar_spinner = 2131361803;
			
			public const int action_bar_subtitle = 2131361804;
			
			public const int action_bar_title = 2131361805;
			
			public const int action_container = 2131361806;
			
			public const int action_context_bar = 2131361807;
			
			public const int action_divider = 2131361808;
			
			public const int action_doindent = 2131362347;
			
			public const int action_image = 2131361809;
			
			public const int action_menu_divider = 2131361810;
			
			public const int action_menu_presenter = 2131361811;
			
			public const int action_mode_bar = 2131361812;
			
			public const int action_mode_bar_stub = 2131361813;
			
			public const int action_mode_close_button = 2131361814;
			
			public const int action_set_master = 2131362348;
			
			public const int action_set_slave = 2131362349;
			
			public const int action_text = 2131361815;
			
			public const int activity_chooser_view_content = 2131361817;
			
			public const int @add = 2131361818;
			
			public const int addBtn = 2131362350;
			
			public const int add_btn = 2131361819;
			
			public const int advanced_cont = 2131361820;
			
			public const int advanced_container = 2131362351;
			
			public const int aimage = 2131362352;
			
			public const int alertTitle = 2131361821;
			
			public const int algorithm = 2131361822;
			
			public const int aListAText = 2131362343;
			
			public const int aListXText = 2131362344;
			
			public const int aListYText = 2131362345;
			
			public const int all = 2131361823;
			
			public const int ALT = 2131361792;
			
			public const int always = 2131361824;
			
			public const int amplitude = 2131361825;
			
			public const int AmplitudeText = 2131362329;
			
			public const int analog_gain = 2131362353;
			
			public const int arable = 2131361826;
			
			public const int arable_view = 2131361827;
			
			public const int area_view = 2131361828;
			
			public const int ascan_gate_icon_1 = 2131362354;
			
			public const int ascan_gate_icon_2 = 2131362355;
			
			public const int ascan_gate_text_1 = 2131362356;
			
			public const int ascan_gate_text_2 = 2131362357;
			
			public const int ascan_mode_widget = 2131362358;
			
			public const int ascan_type = 2131361829;
			
			public const int @async = 2131361830;
			
			public const int auto = 2131361831;
			
			public const int average_a = 2131361832;
			
			public const int average_block = 2131361833;
			
			public const int average_count = 2131361834;
			
			public const int average_x = 2131361835;
			
			public const int average_y = 2131361836;
			
			public const int backBtn = 2131362359;
			
			public const int background = 2131361837;
			
			public const int battery_charge = 2131361838;
			
			public const int battery_container = 2131361839;
			
			public const int battery_icon = 2131361840;
			
			public const int beginning = 2131361841;
			
			public const int blocking = 2131361842;
			
			public const int both = 2131361843;
			
			public const int bottom = 2131361844;
			
			public const int bounding_box = 2131361845;
			
			public const int browser_actions_header_text = 2131361846;
			
			public const int browser_actions_menu_items = 2131361849;
			
			public const int browser_actions_menu_item_icon = 2131361847;
			
			public const int browser_actions_menu_item_text = 2131361848;
			
			public const int browser_actions_menu_view = 2131361850;
			
			public const int bscan = 2131362360;
			
			public const int bscan_area = 2131362361;
			
			public const int bscan_hascan = 2131362362;
			
			public const int bscan_plot = 2131362363;
			
			public const int bscan_seekbar = 2131362364;
			
			public const int bscan_surface = 2131362365;
			
			public const int bscan_vascan = 2131362366;
			
			public const int btnClose = 2131362367;
			
			public const int btnContainer = 2131362368;
			
			public const int btnDelete = 2131362369;
			
			public const int btnEnter = 2131362370;
			
			public const int btnMinus = 2131362371;
			
			public const int btnPlus = 2131362372;
			
			public const int btnSwitcherValue = 2131362373;
			
			public const int btnTxt0 = 2131362374;
			
			public const int btnTxt1 = 2131362375;
			
			public const int btnTxt10 = 2131362376;
			
			public const int btnTxt11 = 2131362377;
			
			public const int btnTxt12 = 2131362378;
			
			public const int btnTxt13 = 2131362379;
			
			public const int btnTxt14 = 2131362380;
			
			public const int btnTxt15 = 2131362381;
			
			public const int btnTxt16 = 2131362382;
			
			public const int btnTxt17 = 2131362383;
			
			public const int btnTxt18 = 2131362384;
			
			public const int btnTxt19 = 2131362385;
			
			public const int btnTxt2 = 2131362386;
			
			public const int btnTxt20 = 2131362387;
			
			public const int btnTxt21 = 2131362388;
			
			public const int btnTxt22 = 2131362389;
			
			public const int btnTxt23 = 2131362390;
			
			public const int btnTxt24 = 2131362391;
			
			public const int btnTxt25 = 2131362392;
			
			public const int btnTxt26 = 2131362393;
			
			public const int btnTxt27 = 2131362394;
			
			public const int btnTxt28 = 2131362395;
			
			public const int btnTxt29 = 2131362396;
			
			public const int btnTxt3 = 2131362397;
			
			public const int btnTxt30 = 2131362398;
			
			public const int btnTxt31 = 2131362399;
			
			public const int btnTxt32 = 2131362400;
			
			public const int btnTxt4 = 2131362401;
			
			public const int btnTxt5 = 2131362402;
			
			public const int btnTxt6 = 2131362403;
			
			public const int btnTxt7 = 2131362404;
			
			public const int btnTxt8 = 2131362405;
			
			public const int btnTxt9 = 2131362406;
			
			public const int btnTxtDot = 2131362407;
			
			public const int btnTxtMinus = 2131362408;
			
			public const int btn_0 = 2131362409;
			
			public const int btn_1 = 2131362410;
			
			public const int btn_2 = 2131362411;
			
			public const int btn_3 = 2131362412;
			
			public const int btn_4 = 2131362413;
			
			public const int btn_5 = 2131362414;
			
			public const int btn_6 = 2131362415;
			
			public const int btn_7 = 2131362416;
			
			public const int btn_8 = 2131362417;
			
			public const int btn_9 = 2131362418;
			
			public const int btn_a = 2131362419;
			
			public const int btn_arr_left = 2131362420;
			
			public const int btn_arr_right = 2131362421;
			
			public const int btn_b = 2131362422;
			
			public const int btn_back = 2131362423;
			
			public const int btn_brcl = 2131362424;
			
			public const int btn_brop = 2131362425;
			
			public const int btn_c = 2131362426;
			
			public const int btn_caps = 2131362427;
			
			public const int btn_d = 2131362428;
			
			public const int btn_del = 2131362429;
			
			public const int btn_e = 2131362430;
			
			public const int btn_enter = 2131362431;
			
			public const int btn_f = 2131362432;
			
			public const int btn_fullscreen = 2131361851;
			
			public const int btn_g = 2131362433;
			
			public const int btn_h = 2131362434;
			
			public const int btn_hyph = 2131362435;
			
			public const int btn_i = 2131362436;
			
			public const int btn_ins = 2131362437;
			
			public const int btn_j = 2131362438;
			
			public const int btn_k = 2131362439;
			
			public const int btn_l = 2131362440;
			
			public const int btn_m = 2131362441;
			
			public const int btn_minus = 2131362442;
			
			public const int btn_move_down = 2131362443;
			
			public const int btn_move_left = 2131362444;
			
			public const int btn_move_right = 2131362445;
			
			public const int btn_move_up = 2131362446;
			
			public const int btn_n = 2131362447;
			
			public const int btn_o = 2131362448;
			
			public const int btn_open = 2131362449;
			
			public const int btn_p = 2131362450;
			
			public const int btn_plus = 2131362451;
			
			public const int btn_prime = 2131362452;
			
			public const int btn_q = 2131362453;
			
			public const int btn_r = 2131362454;
			
			public const int btn_s = 2131362455;
			
			public const int btn_slash = 2131362456;
			
			public const int btn_star = 2131362457;
			
			public const int btn_t = 2131362458;
			
			public const int btn_u = 2131362459;
			
			public const int btn_under = 2131362460;
			
			public const int btn_v = 2131362461;
			
			public const int btn_w = 2131362462;
			
			public const int btn_x = 2131362463;
			
			public const int btn_y = 2131362464;
			
			public const int btn_z = 2131362465;
			
			public const int buttonIcon = 2131362466;
			
			public const int buttonPanel = 2131361852;
			
			public const int buttons = 2131361853;
			
			public const int buttons_group = 2131362468;
			
			public const int buttons_view = 2131361854;
			
			public const int buttonText = 2131362467;
			
			public const int calligraphy_tag_id = 2131361855;
			
			public const int cancel_action = 2131361856;
			
			public const int cancel_btn = 2131361857;
			
			public const int center = 2131361858;
			
			public const int center_horizontal = 2131361859;
			
			public const int center_vertical = 2131361860;
			
			public const int chart = 2131362469;
			
			public const int checkbox = 2131361861;
			
			public const int chronometer = 2131361862;
			
			public const int clearBtn = 2131362470;
			
			public const int clear_btn = 2131361863;
			
			public const int clip_horizontal = 2131361864;
			
			public const int clip_vertical = 2131361865;
			
			public const int collapseActionView = 2131361866;
			
			public const int configAnalogGain = 2131362471;
			
			public const int configColorGain = 2131362472;
			
			public const int configFilter2D = 2131362473;
			
			public const int configFilterBandwidth = 2131362474;
			
			public const int configFilterFrequency = 2131362475;
			
			public const int configMeasurementMode = 2131362476;
			
			public const int configPeriodsNumber = 2131362477;
			
			public const int configSurfaceCompensation = 2131362478;
			
			public const int configTGC = 2131362479;
			
			public const int configTGCDelay = 2131362480;
			
			public const int configUsingVelocity = 2131362481;
			
			public const int configVelocity = 2131362482;
			
			public const int config_container = 2131361867;
			
			public const int connection_container = 2131362483;
			
			public const int connection_identify_btn = 2131361868;
			
			public const int connection_item_delete_btn = 2131362484;
			
			public const int connection_item_ip = 2131362485;
			
			public const int connection_item_mac = 2131362486;
			
			public const int connection_item_serial = 2131362487;
			
			public const int connection_item_status = 2131362488;
			
			public const int connection_item_test_btn = 2131362489;
			
			public const int connection_item_type = 2131362490;
			
			public const int connection_item_version = 2131362491;
			
			public const int connection_master_btn = 2131361869;
			
			public const int connection_slave_btn = 2131361870;
			
			public const int cont = 2131361871;
			
			public const int container = 2131361872;
			
			public const int Container = 2131362330;
			
			public const int content = 2131361873;
			
			public const int contentPanel = 2131361874;
			
			public const int content_divider = 2131361875;
			
			public const int content_view = 2131361876;
			
			public const int coordinate_header = 2131361877;
			
			public const int coordinate_x = 2131361878;
			
			public const int coordinate_y = 2131361879;
			
			public const int coordinator = 2131361880;
			
			public const int coord_header_label = 2131362492;
			
			public const int coord_x_label = 2131362493;
			
			public const int coord_y_label = 2131362494;
			
			public const int CTRL = 2131361793;
			
			public const int cursor_type = 2131361881;
			
			public const int cursor_type_widget = 2131362495;
			
			public const int cursor_x = 2131361882;
			
			public const int cursor_x_label = 2131362496;
			
			public const int cursor_y = 2131361883;
			
			public const int cursor_y_label = 2131362497;
			
			public const int custom = 2131361884;
			
			public const int customPanel = 2131361885;
			
			public const int custom_view = 2131361886;
			
			public const int decor_content_parent = 2131361887;
			
			public const int default_activity_button = 2131361888;
			
			public const int delBtn = 2131362498;
			
			public const int delete_btn = 2131361889;
			
			public const int design_bottom_sheet = 2131361890;
			
			public const int design_menu_item_action_area = 2131361891;
			
			public const int design_menu_item_action_area_stub = 2131361892;
			
			public const int design_menu_item_text = 2131361893;
			
			public const int design_navigation_view = 2131361894;
			
			public const int device_amplification = 2131361895;
			
			public const int device_amplification_widget = 2131362499;
			
			public const int device_led = 2131361896;
			
			public const int device_led_widget = 2131362500;
			
			public const int device_select_list = 2131362501;
			
			public const int device_select_refresh_layout = 2131362502;
			
			public const int device_sound = 2131361897;
			
			public const int device_sounds_widget = 2131362503;
			
			public const int dialog_negative = 2131362504;
			
			public const int dialog_overlay = 2131362505;
			
			public const int dialog_positive = 2131362506;
			
			public const int dialog_text = 2131362507;
			
			public const int dialog_text_group = 2131362508;
			
			public const int dir_no_icon = 2131362509;
			
			public const int dir_x_icon = 2131362510;
			
			public const int dir_y_icon = 2131362511;
			
			public const int disableHome = 2131361898;
			
			public const int divider = 2131361899;
			
			public const int doneBtn = 2131362513;
			
			public const int down_btn = 2131361901;
			
			public const int do_benchmark = 2131361900;
			
			public const int do_benchmark_widget = 2131362512;
			
			public const int dummy2_btn = 2131361902;
			
			public const int dummy3_btn = 2131361903;
			
			public const int edit_query = 2131361904;
			
			public const int emulate_data = 2131361905;
			
			public const int emulate_data_widget = 2131362514;
			
			public const int end = 2131361906;
			
			public const int end_padder = 2131361907;
			
			public const int enterAlways = 2131361908;
			
			public const int enterAlwaysCollapsed = 2131361909;
			
			public const int error = 2131361910;
			
			public const int errorBlock = 2131362515;
			
			public const int errorText = 2131362516;
			
			public const int errors_container = 2131362517;
			
			public const int error_block = 2131361911;
			
			public const int error_container = 2131361912;
			
			public const int error_icon = 2131361913;
			
			public const int error_items = 2131361914;
			
			public const int error_message = 2131361915;
			
			public const int exitUntilCollapsed = 2131361916;
			
			public const int exit_btn = 2131361917;
			
			public const int expanded_menu = 2131361919;
			
			public const int expand_activities_button = 2131361918;
			
			public const int fake_bar = 2131361920;
			
			public const int @field = 2131361921;
			
			public const int fieldError = 2131362518;
			
			public const int fieldIconValue = 2131362519;
			
			public const int fieldMainLevel = 2131362520;
			
			public const int fieldMainText = 2131362521;
			
			public const int fieldSerial = 2131362522;
			
			public const int fieldTextValue = 2131362523;
			
			public const int fieldTitle = 2131362524;
			
			public const int fieldUnit = 2131362525;
			
			public const int fieldValue = 2131362526;
			
			public const int fieldWearLevel = 2131362527;
			
			public const int field_amplitude = 2131362528;
			
			public const int field_probability = 2131362529;
			
			public const int field_sensor = 2131362530;
			
			public const int field_text = 2131361922;
			
			public const int field_title = 2131361923;
			
			public const int fill = 2131361924;
			
			public const int filled = 2131361927;
			
			public const int fill_horizontal = 2131361925;
			
			public const int fill_vertical = 2131361926;
			
			public const int filter2d = 2131361928;
			
			public const int filter_bandwidth = 2131361929;
			
			public const int filter_frequency = 2131361930;
			
			public const int fit_mode = 2131361931;
			
			public const int five = 2131361932;
			
			public const int @fixed = 2131361933;
			
			public const int footer = 2131361934;
			
			public const int foreground = 2131361935;
			
			public const int Foreground = 2131362331;
			
			public const int forever = 2131361936;
			
			public const int four = 2131361937;
			
			public const int FUNCTION = 2131361794;
			
			public const int gate1 = 2131361938;
			
			public const int gate2 = 2131361939;
			
			public const int gateIcon1 = 2131361940;
			
			public const int gateIcon2 = 2131361941;
			
			public const int generateBtn = 2131362531;
			
			public const int generate_btn = 2131361942;
			
			public const int ghost_view = 2131361943;
			
			public const int grid_sensors = 2131362532;
			
			public const int group_connection_type = 2131362533;
			
			public const int group_divider = 2131361944;
			
			public const int hardware_gain = 2131361946;
			
			public const int header = 2131361947;
			
			public const int home = 2131361948;
			
			public const int homeAsUp = 2131361949;
			
			public const int h_ascan_view = 2131361945;
			
			public const int icon = 2131361950;
			
			public const int IconImage = 2131362332;
			
			public const int iconType = 2131362534;
			
			public const int icon_frame = 2131361951;
			
			public const int icon_group = 2131361952;
			
			public const int icon_only = 2131361953;
			
			public const int icon_update = 2131362535;
			
			public const int ifRoom = 2131361954;
			
			public const int image = 2131361955;
			
			public const int image_fullscreen = 2131362536;
			
			public const int image_view = 2131361956;
			
			public const int IndexText = 2131362333;
			
			public const int indicator = 2131361957;
			
			public const int info = 2131361958;
			
			public const int InfoText = 2131362334;
			
			public const int info_container = 2131361959;
			
			public const int info_items = 2131361960;
			
			public const int insBtn = 2131362537;
			
			public const int ip_text = 2131361961;
			
			public const int italic = 2131361962;
			
			public const int itemContainer = 2131362538;
			
			public const int items_container = 2131362539;
			
			public const int item_touch_helper_previous_elevation = 2131361963;
			
			public const int key0 = 2131362540;
			
			public const int key1 = 2131362541;
			
			public const int key10 = 2131362542;
			
			public const int key11 = 2131362543;
			
			public const int key12 = 2131362544;
			
			public const int key13 = 2131362545;
			
			public const int key14 = 2131362546;
			
			public const int key15 = 2131362547;
			
			public const int key16 = 2131362548;
			
			public const int key2 = 2131362549;
			
			public const int key3 = 2131362550;
			
			public const int key4 = 2131362551;
			
			public const int key5 = 2131362552;
			
			public const int key6 = 2131362553;
			
			public const int key7 = 2131362554;
			
			public const int key8 = 2131362555;
			
			public const int key9 = 2131362556;
			
			public const int keyA = 2131362557;
			
			public const int keyB = 2131362558;
			
			public const int keyC = 2131362559;
			
			public const int keyD = 2131362560;
			
			public const int keyE = 2131362561;
			
			public const int keyF = 2131362562;
			
			public const int keyG = 2131362563;
			
			public const int keyH = 2131362564;
			
			public const int keyI = 2131362565;
			
			public const int keyJ = 2131362566;
			
			public const int keyK = 2131362567;
			
			public const int keyL = 2131362568;
			
			public const int keyM = 2131362569;
			
			public const int keyN = 2131362570;
			
			public const int keyO = 2131362571;
			
			public const int keyP = 2131362572;
			
			public const int keyQ = 2131362573;
			
			public const int keyR = 2131362574;
			
			public const int keyS = 2131362575;
			
			public const int keyboard_0_btn = 2131362583;
			
			public const int keyboard_1_btn = 2131362584;
			
			public const int keyboard_2_btn = 2131362585;
			
			public const int keyboard_3_btn = 2131362586;
			
			public const int keyboard_4_btn = 2131362587;
			
			public const int keyboard_5_btn = 2131362588;
			
			public const int keyboard_6_btn = 2131362589;
			
			public const int keyboard_7_btn = 2131362590;
			
			public const int keyboard_8_btn = 2131362591;
			
			public const int keyboard_9_btn = 2131362592;
			
			public const int keyboard_a_btn = 2131362593;
			
			public const int keyboard_b_btn = 2131362594;
			
			public const int keyboard_backspace = 2131362595;
			
			public const int keyboard_c_btn = 2131362596;
			
			public const int keyboard_caps_btn = 2131362597;
			
			public const int keyboard_comma_btn = 2131362598;
			
			public const int keyboard_d_btn = 2131362599;
			
			public const int keyboard_delete = 2131362600;
			
			public const int keyboard_done_btn = 2131362601;
			
			public const int keyboard_dot_btn = 2131362602;
			
			public const int keyboard_e_btn = 2131362603;
			
			public const int keyboard_eq_btn = 2131362604;
			
			public const int keyboard_f_btn = 2131362605;
			
			public const int keyboard_field = 2131362606;
			
			public const int keyboard_g_btn = 2131362607;
			
			public const int keyboard_h_btn = 2131362608;
			
			public const int keyboard_i_btn = 2131362609;
			
			public const int keyboard_ins_btn = 2131362610;
			
			public const int keyboard_j_btn = 2131362611;
			
			public const int keyboard_k_btn = 2131362612;
			
			public const int keyboard_l_btn = 2131362613;
			
			public const int keyboard_left_btn = 2131362614;
			
			public const int keyboard_lparen_btn = 2131362615;
			
			public const int keyboard_m_btn = 2131362616;
			
			public const int keyboard_minus_btn = 2131362617;
			
			public const int keyboard_n_btn = 2131362618;
			
			public const int keyboard_o_btn = 2131362619;
			
			public const int keyboard_p_btn = 2131362620;
			
			public const int keyboard_q_btn = 2131362621;
			
			public const int keyboard_r_btn = 2131362622;
			
			public const int keyboard_right_btn = 2131362623;
			
			public const int keyboard_rparen_btn = 2131362624;
			
			public const int keyboard_s_btn = 2131362625;
			
			public const int keyboard_space_btn = 2131362626;
			
			public const int keyboard_t_btn = 2131362627;
			
			public const int keyboard_u_btn = 2131362628;
			
			public const int keyboard_underscore_btn = 2131362629;
			
			public const int keyboard_v_btn = 2131362630;
			
			public const int keyboard_w_btn = 2131362631;
			
			public const int keyboard_x_btn = 2131362632;
			
			public const int keyboard_y_btn = 2131362633;
			
			public const int keyboard_z_btn = 2131362634;
			
			public const int keys_container = 2131362071;
			
			public const int keyT = 2131362576;
			
			public const int keyU = 2131362577;
			
			public const int keyV = 2131362578;
			
			public const int keyW = 2131362579;
			
			public const int keyX = 2131362580;
			
			public const int keyY = 2131362581;
			
			public const int keyZ = 2131362582;
			
			public const int key_0 = 2131361964;
			
			public const int key_1 = 2131361965;
			
			public const int key_10 = 2131361966;
			
			public const int key_11 = 2131361967;
			
			public const int key_12 = 2131361968;
			
			public const int key_13 = 2131361969;
			
			public const int key_14 = 2131361970;
			
			public const int key_15 = 2131361971;
			
			public const int key_16 = 2131361972;
			
			public const int key_17 = 2131361973;
			
			public const int key_18 = 2131361974;
			
			public const int key_19 = 2131361975;
			
			public const int key_2 = 2131361976;
			
			public const int key_20 = 2131361977;
			
			public const int key_21 = 2131361978;
			
			public const int key_22 = 2131361979;
			
			public const int key_23 = 2131361980;
			
			public const int key_24 = 2131361981;
			
			public const int key_25 = 2131361982;
			
			public const int key_26 = 2131361983;
			
			public const int key_27 = 2131361984;
			
			public const int key_28 = 2131361985;
			
			public const int key_29 = 2131361986;
			
			public const int key_3 = 2131361987;
			
			public const int key_30 = 2131361988;
			
			public const int key_31 = 2131361989;
			
			public const int key_32 = 2131361990;
			
			public const int key_33 = 2131361991;
			
			public const int key_34 = 2131361992;
			
			public const int key_35 = 2131361993;
			
			public const int key_36 = 2131361994;
			
			public const int key_37 = 2131361995;
			
			public const int key_38 = 2131361996;
			
			public const int key_39 = 2131361997;
			
			public const int key_4 = 2131361998;
			
			public const int key_40 = 2131361999;
			
			public const int key_41 = 2131362000;
			
			public const int key_42 = 2131362001;
			
			public const int key_43 = 2131362002;
			
			public const int key_44 = 2131362003;
			
			public const int key_45 = 2131362004;
			
			public const int key_46 = 2131362005;
			
			public const int key_47 = 2131362006;
			
			public const int key_48 = 2131362007;
			
			public const int key_49 = 2131362008;
			
			public const int key_5 = 2131362009;
			
			public const int key_50 = 2131362010;
			
			public const int key_51 = 2131362011;
			
			public const int key_52 = 2131362012;
			
			public const int key_53 = 2131362013;
			
			public const int key_54 = 2131362014;
			
			public const int key_55 = 2131362015;
			
			public const int key_56 = 2131362016;
			
			public const int key_57 = 2131362017;
			
			public const int key_58 = 2131362018;
			
			public const int key_59 = 2131362019;
			
			public const int key_6 = 2131362020;
			
			public const int key_60 = 2131362021;
			
			public const int key_61 = 2131362022;
			
			public const int key_62 = 2131362023;
			
			public const int key_63 = 2131362024;
			
			public const int key_64 = 2131362025;
			
			public const int key_7 = 2131362026;
			
			public const int key_8 = 2131362027;
			
			public const int key_9 = 2131362028;
			
			public const int key_a = 2131362029;
			
			public const int key_b = 2131362030;
			
			public const int key_backspace = 2131362031;
			
			public const int key_c = 2131362032;
			
			public const int key_caps = 2131362033;
			
			public const int key_d = 2131362034;
			
			public const int key_del = 2131362035;
			
			public const int key_e = 2131362036;
			
			public const int key_ellipsis = 2131362037;
			
			public const int key_enter = 2131362038;
			
			public const int key_f = 2131362039;
			
			public const int key_g = 2131362040;
			
			public const int key_h = 2131362041;
			
			public const int key_i = 2131362042;
			
			public const int key_ins = 2131362043;
			
			public const int key_j = 2131362044;
			
			public const int key_k = 2131362045;
			
			public const int key_l = 2131362046;
			
			public const int key_left = 2131362047;
			
			public const int key_left_bracket = 2131362048;
			
			public const int key_m = 2131362049;
			
			public const int key_minus = 2131362050;
			
			public const int key_n = 2131362051;
			
			public const int key_o = 2131362052;
			
			public const int key_p = 2131362053;
			
			public const int key_percent = 2131362054;
			
			public const int key_plus = 2131362055;
			
			public const int key_point = 2131362056;
			
			public const int key_q = 2131362057;
			
			public const int key_r = 2131362058;
			
			public const int key_right = 2131362059;
			
			public const int key_right_bracket = 2131362060;
			
			public const int key_s = 2131362061;
			
			public const int key_space = 2131362062;
			
			public const int key_t = 2131362063;
			
			public const int key_u = 2131362064;
			
			public const int key_underscore = 2131362065;
			
			public const int key_v = 2131362066;
			
			public const int key_w = 2131362067;
			
			public const int key_x = 2131362068;
			
			public const int key_y = 2131362069;
			
			public const int key_z = 2131362070;
			
			public const int label = 2131362072;
			
			public const int labeled = 2131362073;
			
			public const int language_widget = 2131362635;
			
			public const int largeLabel = 2131362074;
			
			public const int layout_widget = 2131362636;
			
			public const int left = 2131362075;
			
			public const int left_btn = 2131362076;
			
			public const int left_space = 2131362077;
			
			public const int level_number = 2131362078;
			
			public const int level_text = 2131362079;
			
			public const int license = 2131362080;
			
			public const int license_icon = 2131362081;
			
			public const int licField = 2131362637;
			
			public const int line1 = 2131362082;
			
			public const int line2 = 2131362083;
			
			public const int line3 = 2131362084;
			
			public const int list = 2131362085;
			
			public const int listMode = 2131362086;
			
			public const int listRefreshLayout = 2131362638;
			
			public const int list_item = 2131362087;
			
			public const int logo = 2131362088;
			
			public const int mac_text = 2131362089;
			
			public const int mainContainerMain = 2131362639;
			
			public const int mainContainerPage = 2131362640;
			
			public const int mainFakeStatusBar = 2131362641;
			
			public const int mainOfflineModeIcon = 2131362642;
			
			public const int mainPageContainer = 2131362643;
			
			public const int mainSidebarContainer = 2131362644;
			
			public const int mainSidebarTabs = 2131362645;
			
			public const int mainStatusBar = 2131362646;
			
			public const int mainTopBar = 2131362647;
			
			public const int main_container = 2131362090;
			
			public const int main_icon = 2131362091;
			
			public const int main_layout = 2131362092;
			
			public const int main_level = 2131362093;
			
			public const int main_text = 2131362094;
			
			public const int mapDirection = 2131362648;
			
			public const int mapGrid = 2131362649;
			
			public const int mapSizeX = 2131362650;
			
			public const int mapSizeY = 2131362651;
			
			public const int mapStepX = 2131362652;
			
			public const int mapStepY = 2131362653;
			
			public const int map_buttons = 2131362095;
			
			public const int map_direction = 2131362096;
			
			public const int map_grid = 2131362097;
			
			public const int map_plot = 2131362098;
			
			public const int map_size_x = 2131362099;
			
			public const int map_size_y = 2131362100;
			
			public const int map_step_x = 2131362101;
			
			public const int map_step_y = 2131362102;
			
			public const int map_tablo = 2131362103;
			
			public const int map_widget = 2131362654;
			
			public const int masked = 2131362104;
			
			public const int matrix_quality = 2131362105;
			
			public const int matrix_quality_widget = 2131362655;
			
			public const int matrix_range_from = 2131362106;
			
			public const int matrix_range_to = 2131362107;
			
			public const int matrix_render_mode = 2131362108;
			
			public const int matrix_slice_index = 2131362109;
			
			public const int measurement_mode = 2131362110;
			
			public const int media_actions = 2131362111;
			
			public const int message = 2131362112;
			
			public const int META = 2131361795;
			
			public const int middle = 2131362113;
			
			public const int mini = 2131362114;
			
			public const int mini_cube = 2131362115;
			
			public const int minus_btn = 2131362116;
			
			public const int mip_quality = 2131362117;
			
			public const int mode_ascan_btn = 2131362118;
			
			public const int mode_bscan_btn = 2131362119;
			
			public const int mode_crack_btn = 2131362120;
			
			public const int mode_group = 2131362121;
			
			public const int mode_map_btn = 2131362122;
			
			public const int mode_setup_btn = 2131362123;
			
			public const int mq_iso_level = 2131362124;
			
			public const int mtrl_child_content_container = 2131362125;
			
			public const int mtrl_internal_children_alpha_tag = 2131362126;
			
			public const int multiply = 2131362127;
			
			public const int navigation_header_container = 2131362128;
			
			public const int never = 2131362129;
			
			public const int newBtn = 2131362656;
			
			public const int new_btn = 2131362130;
			
			public const int nextBtn = 2131362657;
			
			public const int none = 2131362132;
			
			public const int normal = 2131362133;
			
			public const int notification_background = 2131362134;
			
			public const int notification_main_column = 2131362135;
			
			public const int notification_main_column_container = 2131362136;
			
			public const int no_dir_icon = 2131362131;
			
			public const int offline_btn = 2131362137;
			
			public const int offline_close_btn = 2131362138;
			
			public const int offline_next_btn = 2131362139;
			
			public const int offline_prev_btn = 2131362140;
			
			public const int offline_status = 2131362141;
			
			public const int ok_btn = 2131362142;
			
			public const int one = 2131362143;
			
			public const int open_btn = 2131362144;
			
			public const int outline = 2131362145;
			
			public const int overlay = 2131362146;
			
			public const int PageAscan_Arable = 2131362335;
			
			public const int PageAscan_Plot = 2131362336;
			
			public const int page_container = 2131362147;
			
			public const int page_content = 2131362148;
			
			public const int page_side = 2131362149;
			
			public const int pan = 2131362150;
			
			public const int panel_amplitude_btn = 2131362151;
			
			public const int panel_list_btn = 2131362152;
			
			public const int panel_map_btn = 2131362153;
			
			public const int panel_mode_config_btn = 2131362154;
			
			public const int panel_report_btn = 2131362155;
			
			public const int panel_system_btn = 2131362156;
			
			public const int panel_version_btn = 2131362157;
			
			public const int panel_view_config_btn = 2131362158;
			
			public const int parallax = 2131362159;
			
			public const int param_title = 2131362160;
			
			public const int parentPanel = 2131362161;
			
			public const int parent_matrix = 2131362162;
			
			public const int periods_number = 2131362163;
			
			public const int picture = 2131362164;
			
			public const int picture_full = 2131362165;
			
			public const int pin = 2131362166;
			
			public const int plot = 2131362167;
			
			public const int plot_view = 2131362168;
			
			public const int plus_btn = 2131362169;
			
			public const int pref_language = 2131362170;
			
			public const int pref_layout = 2131362171;
			
			public const int pref_sound = 2131362172;
			
			public const int pref_unit = 2131362173;
			
			public const int pref_version = 2131362174;
			
			public const int prevBtn = 2131362658;
			
			public const int probability = 2131362175;
			
			public const int progress_circular = 2131362176;
			
			public const int progress_horizontal = 2131362177;
			
			public const int projection_btn = 2131362178;
			
			public const int projection_mode = 2131362179;
			
			public const int radio = 2131362180;
			
			public const int rc = 2131362659;
			
			public const int receiver = 2131362181;
			
			public const int reconstructed_data = 2131362182;
			
			public const int reconstruct_data_widget = 2131362660;
			
			public const int recycler_view = 2131362183;
			
			public const int refresh = 2131362661;
			
			public const int refreshLayout = 2131362662;
			
			public const int refresh_btn = 2131362184;
			
			public const int refresh_layout = 2131362185;
			
			public const int renameBtn = 2131362663;
			
			public const int rename_btn = 2131362186;
			
			public const int representation = 2131362187;
			
			public const int ResIcon = 2131362337;
			
			public const int right = 2131362188;
			
			public const int right_btn = 2131362189;
			
			public const int right_icon = 2131362190;
			
			public const int right_side = 2131362191;
			
			public const int right_space = 2131362192;
			
			public const int saveBtn = 2131362664;
			
			public const int save_btn = 2131362193;
			
			public const int save_image_matrix = 2131362194;
			
			public const int save_non_transition_alpha = 2131362195;
			
			public const int save_scale_type = 2131362196;
			
			public const int screen = 2131362197;
			
			public const int scroll = 2131362198;
			
			public const int scrollable = 2131362202;
			
			public const int scrollIndicatorDown = 2131362199;
			
			public const int scrollIndicatorUp = 2131362200;
			
			public const int scrollView = 2131362201;
			
			public const int search_badge = 2131362203;
			
			public const int search_bar = 2131362204;
			
			public const int search_button = 2131362205;
			
			public const int search_close_btn = 2131362206;
			
			public const int search_edit_frame = 2131362207;
			
			public const int search_go_btn = 2131362208;
			
			public const int search_mag_icon = 2131362209;
			
			public const int search_plate = 2131362210;
			
			public const int search_src_text = 2131362211;
			
			public const int search_voice_btn = 2131362212;
			
			public const int seekbar = 2131362213;
			
			public const int seekbar_value = 2131362214;
			
			public const int seekbar_view = 2131362215;
			
			public const int selected = 2131362217;
			
			public const int select_dialog_listview = 2131362216;
			
			public const int sensor = 2131362218;
			
			public const int sensor_items = 2131362219;
			
			public const int serial_text = 2131362220;
			
			public const int shareBtn = 2131362665;
			
			public const int share_btn = 2131362221;
			
			public const int SHIFT = 2131361796;
			
			public const int shortcut = 2131362222;
			
			public const int shotBtn = 2131362666;
			
			public const int shot_btn = 2131362223;
			
			public const int showCustom = 2131362224;
			
			public const int showHome = 2131362225;
			
			public const int showTitle = 2131362226;
			
			public const int sidebar_amplitude = 2131362667;
			
			public const int sidebar_config_bscan = 2131362668;
			
			public const int sidebar_config_scheme = 2131362669;
			
			public const int sidebar_content = 2131362227;
			
			public const int sidebar_map = 2131362670;
			
			public const int sidebar_measuring = 2131362671;
			
			public const int sidebar_system = 2131362672;
			
			public const int sidebar_tabs = 2131362228;
			
			public const int sidebar_version = 2131362673;
			
			public const int sidebar_view = 2131362674;
			
			public const int single_hor_keyboard_sensor_1 = 2131362675;
			
			public const int single_hor_keyboard_sensor_10 = 2131362676;
			
			public const int single_hor_keyboard_sensor_11 = 2131362677;
			
			public const int single_hor_keyboard_sensor_12 = 2131362678;
			
			public const int single_hor_keyboard_sensor_13 = 2131362679;
			
			public const int single_hor_keyboard_sensor_14 = 2131362680;
			
			public const int single_hor_keyboard_sensor_15 = 2131362681;
			
			public const int single_hor_keyboard_sensor_16 = 2131362682;
			
			public const int single_hor_keyboard_sensor_17 = 2131362683;
			
			public const int single_hor_keyboard_sensor_18 = 2131362684;
			
			public const int single_hor_keyboard_sensor_19 = 2131362685;
			
			public const int single_hor_keyboard_sensor_2 = 2131362686;
			
			public const int single_hor_keyboard_sensor_20 = 2131362687;
			
			public const int single_hor_keyboard_sensor_21 = 2131362688;
			
			public const int single_hor_keyboard_sensor_22 = 2131362689;
			
			public const int single_hor_keyboard_sensor_23 = 2131362690;
			
			public const int single_hor_keyboard_sensor_24 = 2131362691;
			
			public const int single_hor_keyboard_sensor_25 = 2131362692;
			
			public const int single_hor_keyboard_sensor_26 = 2131362693;
			
			public const int single_hor_keyboard_sensor_27 = 2131362694;
			
			public const int single_hor_keyboard_sensor_28 = 2131362695;
			
			public const int single_hor_keyboard_sensor_29 = 2131362696;
			
			public const int single_hor_keyboard_sensor_3 = 2131362697;
			
			public const int single_hor_keyboard_sensor_30 = 2131362698;
			
			public const int single_hor_keyboard_sensor_31 = 2131362699;
			
			public const int single_hor_keyboard_sensor_32 = 2131362700;
			
			public const int single_hor_keyboard_sensor_33 = 2131362701;
			
			public const int single_hor_keyboard_sensor_34 = 2131362702;
			
			public const int single_hor_keyboard_sensor_35 = 2131362703;
			
			public const int single_hor_keyboard_sensor_36 = 2131362704;
			
			public const int single_hor_keyboard_sensor_37 = 2131362705;
			
			public const int single_hor_keyboard_sensor_38 = 2131362706;
			
			public const int single_hor_keyboard_sensor_39 = 2131362707;
			
			public const int single_hor_keyboard_sensor_4 = 2131362708;
			
			public const int single_hor_keyboard_sensor_40 = 2131362709;
			
			public const int single_hor_keyboard_sensor_41 = 2131362710;
			
			public const int single_hor_keyboard_sensor_42 = 2131362711;
			
			public const int single_hor_keyboard_sensor_43 = 2131362712;
			
			public const int single_hor_keyboard_sensor_44 = 2131362713;
			
			public const int single_hor_keyboard_sensor_45 = 2131362714;
			
			public const int single_hor_keyboard_sensor_46 = 2131362715;
			
			public const int single_hor_keyboard_sensor_47 = 2131362716;
			
			public const int single_hor_keyboard_sensor_48 = 2131362717;
			
			public const int single_hor_keyboard_sensor_49 = 2131362718;
			
			public const int single_hor_keyboard_sensor_5 = 2131362719;
			
			public const int single_hor_keyboard_sensor_50 = 2131362720;
			
			public const int single_hor_keyboard_sensor_51 = 2131362721;
			
			public const int single_hor_keyboard_sensor_52 = 2131362722;
			
			public const int single_hor_keyboard_sensor_53 = 2131362723;
			
			public const int single_hor_keyboard_sensor_54 = 2131362724;
			
			public const int single_hor_keyboard_sensor_55 = 2131362725;
			
			public const int single_hor_keyboard_sensor_56 = 2131362726;
			
			public const int single_hor_keyboard_sensor_57 = 2131362727;
			
			public const int single_hor_keyboard_sensor_58 = 2131362728;
			
			public const int single_hor_keyboard_sensor_59 = 2131362729;
			
			public const int single_hor_keyboard_sensor_6 = 2131362730;
			
			public const int single_hor_keyboard_sensor_60 = 2131362731;
			
			public const int single_hor_keyboard_sensor_61 = 2131362732;
			
			public const int single_hor_keyboard_sensor_62 = 2131362733;
			
			public const int single_hor_keyboard_sensor_63 = 2131362734;
			
			public const int single_hor_keyboard_sensor_64 = 2131362735;
			
			public const int single_hor_keyboard_sensor_7 = 2131362736;
			
			public const int single_hor_keyboard_sensor_8 = 2131362737;
			
			public const int single_hor_keyboard_sensor_9 = 2131362738;
			
			public const int smallLabel = 2131362229;
			
			public const int snackbar_action = 2131362230;
			
			public const int snackbar_text = 2131362231;
			
			public const int snap = 2131362232;
			
			public const int snapMargins = 2131362233;
			
			public const int software_gain = 2131362234;
			
			public const int sound_widget = 2131362739;
			
			public const int spacer = 2131362235;
			
			public const int spinner = 2131362236;
			
			public const int split_action_bar = 2131362237;
			
			public const int src_atop = 2131362238;
			
			public const int src_in = 2131362239;
			
			public const int src_over = 2131362240;
			
			public const int start = 2131362241;
			
			public const int statusBarAppMode = 2131362740;
			
			public const int statusBarBatteryChargingIcon = 2131362741;
			
			public const int statusBarBatteryContainer = 2131362742;
			
			public const int statusBarBatteryIcon = 2131362743;
			
			public const int statusBarIconChargerCore1 = 2131362744;
			
			public const int statusBarIconChargerCore2 = 2131362745;
			
			public const int statusBarModeAscan = 2131362746;
			
			public const int statusBarModeBscan = 2131362747;
			
			public const int statusBarModeCrack = 2131362748;
			
			public const int statusBarModeMap = 2131362749;
			
			public const int statusBarModeSetup = 2131362750;
			
			public const int status_bar = 2131362242;
			
			public const int status_bar_latest_event_content = 2131362243;
			
			public const int status_icon = 2131362244;
			
			public const int step_header = 2131362245;
			
			public const int step_header_label = 2131362751;
			
			public const int step_x = 2131362246;
			
			public const int step_x_label = 2131362752;
			
			public const int step_y = 2131362247;
			
			public const int step_y_label = 2131362753;
			
			public const int stretch = 2131362248;
			
			public const int strobe = 2131362249;
			
			public const int submenuarrow = 2131362250;
			
			public const int submit_area = 2131362251;
			
			public const int surface_compensation = 2131362252;
			
			public const int switchWidget = 2131362253;
			
			public const int SYM = 2131361797;
			
			public const int tabMode = 2131362254;
			
			public const int tag_transition_group = 2131362255;
			
			public const int tag_unhandled_key_event_manager = 2131362256;
			
			public const int tag_unhandled_key_listeners = 2131362257;
			
			public const int test_btn = 2131362258;
			
			public const int text = 2131362259;
			
			public const int Text1 = 2131362338;
			
			public const int text2 = 2131362260;
			
			public const int Text2 = 2131362339;
			
			public const int textinput_counter = 2131362270;
			
			public const int textinput_error = 2131362271;
			
			public const int textinput_helper_text = 2131362272;
			
			public const int textSpacerNoButtons = 2131362261;
			
			public const int textSpacerNoTitle = 2131362262;
			
			public const int textStart = 2131362263;
			
			public const int text_amp = 2131362264;
			
			public const int text_index = 2131362265;
			
			public const int text_input_password_toggle = 2131362266;
			
			public const int text_label = 2131362754;
			
			public const int text_license = 2131362755;
			
			public const int text_only = 2131362267;
			
			public const int text_value = 2131362756;
			
			public const int text_version = 2131362757;
			
			public const int text_x = 2131362268;
			
			public const int text_y = 2131362269;
			
			public const int tgc = 2131362273;
			
			public const int tgc_delay = 2131362274;
			
			public const int tgc_enable = 2131362275;
			
			public const int three = 2131362276;
			
			public const int threshold = 2131362277;
			
			public const int time = 2131362278;
			
			public const int title = 2131362279;
			
			public const int titleDividerNoCustom = 2131362280;
			
			public const int TitleText = 2131362340;
			
			public const int title_template = 2131362281;
			
			public const int toolbarRoot = 2131362758;
			
			public const int top = 2131362282;
			
			public const int topPanel = 2131362283;
			
			public const int top_bar = 2131362284;
			
			public const int top_border = 2131362285;
			
			public const int touch_outside = 2131362286;
			
			public const int transition_current_scene = 2131362287;
			
			public const int transition_layout_save = 2131362288;
			
			public const int transition_position = 2131362289;
			
			public const int transition_scene_layoutid_cache = 2131362290;
			
			public const int transition_transform = 2131362291;
			
			public const int transmitter_quadro = 2131362292;
			
			public const int transmitter_single = 2131362293;
			
			public const int tr_quadro = 2131362759;
			
			public const int tr_single = 2131362760;
			
			public const int two = 2131362294;
			
			public const int txt_title = 2131362761;
			
			public const int txt_value = 2131362762;
			
			public const int type = 2131362295;
			
			public const int type0 = 2131362296;
			
			public const int type1 = 2131362297;
			
			public const int type2 = 2131362298;
			
			public const int type_double_horizontal = 2131362763;
			
			public const int type_double_vertical = 2131362764;
			
			public const int type_icon = 2131362299;
			
			public const int type_selector = 2131362300;
			
			public const int type_single = 2131362765;
			
			public const int type_title = 2131362301;
			
			public const int uniform = 2131362302;
			
			public const int unit = 2131362303;
			
			public const int unit_widget = 2131362766;
			
			public const int unlabeled = 2131362304;
			
			public const int up = 2131362305;
			
			public const int update_icon = 2131362307;
			
			public const int up_btn = 2131362306;
			
			public const int useLogo = 2131362308;
			
			public const int using_velocity = 2131362309;
			
			public const int value = 2131362311;
			
			public const int value_icon = 2131362312;
			
			public const int value_text = 2131362313;
			
			public const int vector_length = 2131362314;
			
			public const int vector_length_widget = 2131362767;
			
			public const int velocity = 2131362315;
			
			public const int version = 2131362316;
			
			public const int version_text = 2131362317;
			
			public const int version_widget = 2131362768;
			
			public const int viewBtn = 2131362769;
			
			public const int view_btn = 2131362318;
			
			public const int view_gate = 2131362319;
			
			public const int view_group = 2131362770;
			
			public const int view_offset_helper = 2131362320;
			
			public const int visible = 2131362321;
			
			public const int volumeFab = 2131362771;
			
			public const int volumePlot = 2131362772;
			
			public const int volumeSeekbar = 2131362773;
			
			public const int v_ascan_view = 2131362310;
			
			public const int warning_text = 2131362774;
			
			public const int wear_level = 2131362322;
			
			public const int wear_text = 2131362323;
			
			public const int widget_config_view_bounding_box = 2131362775;
			
			public const int widget_config_view_fit = 2131362776;
			
			public const int widget_config_view_gain = 2131362777;
			
			public const int widget_config_view_level = 2131362778;
			
			public const int widget_config_view_matrix_range_from = 2131362779;
			
			public const int widget_config_view_matrix_range_to = 2131362780;
			
			public const int widget_config_view_matrix_slice_index = 2131362781;
			
			public const int widget_config_view_mini_cube = 2131362782;
			
			public const int widget_config_view_pan = 2131362783;
			
			public const int widget_config_view_quality = 2131362784;
			
			public const int widget_config_view_render_mode = 2131362785;
			
			public const int widget_config_view_threshold = 2131362786;
			
			public const int widget_config_view_type = 2131362787;
			
			public const int widget_config_view_view = 2131362788;
			
			public const int widget_config_view_zoom = 2131362789;
			
			public const int withText = 2131362324;
			
			public const int wrap_content = 2131362325;
			
			public const int XText = 2131362341;
			
			public const int x_dir_icon = 2131362326;
			
			public const int YText = 2131362342;
			
			public const int y_dir_icon = 2131362327;
			
			public const int zoom = 2131362328;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Integer
		{
			
			public const int abc_config_activityDefaultDur = 2131427328;
			
			public const int abc_config_activityShortDur = 2131427329;
			
			public const int app_bar_elevation_anim_duration = 2131427330;
			
			public const int bottom_sheet_slide_duration = 2131427331;
			
			public const int cancel_button_image_alpha = 2131427332;
			
			public const int config_tooltipAnimTime = 2131427333;
			
			public const int design_snackbar_text_max_lines = 2131427334;
			
			public const int design_tab_indicator_anim_duration_ms = 2131427335;
			
			public const int hide_password_duration = 2131427336;
			
			public const int mtrl_btn_anim_delay_ms = 2131427337;
			
			public const int mtrl_btn_anim_duration_ms = 2131427338;
			
			public const int mtrl_chip_anim_duration = 2131427339;
			
			public const int mtrl_tab_indicator_anim_duration_ms = 2131427340;
			
			public const int show_password_duration = 2131427341;
			
			public const int status_bar_notification_info_maxnum = 2131427342;
			
			static Integer()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer()
			{
			}
		}
		
		public partial class Interpolator
		{
			
			public const int mtrl_fast_out_linear_in = 2131492864;
			
			public const int mtrl_fast_out_slow_in = 2131492865;
			
			public const int mtrl_linear = 2131492866;
			
			public const int mtrl_linear_out_slow_in = 2131492867;
			
			static Interpolator()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator()
			{
			}
		}
		
		public partial class Layout
		{
			
			public const int abc_action_bar_title_item = 2131558400;
			
			public const int abc_action_bar_up_container = 2131558401;
			
			public const int abc_action_menu_item_layout = 2131558402;
			
			public const int abc_action_menu_layout = 2131558403;
			
			public const int abc_action_mode_bar = 2131558404;
			
			public const int abc_action_mode_close_item_material = 2131558405;
			
			public const int abc_activity_chooser_view = 2131558406;
			
			public const int abc_activity_chooser_view_list_item = 2131558407;
			
			public const int abc_alert_dialog_button_bar_material = 2131558408;
			
			public const int abc_alert_dialog_material = 2131558409;
			
			public const int abc_alert_dialog_title_material = 2131558410;
			
			public const int abc_cascading_menu_item_layout = 2131558411;
			
			public const int abc_dialog_title_material = 2131558412;
			
			public const int abc_expanded_menu_layout = 2131558413;
			
			public const int abc_list_menu_item_checkbox = 2131558414;
			
			public const int abc_list_menu_item_icon = 2131558415;
			
			public const int abc_list_menu_item_layout = 2131558416;
			
			public const int abc_list_menu_item_radio = 2131558417;
			
			public const int abc_popup_menu_header_item_layout = 2131558418;
			
			public const int abc_popup_menu_item_layout = 2131558419;
			
			public const int abc_screen_content_include = 2131558420;
			
			public const int abc_screen_simple = 2131558421;
			
			public const int abc_screen_simple_overlay_action_mode = 2131558422;
			
			public const int abc_screen_toolbar = 2131558423;
			
			public const int abc_search_dropdown_item_icons_2line = 2131558424;
			
			public const int abc_search_view = 2131558425;
			
			public const int abc_select_dialog_material = 2131558426;
			
			public const int abc_tooltip = 2131558427;
			
			public const int activity_main = 2131558428;
			
			public const int activity_splash = 2131558429;
			
			public const int act_main = 2131558557;
			
			public const int act_splash = 2131558558;
			
			public const int adapter_item_retractable_devicelist = 2131558559;
			
			public const int adapter_item_swipe_devicelist = 2131558560;
			
			public const int adapter_item_swipe_maplist = 2131558561;
			
			public const int adapter_item_two_line = 2131558562;
			
			public const int alert_attention = 2131558430;
			
			public const int AmplitudeItemLayout = 2131558541;
			
			public const int arable_plot = 2131558431;
			
			public const int Ascan = 2131558542;
			
			public const int ascan_plot = 2131558432;
			
			public const int BatteryErrorItem = 2131558543;
			
			public const int BatteryInfoItem = 2131558544;
			
			public const int battery_error_item = 2131558433;
			
			public const int battery_info_item = 2131558434;
			
			public const int browser_actions_context_menu_page = 2131558435;
			
			public const int browser_actions_context_menu_row = 2131558436;
			
			public const int BscanListSidebar = 2131558545;
			
			public const int BscanPage = 2131558546;
			
			public const int bscan_plot = 2131558437;
			
			public const int CollectionSelect = 2131558547;
			
			public const int ConfigSwitcher = 2131558548;
			
			public const int connection_item = 2131558438;
			
			public const int control_numeric_field = 2131558563;
			
			public const int design_bottom_navigation_item = 2131558439;
			
			public const int design_bottom_sheet_dialog = 2131558440;
			
			public const int design_layout_snackbar = 2131558441;
			
			public const int design_layout_snackbar_include = 2131558442;
			
			public const int design_layout_tab_icon = 2131558443;
			
			public const int design_layout_tab_text = 2131558444;
			
			public const int design_menu_item_action_area = 2131558445;
			
			public const int design_navigation_item = 2131558446;
			
			public const int design_navigation_item_header = 2131558447;
			
			public const int design_navigation_item_separator = 2131558448;
			
			public const int design_navigation_item_subheader = 2131558449;
			
			public const int design_navigation_menu = 2131558450;
			
			public const int design_navigation_menu_item = 2131558451;
			
			public const int design_text_input_password_icon = 2131558452;
			
			public const int dialog_auto_number_positive = 2131558453;
			
			public const int dialog_batteries = 2131558564;
			
			public const int dialog_batteries_info = 2131558454;
			
			public const int dialog_float = 2131558455;
			
			public const int dialog_float_positive = 2131558456;
			
			public const int dialog_integer = 2131558457;
			
			public const int dialog_keyboard_key = 2131558458;
			
			public const int dialog_message = 2131558565;
			
			public const int dialog_prompt = 2131558459;
			
			public const int dialog_sensor_test = 2131558566;
			
			public const int dialog_startup = 2131558460;
			
			public const int dialog_test_sensors = 2131558461;
			
			public const int expand_button = 2131558462;
			
			public const int FragmentLicenseKey = 2131558549;
			
			public const int IconItemLayout = 2131558550;
			
			public const int fragment_loader = 2131558567;
			
			public const int jalbetor_status_bar = 2131558568;
			
			public const int keyboard = 2131558463;
			
			public const int KeyboardQuadroHorizontalSensorContent = 2131558551;
			
			public const int keyboard_number = 2131558464;
			
			public const int keyboard_quadro_sensor = 2131558569;
			
			public const int keyboard_report = 2131558465;
			
			public const int keyboard_sensor_quadro = 2131558466;
			
			public const int keyboard_sensor_quadro_hor = 2131558467;
			
			public const int keyboard_sensor_single = 2131558468;
			
			public const int keyboard_sensor_single_hor = 2131558469;
			
			public const int keyboard_single_sensor = 2131558570;
			
			public const int kit_results_sensor = 2131558571;
			
			public const int kit_standard_keyboard = 2131558572;
			
			public const int layout_bscan_view = 2131558573;
			
			public const int layout_firmware_policy = 2131558574;
			
			public const int layout_horizontal_sensor_keyboard = 2131558575;
			
			public const int listitem_amplitude = 2131558470;
			
			public const int listitem_bscan = 2131558471;
			
			public const int listitem_connection = 2131558472;
			
			public const int listitem_icon = 2131558473;
			
			public const int listitem_map = 2131558474;
			
			public const int listitem_report = 2131558475;
			
			public const int listitem_text = 2131558476;
			
			public const int loader = 2131558477;
			
			public const int MapListSidebar = 2131558552;
			
			public const int map = 2131558576;
			
			public const int map_plot = 2131558478;
			
			public const int map_sidebar = 2131558577;
			
			public const int map_tablo = 2131558479;
			
			public const int mtrl_layout_snackbar = 2131558480;
			
			public const int mtrl_layout_snackbar_include = 2131558481;
			
			public const int notification_action = 2131558482;
			
			public const int notification_action_tombstone = 2131558483;
			
			public const int notification_media_action = 2131558484;
			
			public const int notification_media_cancel_action = 2131558485;
			
			public const int notification_template_big_media = 2131558486;
			
			public const int notification_template_big_media_custom = 2131558487;
			
			public const int notification_template_big_media_narrow = 2131558488;
			
			public const int notification_template_big_media_narrow_custom = 2131558489;
			
			public const int notification_template_custom_big = 2131558490;
			
			public const int notification_template_icon_group = 2131558491;
			
			public const int notification_template_lines_media = 2131558492;
			
			public const int notification_template_media = 2131558493;
			
			public const int notification_template_media_custom = 2131558494;
			
			public const int notification_template_part_chronometer = 2131558495;
			
			public const int notification_template_part_time = 2131558496;
			
			public const int PageConnection = 2131558553;
			
			public const int Page_Ascan = 2131558554;
			
			public const int page_content_ascan = 2131558497;
			
			public const int page_content_bscan = 2131558498;
			
			public const int page_content_connection = 2131558499;
			
			public const int page_content_volume = 2131558500;
			
			public const int pane_volume = 2131558578;
			
			public const int preference = 2131558501;
			
			public const int preference_category = 2131558502;
			
			public const int preference_category_material = 2131558503;
			
			public const int preference_dialog_edittext = 2131558504;
			
			public const int preference_dropdown = 2131558505;
			
			public const int preference_dropdown_material = 2131558506;
			
			public const int preference_information = 2131558507;
			
			public const int preference_information_material = 2131558508;
			
			public const int preference_list_fragment = 2131558509;
			
			public const int preference_material = 2131558510;
			
			public const int preference_recyclerview = 2131558511;
			
			public const int preference_widget_checkbox = 2131558512;
			
			public const int preference_widget_seekbar = 2131558513;
			
			public const int preference_widget_seekbar_material = 2131558514;
			
			public const int preference_widget_switch = 2131558515;
			
			public const int preference_widget_switch_compat = 2131558516;
			
			public const int ReportItemLayout = 2131558555;
			
			public const int select_dialog_item_material = 2131558517;
			
			public const int select_dialog_multichoice_material = 2131558518;
			
			public const int select_dialog_singlechoice_material = 2131558519;
			
			public const int sensor_item = 2131558520;
			
			public const int sidebar_amplitude = 2131558579;
			
			public const int sidebar_cfg_ascan = 2131558580;
			
			public const int sidebar_config_bscan = 2131558581;
			
			public const int sidebar_config_view_content = 2131558582;
			
			public const int sidebar_content_amplitude = 2131558521;
			
			public const int sidebar_content_ascan_config = 2131558522;
			
			public const int sidebar_content_bscan_config = 2131558523;
			
			public const int sidebar_content_bscan_list = 2131558524;
			
			public const int sidebar_content_crack_list = 2131558525;
			
			public const int sidebar_content_map = 2131558526;
			
			public const int sidebar_content_map_list = 2131558527;
			
			public const int sidebar_content_reporting = 2131558528;
			
			public const int sidebar_content_system_config = 2131558529;
			
			public const int sidebar_content_view_config = 2131558530;
			
			public const int sidebar_crack_list = 2131558583;
			
			public const int sidebar_reporting = 2131558584;
			
			public const int sidebar_tabs = 2131558531;
			
			public const int slice_seekbar = 2131558532;
			
			public const int statusbar = 2131558533;
			
			public const int support_simple_spinner_dropdown_item = 2131558534;
			
			public const int system_config_sidebar = 2131558585;
			
			public const int toast = 2131558535;
			
			public const int TopBarItem = 2131558556;
			
			public const int topbar_item = 2131558536;
			
			public const int viewArable = 2131558586;
			
			public const int view_text_widget = 2131558587;
			
			public const int widget_collectionselect = 2131558537;
			
			public const int widget_numericupdown = 2131558538;
			
			public const int widget_switcher = 2131558539;
			
			public const int widget_text = 2131558540;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Mipmap
		{
			
			public const int ic_launcher = 2131623936;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap()
			{
			}
		}
		
		public partial class Raw
		{
			
			public const int Array = 2131689475;
			
			public const int array_data = 2131689472;
			
			public const int click = 2131689473;
			
			public const int Matrix = 2131689476;
			
			public const int matrix_data = 2131689474;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
		
		public class String {
			
			public const int abc_action_bar_home_description = 2131755180;
			
			public const int abc_action_bar_up_description = 2131755181;
			
			public const int abc_action_menu_overflow_description = 2131755182;
			
			public const int abc_action_mode_done = 2131755183;
			
			public const int abc_activity_chooser_view_see_all = 2131755184;
			
			public const int abc_activitychooserview_choose_application = 2131755185;
			
			public const int abc_capital_off = 2131755186;
			
			public const int abc_capital_on = 2131755187;
			
			public const int abc_font_family_body_1_material = 2131755188;
			
			public const int abc_font_family_body_2_material = 2131755189;
			
			public const int abc_font_family_button_material = 2131755190;
			
			public const int abc_font_family_caption_material = 2131755191;
			
			public const int abc_font_family_display_1_material = 2131755192;
			
			public const int abc_font_family_display_2_material = 2131755193;
			
			public const int abc_font_family_display_3_material = 2131755194;
			
			public const int abc_font_family_display_4_material = 2131755195;
			
			public const int abc_font_family_headline_material = 2131755196;
			
			public const int abc_font_family_menu_material = 2131755197;
			
			public const int abc_font_family_subhead_material = 2131755198;
			
			public const int abc_font_family_title_material = 2131755199;
			
			public const int abc_menu_alt_shortcut_label = 2131755200;
			
			public const int abc_menu_ctrl_shortcut_label = 2131755201;
			
			public const int abc_menu_delete_shortcut_label = 2131755202;
			
			public const int abc_menu_enter_shortcut_label = 2131755203;
			
			public const int abc_menu_function_shortcut_label = 2131755204;
			
			public const int abc_menu_meta_shortcut_label = 2131755205;
			
			public const int abc_menu_shift_shortcut_label = 2131755206;
			
			public const int abc_menu_space_shortcut_label = 2131755207;
			
			public const int abc_menu_sym_shortcut_label = 2131755208;
			
			public const int abc_prepend_shortcut_label = 2131755209;
			
			public const int abc_search_hint = 2131755210;
			
			public const int abc_searchview_description_clear = 2131755211;
			
			public const int abc_searchview_description_query = 2131755212;
			
			public const int abc_searchview_description_search = 2131755213;
			
			public const int abc_searchview_description_submit = 2131755214;
			
			public const int abc_searchview_description_voice = 2131755215;
			
			public const int abc_shareactionprovider_share_with = 2131755216;
			
			public const int abc_shareactionprovider_share_with_application = 2131755217;
			
			public const int abc_toolbar_collapse_description = 2131755218;
			
			public const int Alert_Cancel = 2131755238;
			
			public const int Alert_No = 2131755239;
			
			public const int Alert_Yes = 2131755240;
			
			public const int Amplitude_dB = 2131755008;
			
			public const int appbar_scrolling_view_behavior = 2131755219;
			
			public const int App_Name = 2131755009;
			
			public const int AscanSettings_Algorithm = 2131755010;
			
			public const int AscanSettings_ArableView = 2131755011;
			
			public const int AscanSettings_AverageCount = 2131755012;
			
			public const int AscanSettings_Receiver = 2131755013;
			
			public const int AscanSettings_Representation = 2131755014;
			
			public const int AscanSettings_Strobe = 2131755015;
			
			public const int AscanSettings_TGCEnable = 2131755016;
			
			public const int AscanSettings_Transmitter = 2131755017;
			
			public const int AscanSettings_Type = 2131755018;
			
			public const int AscanSettings_ViewGate = 2131755019;
			
			public const int battery_error_cell_error = 2131755276;
			
			public const int battery_error_cell_exchange = 2131755277;
			
			public const int battery_error_high_temperature = 2131755278;
			
			public const int battery_error_low_temperature = 2131755279;
			
			public const int battery_error_not_found = 2131755280;
			
			public const int battery_error_overcharge = 2131755281;
			
			public const int battery_error_overdischarge = 2131755282;
			
			public const int battery_error_uknown_safty = 2131755283;
			
			public const int battery_error_unknown_warning = 2131755284;
			
			public const int battery_left_position = 2131755285;
			
			public const int Battery_PositionLeft = 2131755020;
			
			public const int Battery_PositionRight = 2131755021;
			
			public const int BatteryError_CellError = 2131755022;
			
			public const int BatteryError_CellExchange = 2131755023;
			
			public const int BatteryError_HighTemperature = 2131755024;
			
			public const int BatteryError_LowTemperature = 2131755025;
			
			public const int BatteryError_NotFound = 2131755026;
			
			public const int BatteryError_Overcharge = 2131755027;
			
			public const int BatteryError_Overdischarge = 2131755028;
			
			public const int BatteryError_UknonwSafty = 2131755029;
			
			public const int BatteryError_UnknownWarning = 2131755030;
			
			public const int BatteryMessage_Charging = 2131755031;
			
			public const int BatteryMessage_Remaining = 2131755032;
			
			public const int BatteryMessage_Wear = 2131755033;
			
			public const int battery_right_position = 2131755286;
			
			public const int bottom_sheet_behavior = 2131755220;
			
			public const int BscanSettings_CursorType = 2131755034;
			
			public const int BscanSettings_Filter2D = 2131755035;
			
			public const int BscanSettings_FilterBandwidth = 2131755036;
			
			public const int BscanSettings_FilterFrequency = 2131755037;
			
			public const int BscanSettings_HardwareGain = 2131755038;
			
			public const int BscanSettings_MatrixQuality = 2131755039;
			
			public const int BscanSettings_MatrixRangeFrom = 2131755040;
			
			public const int BscanSettings_MatrixRangeTo = 2131755041;
			
			public const int BscanSettings_MatrixRenderMode = 2131755042;
			
			public const int BscanSettings_MatrixSliceIndex = 2131755043;
			
			public const int BscanSettings_MeasurementMode = 2131755044;
			
			public const int BscanSettings_PeriodsNumber = 2131755045;
			
			public const int BscanSettings_SoftwareGain = 2131755046;
			
			public const int BscanSettings_SurfaceCompensation = 2131755047;
			
			public const int BscanSettings_TGC = 2131755048;
			
			public const int BscanSettings_TGCDelay = 2131755049;
			
			public const int BscanSettings_UsingVelocity = 2131755050;
			
			public const int BscanSettings_Velocity = 2131755051;
			
			public const int cancel = 2131755287;
			
			public const int character_counter_content_description = 2131755221;
			
			public const int character_counter_pattern = 2131755222;
			
			public const int CHOOSE_APP = 2131755241;
			
			public const int Common_Amplitude = 2131755242;
			
			public const int Common_DataLoading = 2131755243;
			
			public const int Common_Decibel = 2131755244;
			
			public const int Common_Microseconds = 2131755245;
			
			public const int Common_Time = 2131755246;
			
			public const int charging_time_left = 2131755288;
			
			public const int config_velocity = 2131755289;
			
			public const int Confirm_DeleteBscan = 2131755052;
			
			public const int Confirm_DeleteMap = 2131755053;
			
			public const int Confirm_DeleteMapItem = 2131755054;
			
			public const int Confirm_DeleteMapItems = 2131755055;
			
			public const int Confirm_DeleteReport = 2131755056;
			
			public const int Confirm_DeleteReportImage = 2131755057;
			
			public const int Confirm_NewBscan = 2131755058;
			
			public const int Confirm_NewMap = 2131755059;
			
			public const int Connection_DeviceTitle = 2131755060;
			
			public const int connection_loading_text = 2131755290;
			
			public const int Connection_ParamTitle = 2131755061;
			
			public const int Connection_TypeTitle = 2131755062;
			
			public const int DeleteBscan = 2131755247;
			
			public const int DeleteMap = 2131755248;
			
			public const int d = 2131755291;
			
			public const int da_reload = 2131755292;
			
			public const int da_shot = 2131755293;
			
			public const int delete_txt = 2131755294;
			
			public const int device_connecting = 2131755295;
			
			public const int Device_SwitchState = 2131755063;
			
			public const int Dialog_HotSpot_Text = 2131755064;
			
			public const int dialog_loading_license = 2131755296;
			
			public const int Dialog_RuntimeNotSaved_Text = 2131755065;
			
			public const int Dialog_TestSensors_Text = 2131755066;
			
			public const int DiscardBscanRealtime = 2131755249;
			
			public const int DiscardMapRealtime = 2131755250;
			
			public const int dimen_distance_inch = 2131755297;
			
			public const int dimen_distance_metric = 2131755298;
			
			public const int dimen_velocity_inch = 2131755299;
			
			public const int dimen_velocity_metric = 2131755300;
			
			public const int Error_Bluetooth_NotAvailable = 2131755067;
			
			public const int Error_Device_ConnectionFailed = 2131755068;
			
			public const int Error_Device_ConnectionLost = 2131755069;
			
			public const int Error_Device_SwitchStateFailed = 2131755070;
			
			public const int error_empty = 2131755301;
			
			public const int Error_Input_BadNaming = 2131755071;
			
			public const int Error_Input_ItemExist = 2131755072;
			
			public const int Error_Input_Required = 2131755073;
			
			public const int error_license_inetoff = 2131755302;
			
			public const int error_license_notavailable = 2131755303;
			
			public const int error_license_notfound = 2131755304;
			
			public const int error_license_soldout = 2131755305;
			
			public const int Error_License_WrongLength = 2131755074;
			
			public const int error_out_of_range = 2131755306;
			
			public const int Error_Permission = 2131755075;
			
			public const int Error_Value_Exceeded = 2131755076;
			
			public const int Error_Value_Incorrect = 2131755077;
			
			public const int ERR_BAD_NAME = 2131755251;
			
			public const int error_wrong_number = 2131755307;
			
			public const int expand_button_title = 2131755223;
			
			public const int fab_transformation_scrim_behavior = 2131755224;
			
			public const int fab_transformation_sheet_behavior = 2131755225;
			
			public const int firmware_policy = 2131755308;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131755226;
			
			public const int Intent_ReportShare_EmailText = 2131755078;
			
			public const int Intent_ReportShare_EmailTitle = 2131755079;
			
			public const int Intent_ReportShare_Title = 2131755080;
			
			public const int Jalbetor_4_0_AutoDataSave = 2131755252;
			
			public const int Jalbetor_4_0_Benchmark = 2131755253;
			
			public const int Jalbetor_4_0_Config_Misc_Dev_Off = 2131755254;
			
			public const int Jalbetor_4_0_Config_Misc_Dev_On = 2131755255;
			
			public const int Jalbetor_4_0_NoText = 2131755256;
			
			public const int Jalbetor_4_0_YesText = 2131755257;
			
			public const int in_unit = 2131755309;
			
			public const int Keyboard_LicenseKey_Title = 2131755081;
			
			public const int LOADING = 2131755258;
			
			public const int key_cancel = 2131755310;
			
			public const int key_off = 2131755311;
			
			public const int key_on = 2131755312;
			
			public const int label_amplitude = 2131755313;
			
			public const int label_analog_gain = 2131755314;
			
			public const int label_changing_tab = 2131755315;
			
			public const int label_color_gain = 2131755316;
			
			public const int label_config_2d_matrix_range = 2131755317;
			
			public const int label_config_2d_matrix_range_to = 2131755318;
			
			public const int label_config_2d_matrix_slice = 2131755319;
			
			public const int label_config_3d_pan_val = 2131755320;
			
			public const int label_config_3d_zoom_val = 2131755321;
			
			public const int label_data_loading = 2131755322;
			
			public const int label_decibel = 2131755323;
			
			public const int label_shooting = 2131755324;
			
			public const int label_velocity = 2131755325;
			
			public const int label_x = 2131755326;
			
			public const int label_y = 2131755327;
			
			public const int label_z = 2131755328;
			
			public const int lblX = 2131755329;
			
			public const int lblY = 2131755330;
			
			public const int lblZ = 2131755331;
			
			public const int license_invalid_key = 2131755332;
			
			public const int license_key_required = 2131755333;
			
			public const int loading = 2131755334;
			
			public const int Loading_Message = 2131755082;
			
			public const int Loading_Message2 = 2131755090;
			
			public const int Loading_Message3 = 2131755091;
			
			public const int Loading_Message_Connect = 2131755083;
			
			public const int Loading_Message_Download = 2131755084;
			
			public const int Loading_Message_License = 2131755085;
			
			public const int Loading_Message_Recalculate = 2131755086;
			
			public const int Loading_Message_Report = 2131755087;
			
			public const int Loading_Message_Save = 2131755088;
			
			public const int Loading_Message_TestData = 2131755089;
			
			public const int LoadLoading = 2131755259;
			
			public const int MapSettings_Direction = 2131755092;
			
			public const int MapSettings_Grid = 2131755093;
			
			public const int MapSettings_SizeX = 2131755094;
			
			public const int MapSettings_SizeY = 2131755095;
			
			public const int MapSettings_StepX = 2131755096;
			
			public const int MapSettings_StepY = 2131755097;
			
			public const int MapTablo_Coordinate = 2131755098;
			
			public const int MapTablo_Step = 2131755099;
			
			public const int Material_Aluminum = 2131755100;
			
			public const int Material_Brass = 2131755101;
			
			public const int Material_Copper = 2131755102;
			
			public const int Material_Glass = 2131755103;
			
			public const int Material_Gold = 2131755104;
			
			public const int Material_Ice = 2131755105;
			
			public const int Material_Lead = 2131755106;
			
			public const int Material_Plexiglass = 2131755107;
			
			public const int Material_Polyethylene = 2131755108;
			
			public const int Material_Silver = 2131755109;
			
			public const int Material_Steel = 2131755110;
			
			public const int Material_Titan = 2131755111;
			
			public const int Material_Water = 2131755112;
			
			public const int Measure_Length_AmericanLabel = 2131755113;
			
			public const int Measure_Length_MetricLabel = 2131755114;
			
			public const int Measure_Velocity_AmericanLabel = 2131755115;
			
			public const int Measure_Velocity_MetricLabel = 2131755116;
			
			public const int Message_DeveloperActivated = 2131755117;
			
			public const int Message_DeveloperDeactivated = 2131755118;
			
			public const int Message_Download = 2131755119;
			
			public const int Message_FirmwareExpired = 2131755120;
			
			public const int Message_LicenseExpired = 2131755121;
			
			public const int Message_LicenseNotFound = 2131755122;
			
			public const int Message_LicenseTemporary = 2131755123;
			
			public const int Message_LicenseUnlimited = 2131755124;
			
			public const int Message_NewVersion = 2131755125;
			
			public const int Message_NoInternet = 2131755126;
			
			public const int Message_NoUpdates = 2131755127;
			
			public const int Message_ReportNotFound = 2131755128;
			
			public const int Message_ServerNotReachable = 2131755129;
			
			public const int Message_SplashLogo = 2131755130;
			
			public const int mm_unit = 2131755335;
			
			public const int Mode_Ascan = 2131755131;
			
			public const int Mode_Bscan = 2131755132;
			
			public const int Mode_Crack = 2131755133;
			
			public const int Mode_Map = 2131755134;
			
			public const int Mode_Setup = 2131755135;
			
			public const int MSG_BSCAN_DELETE = 2131755260;
			
			public const int MSG_NEW_CONF_RESET_2 = 2131755261;
			
			public const int MSG_REPORTING_CLEAR = 2131755262;
			
			public const int MSG_REPORTING_DELETE = 2131755263;
			
			public const int MSG_REPORT_NOT_EXISTS = 2131755264;
			
			public const int mtrl_chip_close_icon_content_description = 2131755227;
			
			public const int NAME_MISSING = 2131755265;
			
			public const int NO = 2131755266;
			
			public const int Name_InvalidName = 2131755267;
			
			public const int Name_IsEmpty = 2131755268;
			
			public const int Option_Cancel = 2131755136;
			
			public const int Option_GotIt = 2131755137;
			
			public const int Option_No = 2131755138;
			
			public const int Option_Off = 2131755140;
			
			public const int Option_OK = 2131755139;
			
			public const int Option_On = 2131755141;
			
			public const int Option_Yes = 2131755142;
			
			public const int password_toggle_content_description = 2131755228;
			
			public const int path_password_eye = 2131755229;
			
			public const int path_password_eye_mask_strike_through = 2131755230;
			
			public const int path_password_eye_mask_visible = 2131755231;
			
			public const int path_password_strike_through = 2131755232;
			
			public const int Permission_All_RequestReason = 2131755143;
			
			public const int Permission_Location_RequestReason = 2131755144;
			
			public const int Permission_Storage_RequestReason = 2131755145;
			
			public const int position_format = 2131755336;
			
			public const int Pref_AppLanguage_Title = 2131755146;
			
			public const int Pref_AppLayout_Title = 2131755147;
			
			public const int Pref_MeasureUnit_Title = 2131755148;
			
			public const int Pref_Sound_Title = 2131755149;
			
			public const int Pref_Version_Title = 2131755150;
			
			public const int REPORTING_MAIL_SUBJECT = 2131755269;
			
			public const int REPORTING_MAIL_TEXT = 2131755270;
			
			public const int REPORT_GENERATING = 2131755271;
			
			public const int SAVING = 2131755272;
			
			public const int SaveLoading = 2131755273;
			
			public const int prompt_stepX = 2131755337;
			
			public const int prompt_stepY = 2131755338;
			
			public const int remaining = 2131755339;
			
			public const int search_menu_title = 2131755233;
			
			public const int sizeNoLimit = 2131755340;
			
			public const int splash_permission_error = 2131755341;
			
			public const int startup_sw_info_build = 2131755342;
			
			public const int startup_sw_warning_build_san = 2131755343;
			
			public const int startup_update_info = 2131755344;
			
			public const int status_bar_notification_info_overflow = 2131755234;
			
			public const int step_format = 2131755345;
			
			public const int summary_collapsed_preference_list = 2131755235;
			
			public const int sure_to_delete = 2131755346;
			
			public const int SystemSettings_DeviceAmplification = 2131755151;
			
			public const int SystemSettings_DeviceLed = 2131755152;
			
			public const int SystemSettings_DeviceSound = 2131755153;
			
			public const int SystemSettings_VectorLength = 2131755154;
			
			public const int Time_us = 2131755155;
			
			public const int Toast_NameTaken = 2131755274;
			
			public const int TopBarItem_Amplitude = 2131755156;
			
			public const int TopBarItem_HardwareGain = 2131755157;
			
			public const int TopBarItem_SoftwareGain = 2131755158;
			
			public const int TopBarItem_Time = 2131755159;
			
			public const int TopBarItem_Velocity = 2131755160;
			
			public const int TopBarItem_X = 2131755161;
			
			public const int TopBarItem_Y = 2131755162;
			
			public const int TopBarItem_Z = 2131755163;
			
			public const int UiSettings_DoBenchmark = 2131755164;
			
			public const int UiSettings_EmulateData = 2131755165;
			
			public const int UiSettings_ReconstructedData = 2131755166;
			
			public const int unit_inch = 2131755347;
			
			public const int unit_inch_enlarged = 2131755348;
			
			public const int unit_milli_meter = 2131755349;
			
			public const int unit_mm = 2131755350;
			
			public const int unit_mms = 2131755351;
			
			public const int unit_mms_enlarged = 2131755352;
			
			public const int update_download_notification_desc = 2131755353;
			
			public const int update_download_notification_title = 2131755354;
			
			public const int utils_help_external_app = 2131755355;
			
			public const int v7_preference_off = 2131755236;
			
			public const int v7_preference_on = 2131755237;
			
			public const int ViewSettings_BoundingBox = 2131755167;
			
			public const int ViewSettings_FitMode = 2131755168;
			
			public const int ViewSettings_IsoLevel = 2131755169;
			
			public const int ViewSettings_MiniCube = 2131755170;
			
			public const int ViewSettings_Pan = 2131755171;
			
			public const int ViewSettings_Projection = 2131755172;
			
			public const int ViewSettings_ProjectionMode = 2131755173;
			
			public const int ViewSettings_Quality = 2131755174;
			
			public const int ViewSettings_Threshold = 2131755175;
			
			public const int ViewSettings_Type = 2131755176;
			
			public const int ViewSettings_Zoom = 2131755177;
			
			public const int WidgetHint_Filter2D = 2131755178;
			
			public const int WidgetHint_Filter2D_Disabled = 2131755179;
			
			public const int YES = 2131755275;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style
		{
			
			public const int AppTheme = 2131820544;
			
			public const int AppTheme_TransparentDialog = 2131820545;
			
			public const int LoaderDialog = 2131820546;
			
			public const int Theme_Splash = 2131820547;
		}
		
		public partial class Styleable
		{
			
			public static int[] Widget = new int[] {
					2130837535,
					2130837543,
					2130837544,
					2130837545};
			
			public static int[] TextWidget = new int[] {
					2130837531};
			
			public static int[] CollectionWidget = new int[] {
					2130837507,
					2130837516,
					2130837517,
					2130837520};
			
			public const int CollectionWidget_cw_entries = 0;
			
			public const int CollectionWidget_listKeys = 1;
			
			public const int CollectionWidget_listValues = 2;
			
			public const int CollectionWidget_selectedKey = 3;
			
			public static int[] NumericWidget = new int[] {
					2130837504,
					2130837506,
					2130837508,
					2130837518,
					2130837519,
					2130837523,
					2130837541};
			
			public const int NumericWidget_allow_number_pad = 0;
			
			public const int NumericWidget_custom_pad_name = 1;
			
			public const int NumericWidget_decimals = 2;
			
			public const int NumericWidget_maxval = 3;
			
			public const int NumericWidget_minval = 4;
			
			public const int NumericWidget_step = 5;
			
			public const int NumericWidget_value = 6;
			
			public static int[] SwitcherWidget = new int[] {
					2130837524};
			
			public const int SwitcherWidget_sw_checked = 0;
			
			public static int[] TopBarItem = new int[] {
					2130837525,
					2130837526,
					2130837527,
					2130837528};
			
			public const int TopBarItem_tb_decimals = 0;
			
			public const int TopBarItem_tb_title = 1;
			
			public const int TopBarItem_tb_unit = 2;
			
			public const int TopBarItem_tb_value = 3;
			
			public static int[] Button = new int[] {
					2130837510,
					2130837505,
					2130837509,
					2130837512,
					2130837521,
					2130837542};
			
			public static int[] SingleIconButton = new int[] {
					2130837533,
					2130837534,
					2130837532,
					2130837522,
					2130837531,
					2130837540};
			
			public static int[] MultiIconButton = new int[] {
					2130837511,
					2130837513,
					2130837514,
					2130837515};
			
			public static int[] KeyboardButton = new int[] {
					2130837505,
					2130837521,
					2130837539,
					2130837542};
			
			public static int[] TabsLayout = new int[] {
					2130837536,
					2130837537,
					2130837538};
			
			public const int TabsLayout_tl_divider = 0;
			
			public const int TabsLayout_tl_orientation = 1;
			
			public const int TabsLayout_tl_showDivider = 2;
			
			public static int[] TabsCheckableLayout = new int[] {
					2130837529,
					2130837530};
			
			public const int TabsCheckableLayout_tcl_allow_uncheck = 0;
			
			public const int TabsCheckableLayout_tcl_checked = 1;
		}
	}
}
#pragma warning restore 1591
