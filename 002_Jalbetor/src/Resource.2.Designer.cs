#pragma warning disable 1591

namespace Jalbetor {
	
	
	/// <summary>
	///  Górny poziom klasy zasobu.
	/// </summary>
	public partial class Resource {
		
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
			
			public const int character_counter_content_description = 2131755221;
			
			public const int character_counter_pattern = 2131755222;
			
			public const int Confirm_DeleteBscan = 2131755052;
			
			public const int Confirm_DeleteMap = 2131755053;
			
			public const int Confirm_DeleteMapItem = 2131755054;
			
			public const int Confirm_DeleteMapItems = 2131755055;
			
			public const int Confirm_DeleteReport = 2131755056;
			
			public const int Confirm_DeleteReportImage = 2131755057;
			
			public const int Confirm_NewBscan = 2131755058;
			
			public const int Confirm_NewMap = 2131755059;
			
			public const int Connection_DeviceTitle = 2131755060;
			
			public const int Connection_ParamTitle = 2131755061;
			
			public const int Connection_TypeTitle = 2131755062;
			
			public const int Device_SwitchState = 2131755063;
			
			public const int Dialog_HotSpot_Text = 2131755064;
			
			public const int Dialog_RuntimeNotSaved_Text = 2131755065;
			
			public const int Dialog_TestSensors_Text = 2131755066;
			
			public const int Error_Bluetooth_NotAvailable = 2131755067;
			
			public const int Error_Device_ConnectionFailed = 2131755068;
			
			public const int Error_Device_ConnectionLost = 2131755069;
			
			public const int Error_Device_SwitchStateFailed = 2131755070;
			
			public const int Error_Input_BadNaming = 2131755071;
			
			public const int Error_Input_ItemExist = 2131755072;
			
			public const int Error_Input_Required = 2131755073;
			
			public const int Error_License_WrongLength = 2131755074;
			
			public const int Error_Permission = 2131755075;
			
			public const int Error_Value_Exceeded = 2131755076;
			
			public const int Error_Value_Incorrect = 2131755077;
			
			public const int expand_button_title = 2131755223;
			
			public const int fab_transformation_scrim_behavior = 2131755224;
			
			public const int fab_transformation_sheet_behavior = 2131755225;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131755226;
			
			public const int Intent_ReportShare_EmailText = 2131755078;
			
			public const int Intent_ReportShare_EmailTitle = 2131755079;
			
			public const int Intent_ReportShare_Title = 2131755080;
			
			public const int Keyboard_LicenseKey_Title = 2131755081;
			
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
			
			public const int Mode_Ascan = 2131755131;
			
			public const int Mode_Bscan = 2131755132;
			
			public const int Mode_Crack = 2131755133;
			
			public const int Mode_Map = 2131755134;
			
			public const int Mode_Setup = 2131755135;
			
			public const int mtrl_chip_close_icon_content_description = 2131755227;
			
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
			
			public const int Pref_AppLanguage_Title = 2131755146;
			
			public const int Pref_AppLayout_Title = 2131755147;
			
			public const int Pref_MeasureUnit_Title = 2131755148;
			
			public const int Pref_Sound_Title = 2131755149;
			
			public const int Pref_Version_Title = 2131755150;
			
			public const int search_menu_title = 2131755233;
			
			public const int status_bar_notification_info_overflow = 2131755234;
			
			public const int summary_collapsed_preference_list = 2131755235;
			
			public const int SystemSettings_DeviceAmplification = 2131755151;
			
			public const int SystemSettings_DeviceLed = 2131755152;
			
			public const int SystemSettings_DeviceSound = 2131755153;
			
			public const int SystemSettings_VectorLength = 2131755154;
			
			public const int Time_us = 2131755155;
			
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
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
