#pragma warning disable 1591

namespace Jalbetor
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Id
		{
			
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
			
			public const int action_image = 2131361809;
			
			public const int action_menu_divider = 2131361810;
			
			public const int action_menu_presenter = 2131361811;
			
			public const int action_mode_bar = 2131361812;
			
			public const int action_mode_bar_stub = 2131361813;
			
			public const int action_mode_close_button = 2131361814;
			
			public const int action_text = 2131361815;
			
			public const int activity_chooser_view_content = 2131361817;
			
			public const int @add = 2131361818;
			
			public const int add_btn = 2131361819;
			
			public const int advanced_cont = 2131361820;
			
			public const int alertTitle = 2131361821;
			
			public const int algorithm = 2131361822;
			
			public const int all = 2131361823;
			
			public const int ALT = 2131361792;
			
			public const int always = 2131361824;
			
			public const int amplitude = 2131361825;
			
			public const int arable = 2131361826;
			
			public const int arable_view = 2131361827;
			
			public const int area_view = 2131361828;
			
			public const int ascan_type = 2131361829;
			
			public const int @async = 2131361830;
			
			public const int auto = 2131361831;
			
			public const int average_a = 2131361832;
			
			public const int average_block = 2131361833;
			
			public const int average_count = 2131361834;
			
			public const int average_x = 2131361835;
			
			public const int average_y = 2131361836;
			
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
			
			public const int btn_fullscreen = 2131361851;
			
			public const int buttonPanel = 2131361852;
			
			public const int buttons = 2131361853;
			
			public const int buttons_view = 2131361854;
			
			public const int calligraphy_tag_id = 2131361855;
			
			public const int cancel_action = 2131361856;
			
			public const int cancel_btn = 2131361857;
			
			public const int center = 2131361858;
			
			public const int center_horizontal = 2131361859;
			
			public const int center_vertical = 2131361860;
			
			public const int checkbox = 2131361861;
			
			public const int chronometer = 2131361862;
			
			public const int clear_btn = 2131361863;
			
			public const int clip_horizontal = 2131361864;
			
			public const int clip_vertical = 2131361865;
			
			public const int collapseActionView = 2131361866;
			
			public const int config_container = 2131361867;
			
			public const int connection_identify_btn = 2131361868;
			
			public const int connection_master_btn = 2131361869;
			
			public const int connection_slave_btn = 2131361870;
			
			public const int cont = 2131361871;
			
			public const int container = 2131361872;
			
			public const int content = 2131361873;
			
			public const int contentPanel = 2131361874;
			
			public const int content_divider = 2131361875;
			
			public const int content_view = 2131361876;
			
			public const int coordinate_header = 2131361877;
			
			public const int coordinate_x = 2131361878;
			
			public const int coordinate_y = 2131361879;
			
			public const int coordinator = 2131361880;
			
			public const int CTRL = 2131361793;
			
			public const int cursor_type = 2131361881;
			
			public const int cursor_x = 2131361882;
			
			public const int cursor_y = 2131361883;
			
			public const int custom = 2131361884;
			
			public const int customPanel = 2131361885;
			
			public const int custom_view = 2131361886;
			
			public const int decor_content_parent = 2131361887;
			
			public const int default_activity_button = 2131361888;
			
			public const int delete_btn = 2131361889;
			
			public const int design_bottom_sheet = 2131361890;
			
			public const int design_menu_item_action_area = 2131361891;
			
			public const int design_menu_item_action_area_stub = 2131361892;
			
			public const int design_menu_item_text = 2131361893;
			
			public const int design_navigation_view = 2131361894;
			
			public const int device_amplification = 2131361895;
			
			public const int device_led = 2131361896;
			
			public const int device_sound = 2131361897;
			
			public const int disableHome = 2131361898;
			
			public const int divider = 2131361899;
			
			public const int down_btn = 2131361901;
			
			public const int do_benchmark = 2131361900;
			
			public const int dummy2_btn = 2131361902;
			
			public const int dummy3_btn = 2131361903;
			
			public const int edit_query = 2131361904;
			
			public const int emulate_data = 2131361905;
			
			public const int end = 2131361906;
			
			public const int end_padder = 2131361907;
			
			public const int enterAlways = 2131361908;
			
			public const int enterAlwaysCollapsed = 2131361909;
			
			public const int error = 2131361910;
			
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
			
			public const int forever = 2131361936;
			
			public const int four = 2131361937;
			
			public const int FUNCTION = 2131361794;
			
			public const int gate1 = 2131361938;
			
			public const int gate2 = 2131361939;
			
			public const int gateIcon1 = 2131361940;
			
			public const int gateIcon2 = 2131361941;
			
			public const int generate_btn = 2131361942;
			
			public const int ghost_view = 2131361943;
			
			public const int group_divider = 2131361944;
			
			public const int hardware_gain = 2131361946;
			
			public const int header = 2131361947;
			
			public const int home = 2131361948;
			
			public const int homeAsUp = 2131361949;
			
			public const int h_ascan_view = 2131361945;
			
			public const int icon = 2131361950;
			
			public const int icon_frame = 2131361951;
			
			public const int icon_group = 2131361952;
			
			public const int icon_only = 2131361953;
			
			public const int ifRoom = 2131361954;
			
			public const int image = 2131361955;
			
			public const int image_view = 2131361956;
			
			public const int indicator = 2131361957;
			
			public const int info = 2131361958;
			
			public const int info_container = 2131361959;
			
			public const int info_items = 2131361960;
			
			public const int ip_text = 2131361961;
			
			public const int italic = 2131361962;
			
			public const int item_touch_helper_previous_elevation = 2131361963;
			
			public const int keys_container = 2131362071;
			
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
			
			public const int largeLabel = 2131362074;
			
			public const int left = 2131362075;
			
			public const int left_btn = 2131362076;
			
			public const int left_space = 2131362077;
			
			public const int level_number = 2131362078;
			
			public const int level_text = 2131362079;
			
			public const int license = 2131362080;
			
			public const int license_icon = 2131362081;
			
			public const int line1 = 2131362082;
			
			public const int line2 = 2131362083;
			
			public const int line3 = 2131362084;
			
			public const int list = 2131362085;
			
			public const int listMode = 2131362086;
			
			public const int list_item = 2131362087;
			
			public const int logo = 2131362088;
			
			public const int mac_text = 2131362089;
			
			public const int main_container = 2131362090;
			
			public const int main_icon = 2131362091;
			
			public const int main_layout = 2131362092;
			
			public const int main_level = 2131362093;
			
			public const int main_text = 2131362094;
			
			public const int map_buttons = 2131362095;
			
			public const int map_direction = 2131362096;
			
			public const int map_grid = 2131362097;
			
			public const int map_plot = 2131362098;
			
			public const int map_size_x = 2131362099;
			
			public const int map_size_y = 2131362100;
			
			public const int map_step_x = 2131362101;
			
			public const int map_step_y = 2131362102;
			
			public const int map_tablo = 2131362103;
			
			public const int masked = 2131362104;
			
			public const int matrix_quality = 2131362105;
			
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
			
			public const int new_btn = 2131362130;
			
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
			
			public const int probability = 2131362175;
			
			public const int progress_circular = 2131362176;
			
			public const int progress_horizontal = 2131362177;
			
			public const int projection_btn = 2131362178;
			
			public const int projection_mode = 2131362179;
			
			public const int radio = 2131362180;
			
			public const int receiver = 2131362181;
			
			public const int reconstructed_data = 2131362182;
			
			public const int recycler_view = 2131362183;
			
			public const int refresh_btn = 2131362184;
			
			public const int refresh_layout = 2131362185;
			
			public const int rename_btn = 2131362186;
			
			public const int representation = 2131362187;
			
			public const int right = 2131362188;
			
			public const int right_btn = 2131362189;
			
			public const int right_icon = 2131362190;
			
			public const int right_side = 2131362191;
			
			public const int right_space = 2131362192;
			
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
			
			public const int share_btn = 2131362221;
			
			public const int SHIFT = 2131361796;
			
			public const int shortcut = 2131362222;
			
			public const int shot_btn = 2131362223;
			
			public const int showCustom = 2131362224;
			
			public const int showHome = 2131362225;
			
			public const int showTitle = 2131362226;
			
			public const int sidebar_content = 2131362227;
			
			public const int sidebar_tabs = 2131362228;
			
			public const int smallLabel = 2131362229;
			
			public const int snackbar_action = 2131362230;
			
			public const int snackbar_text = 2131362231;
			
			public const int snap = 2131362232;
			
			public const int snapMargins = 2131362233;
			
			public const int software_gain = 2131362234;
			
			public const int spacer = 2131362235;
			
			public const int spinner = 2131362236;
			
			public const int split_action_bar = 2131362237;
			
			public const int src_atop = 2131362238;
			
			public const int src_in = 2131362239;
			
			public const int src_over = 2131362240;
			
			public const int start = 2131362241;
			
			public const int status_bar = 2131362242;
			
			public const int status_bar_latest_event_content = 2131362243;
			
			public const int status_icon = 2131362244;
			
			public const int step_header = 2131362245;
			
			public const int step_x = 2131362246;
			
			public const int step_y = 2131362247;
			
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
			
			public const int text2 = 2131362260;
			
			public const int textinput_counter = 2131362270;
			
			public const int textinput_error = 2131362271;
			
			public const int textinput_helper_text = 2131362272;
			
			public const int textSpacerNoButtons = 2131362261;
			
			public const int textSpacerNoTitle = 2131362262;
			
			public const int textStart = 2131362263;
			
			public const int text_amp = 2131362264;
			
			public const int text_index = 2131362265;
			
			public const int text_input_password_toggle = 2131362266;
			
			public const int text_only = 2131362267;
			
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
			
			public const int title_template = 2131362281;
			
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
			
			public const int two = 2131362294;
			
			public const int type = 2131362295;
			
			public const int type0 = 2131362296;
			
			public const int type1 = 2131362297;
			
			public const int type2 = 2131362298;
			
			public const int type_icon = 2131362299;
			
			public const int type_selector = 2131362300;
			
			public const int type_title = 2131362301;
			
			public const int uniform = 2131362302;
			
			public const int unit = 2131362303;
			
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
			
			public const int velocity = 2131362315;
			
			public const int version = 2131362316;
			
			public const int version_text = 2131362317;
			
			public const int view_btn = 2131362318;
			
			public const int view_gate = 2131362319;
			
			public const int view_offset_helper = 2131362320;
			
			public const int visible = 2131362321;
			
			public const int v_ascan_view = 2131362310;
			
			public const int wear_level = 2131362322;
			
			public const int wear_text = 2131362323;
			
			public const int withText = 2131362324;
			
			public const int wrap_content = 2131362325;
			
			public const int x_dir_icon = 2131362326;
			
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
			
			public const int alert_attention = 2131558430;
			
			public const int arable_plot = 2131558431;
			
			public const int ascan_plot = 2131558432;
			
			public const int battery_error_item = 2131558433;
			
			public const int battery_info_item = 2131558434;
			
			public const int browser_actions_context_menu_page = 2131558435;
			
			public const int browser_actions_context_menu_row = 2131558436;
			
			public const int bscan_plot = 2131558437;
			
			public const int connection_item = 2131558438;
			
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
			
			public const int dialog_batteries_info = 2131558454;
			
			public const int dialog_float = 2131558455;
			
			public const int dialog_float_positive = 2131558456;
			
			public const int dialog_integer = 2131558457;
			
			public const int dialog_keyboard_key = 2131558458;
			
			public const int dialog_prompt = 2131558459;
			
			public const int dialog_startup = 2131558460;
			
			public const int dialog_test_sensors = 2131558461;
			
			public const int expand_button = 2131558462;
			
			public const int keyboard = 2131558463;
			
			public const int keyboard_number = 2131558464;
			
			public const int keyboard_report = 2131558465;
			
			public const int keyboard_sensor_quadro = 2131558466;
			
			public const int keyboard_sensor_quadro_hor = 2131558467;
			
			public const int keyboard_sensor_single = 2131558468;
			
			public const int keyboard_sensor_single_hor = 2131558469;
			
			public const int listitem_amplitude = 2131558470;
			
			public const int listitem_bscan = 2131558471;
			
			public const int listitem_connection = 2131558472;
			
			public const int listitem_icon = 2131558473;
			
			public const int listitem_map = 2131558474;
			
			public const int listitem_report = 2131558475;
			
			public const int listitem_text = 2131558476;
			
			public const int loader = 2131558477;
			
			public const int map_plot = 2131558478;
			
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
			
			public const int page_content_ascan = 2131558497;
			
			public const int page_content_bscan = 2131558498;
			
			public const int page_content_connection = 2131558499;
			
			public const int page_content_volume = 2131558500;
			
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
			
			public const int select_dialog_item_material = 2131558517;
			
			public const int select_dialog_multichoice_material = 2131558518;
			
			public const int select_dialog_singlechoice_material = 2131558519;
			
			public const int sensor_item = 2131558520;
			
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
			
			public const int sidebar_tabs = 2131558531;
			
			public const int slice_seekbar = 2131558532;
			
			public const int statusbar = 2131558533;
			
			public const int support_simple_spinner_dropdown_item = 2131558534;
			
			public const int toast = 2131558535;
			
			public const int topbar_item = 2131558536;
			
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
			
			public const int array_data = 2131689472;
			
			public const int click = 2131689473;
			
			public const int matrix_data = 2131689474;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
	}
}
#pragma warning restore 1591
