#pragma warning disable 1591

namespace SurgeonApp.Droid {
	
	
	/// <summary>
	///  Auto-generated code behind for the resource file.
	/// </summary>
	public partial class Resource {
		
		public partial class Id {
			
			public const int ALT = 2131492937;
			
			public const int CTRL = 2131492938;
			
			public const int CloseButton = 2131493167;
			
			public const int CreateAccountButton = 2131493071;
			
			public const int FUNCTION = 2131492939;
			
			public const int META = 2131492940;
			
			public const int SHIFT = 2131492941;
			
			public const int SYM = 2131492942;
			
			public const int SignInButton = 2131493070;
			
			public const int account_details_button = 2131493210;
			
			public const int account_details_title = 2131493208;
			
			public const int account_details_value = 2131493209;
			
			public const int action0 = 2131493285;
			
			public const int action_bar = 2131493015;
			
			public const int action_bar_activity_content = 2131492865;
			
			public const int action_bar_container = 2131493014;
			
			public const int action_bar_root = 2131493010;
			
			public const int action_bar_spinner = 2131492866;
			
			public const int action_bar_subtitle = 2131492982;
			
			public const int action_bar_title = 2131492981;
			
			public const int action_clear = 2131493332;
			
			public const int action_contact = 2131493335;
			
			public const int action_container = 2131493282;
			
			public const int action_context_bar = 2131493016;
			
			public const int action_delete = 2131493331;
			
			public const int action_divider = 2131493289;
			
			public const int action_download = 2131493330;
			
			public const int action_filter = 2131493329;
			
			public const int action_image = 2131493283;
			
			public const int action_menu_divider = 2131492867;
			
			public const int action_menu_presenter = 2131492868;
			
			public const int action_mode_bar = 2131493012;
			
			public const int action_mode_bar_stub = 2131493011;
			
			public const int action_mode_close_button = 2131492983;
			
			public const int action_search = 2131493347;
			
			public const int action_settings = 2131493334;
			
			public const int action_share = 2131493333;
			
			public const int action_text = 2131493284;
			
			public const int actions = 2131493298;
			
			public const int activity_chooser_view_content = 2131492984;
			
			public const int activity_main_layout = 2131493053;
			
			public const int add = 2131492926;
			
			public const int adjust_height = 2131492908;
			
			public const int adjust_width = 2131492909;
			
			public const int alertTitle = 2131493003;
			
			public const int all = 2131492968;
			
			public const int always = 2131492943;
			
			public const int app_bar = 2131493032;
			
			public const int app_version_title = 2131493230;
			
			public const int app_version_value = 2131493231;
			
			public const int appbar = 2131493199;
			
			public const int assetItemList_productImage = 2131493124;
			
			public const int asset_button = 2131493272;
			
			public const int asset_button_container = 2131493271;
			
			public const int asset_detail_background_image = 2131493062;
			
			public const int asset_detail_caption = 2131493147;
			
			public const int asset_detail_date = 2131493139;
			
			public const int asset_detail_date_label = 2131493138;
			
			public const int asset_detail_date_layout = 2131493137;
			
			public const int asset_detail_duration = 2131493136;
			
			public const int asset_detail_duration_label = 2131493135;
			
			public const int asset_detail_duration_layout = 2131493134;
			
			public const int asset_detail_file_size = 2131493145;
			
			public const int asset_detail_file_size_label = 2131493144;
			
			public const int asset_detail_file_size_layout = 2131493143;
			
			public const int asset_detail_image = 2131493153;
			
			public const int asset_detail_image_background = 2131493154;
			
			public const int asset_detail_made_possible_by = 2131493149;
			
			public const int asset_detail_menu_item_add_to_favorites = 2131493314;
			
			public const int asset_detail_menu_item_clear = 2131493318;
			
			public const int asset_detail_menu_item_delete = 2131493317;
			
			public const int asset_detail_menu_item_download = 2131493316;
			
			public const int asset_detail_menu_item_remove_from_favorites = 2131493315;
			
			public const int asset_detail_menu_item_share = 2131493313;
			
			public const int asset_detail_pdf_image = 2131493063;
			
			public const int asset_detail_pdf_loading_progress_bar = 2131493066;
			
			public const int asset_detail_play_or_view_button_image = 2131493064;
			
			public const int asset_detail_presenter = 2131493142;
			
			public const int asset_detail_presenter_label = 2131493141;
			
			public const int asset_detail_presenter_layout = 2131493140;
			
			public const int asset_detail_read_more = 2131493148;
			
			public const int asset_detail_related_items_title = 2131493151;
			
			public const int asset_detail_sos = 2131493150;
			
			public const int asset_detail_title = 2131493146;
			
			public const int asset_detail_version = 2131493156;
			
			public const int asset_detail_version_label = 2131493155;
			
			public const int asset_detail_video_layout = 2131493061;
			
			public const int asset_list = 2131493200;
			
			public const int asset_list_error = 2131493123;
			
			public const int asset_list_popup_menu_sort = 2131493319;
			
			public const int asset_popup_menu_add_to_favorites = 2131493320;
			
			public const int asset_popup_menu_delete = 2131493327;
			
			public const int asset_popup_menu_download = 2131493321;
			
			public const int asset_popup_menu_remove_from_favorites = 2131493326;
			
			public const int asset_popup_menu_share = 2131493322;
			
			public const int assets_container = 2131493031;
			
			public const int async = 2131492972;
			
			public const int auto = 2131492914;
			
			public const int beginning = 2131492934;
			
			public const int blocking = 2131492973;
			
			public const int bottom = 2131492948;
			
			public const int browse_specialty_list = 2131493162;
			
			public const int btn_login = 2131493051;
			
			public const int buttonLayout = 2131493166;
			
			public const int buttonPanel = 2131492990;
			
			public const int button_add_response = 2131493257;
			
			public const int button_attachment = 2131493252;
			
			public const int button_login = 2131493261;
			
			public const int button_refresh = 2131493258;
			
			public const int button_send = 2131493253;
			
			public const int button_update = 2131493265;
			
			public const int cancel_action = 2131493286;
			
			public const int center = 2131492955;
			
			public const int center_horizontal = 2131492956;
			
			public const int center_vertical = 2131492957;
			
			public const int checkbox = 2131493006;
			
			public const int chronometer = 2131493294;
			
			public const int clear_all_recent_searches = 2131493197;
			
			public const int clear_input = 2131493302;
			
			public const int clip_horizontal = 2131492964;
			
			public const int clip_vertical = 2131492965;
			
			public const int collapseActionView = 2131492944;
			
			public const int collectionProgressBar = 2131493083;
			
			public const int collectionRecyclerView = 2131493084;
			
			public const int collection_container = 2131493030;
			
			public const int collection_image = 2131493077;
			
			public const int collection_list = 2131493201;
			
			public const int collection_list_header = 2131493202;
			
			public const int collection_list_header_title = 2131493203;
			
			public const int collection_list_header_view_all = 2131493204;
			
			public const int collection_title = 2131493078;
			
			public const int contact_button = 2131493228;
			
			public const int contact_title = 2131493226;
			
			public const int contact_value = 2131493227;
			
			public const int container = 2131493087;
			
			public const int content = 2131493036;
			
			public const int contentPanel = 2131492993;
			
			public const int content_layout = 2131493079;
			
			public const int content_update_button = 2131493223;
			
			public const int content_update_section = 2131493219;
			
			public const int content_update_text = 2131493305;
			
			public const int content_update_title = 2131493221;
			
			public const int content_update_value = 2131493222;
			
			public const int coordinator = 2131493088;
			
			public const int coordinatorLayout = 2131493054;
			
			public const int custom = 2131493000;
			
			public const int customPanel = 2131492999;
			
			public const int dark = 2131492915;
			
			public const int date = 2131493274;
			
			public const int day = 2131493106;
			
			public const int decor_content_parent = 2131493013;
			
			public const int default_activity_button = 2131492987;
			
			public const int delete = 2131493304;
			
			public const int design_bottom_sheet = 2131493090;
			
			public const int design_menu_item_action_area = 2131493097;
			
			public const int design_menu_item_action_area_stub = 2131493096;
			
			public const int design_menu_item_text = 2131493095;
			
			public const int design_navigation_view = 2131493094;
			
			public const int disableHome = 2131492920;
			
			public const int discover_latest_technique_guides_header_view_all = 2131493182;
			
			public const int discover_patient_education_animation_header_view_all = 2131493184;
			
			public const int discover_updatedVideoslist_header_view_all = 2131493180;
			
			public const int discover_whats_new_list_header_view_all = 2131493174;
			
			public const int dismiss_message_button = 2131493170;
			
			public const int dividerView = 2131493133;
			
			public const int download_progress_bar = 2131493074;
			
			public const int download_progress_bar_container = 2131493073;
			
			public const int download_status = 2131493276;
			
			public const int downloaded_asset_list_loading_progress_bar = 2131493122;
			
			public const int downloadslist = 2131493186;
			
			public const int duration = 2131493100;
			
			public const int edit_account_icon_image = 2131493207;
			
			public const int edit_account_section = 2131493206;
			
			public const int edit_query = 2131493017;
			
			public const int email_login_form = 2131493046;
			
			public const int end = 2131492935;
			
			public const int end_padder = 2131493300;
			
			public const int enterAlways = 2131492950;
			
			public const int enterAlwaysCollapsed = 2131492951;
			
			public const int exitUntilCollapsed = 2131492952;
			
			public const int exo_artwork = 2131492893;
			
			public const int exo_content_frame = 2131492894;
			
			public const int exo_controller_placeholder = 2131492895;
			
			public const int exo_duration = 2131492896;
			
			public const int exo_ffwd = 2131492897;
			
			public const int exo_next = 2131492898;
			
			public const int exo_overlay = 2131492899;
			
			public const int exo_pause = 2131492900;
			
			public const int exo_play = 2131492901;
			
			public const int exo_position = 2131492902;
			
			public const int exo_prev = 2131492903;
			
			public const int exo_progress = 2131492904;
			
			public const int exo_rew = 2131492905;
			
			public const int exo_shutter = 2131492906;
			
			public const int exo_subtitles = 2131492907;
			
			public const int expand_activities_button = 2131492985;
			
			public const int expanded_menu = 2131493005;
			
			public const int fab = 2131493038;
			
			public const int favoriteImageButton = 2131493119;
			
			public const int featured_content = 2131493114;
			
			public const int featured_day = 2131493112;
			
			public const int featured_duration = 2131493110;
			
			public const int featured_feature = 2131493107;
			
			public const int featured_image = 2131493108;
			
			public const int featured_item_count = 2131493109;
			
			public const int featured_month = 2131493111;
			
			public const int featured_title = 2131493113;
			
			public const int file_size = 2131493275;
			
			public const int fill = 2131492966;
			
			public const int fill_horizontal = 2131492967;
			
			public const int fill_vertical = 2131492958;
			
			public const int filter_list_activity_view = 2131493127;
			
			public const int filter_list_button_separator = 2131493126;
			
			public const int filter_list_check_box = 2131493130;
			
			public const int filter_list_ok_button = 2131493128;
			
			public const int filter_list_recycler_view = 2131493125;
			
			public const int filter_list_text_view = 2131493129;
			
			public const int fit = 2131492976;
			
			public const int @fixed = 2131492970;
			
			public const int fixed_height = 2131492977;
			
			public const int fixed_width = 2131492978;
			
			public const int forever = 2131492974;
			
			public const int fragmentContainer = 2131493067;
			
			public const int ghost_view = 2131492874;
			
			public const int group_feature = 2131493336;
			
			public const int group_other = 2131493340;
			
			public const int grouped_recycler_view_list = 2131493244;
			
			public const int header_layout = 2131493240;
			
			public const int header_subtitle = 2131493243;
			
			public const int header_title = 2131493241;
			
			public const int header_view_all = 2131493242;
			
			public const int home = 2131492869;
			
			public const int homeAsUp = 2131492921;
			
			public const int ic_add_alert_image = 2131493233;
			
			public const int ic_email_image = 2131493225;
			
			public const int ic_hd_image = 2131493215;
			
			public const int ic_info_image = 2131493229;
			
			public const int ic_refresh_image = 2131493220;
			
			public const int icon = 2131492989;
			
			public const int icon_group = 2131493299;
			
			public const int icon_only = 2131492911;
			
			public const int ifRoom = 2131492945;
			
			public const int image = 2131492986;
			
			public const int imageButtonExitFullscreen = 2131493075;
			
			public const int imageButtonFullscreen = 2131493076;
			
			public const int imageView = 2131493280;
			
			public const int image_frame = 2131493117;
			
			public const int info = 2131493295;
			
			public const int input_email = 2131493048;
			
			public const int input_message = 2131493250;
			
			public const int input_name = 2131493248;
			
			public const int input_password = 2131493050;
			
			public const int input_subject = 2131493249;
			
			public const int italic = 2131492975;
			
			public const int item_count = 2131493104;
			
			public const int item_touch_helper_previous_elevation = 2131492864;
			
			public const int label_author = 2131493267;
			
			public const int label_date = 2131493268;
			
			public const int label_last_updated = 2131493255;
			
			public const int label_message = 2131493245;
			
			public const int label_text = 2131493269;
			
			public const int label_title = 2131493263;
			
			public const int label_version = 2131493264;
			
			public const int largeLabel = 2131493086;
			
			public const int latestTechniqueGuidesList = 2131493183;
			
			public const int layoutHolder = 2131493072;
			
			public const int left = 2131492959;
			
			public const int light = 2131492916;
			
			public const int line1 = 2131492887;
			
			public const int line2 = 2131493303;
			
			public const int line3 = 2131492888;
			
			public const int link_signup = 2131493052;
			
			public const int listMode = 2131492917;
			
			public const int list_attachments = 2131493270;
			
			public const int list_feedback_messages = 2131493259;
			
			public const int list_header = 2131493080;
			
			public const int list_header_subtitle = 2131493279;
			
			public const int list_header_title = 2131493081;
			
			public const int list_header_view_all = 2131493082;
			
			public const int list_item = 2131492988;
			
			public const int loacalSaveImageButton = 2131493120;
			
			public const int log_out_icon_image = 2131493212;
			
			public const int login_form = 2131493045;
			
			public const int login_layout = 2131493044;
			
			public const int logout_account_section = 2131493211;
			
			public const int logout_button = 2131493213;
			
			public const int main_appbar = 2131493187;
			
			public const int main_backdrop = 2131493189;
			
			public const int main_collapsing = 2131493188;
			
			public const int main_toolbar = 2131493190;
			
			public const int mainContainer = 2131493055;
			
			public const int main_content = 2131493198;
			
			public const int masked = 2131493312;
			
			public const int media_actions = 2131493288;
			
			public const int media_view_frame = 2131493057;
			
			public const int menu_delete = 2131493324;
			
			public const int menu_download = 2131493323;
			
			public const int menu_search = 2131493346;
			
			public const int menu_settings = 2131493328;
			
			public const int menu_share = 2131493325;
			
			public const int message = 2131493099;
			
			public const int message_group = 2131493168;
			
			public const int message_text_view = 2131493169;
			
			public const int middle = 2131492936;
			
			public const int mini = 2131492969;
			
			public const int month = 2131493105;
			
			public const int more_filter_list_sub_text_view = 2131493132;
			
			public const int more_filter_list_text_view = 2131493131;
			
			public const int multiply = 2131492927;
			
			public const int nav_background_feature_update = 2131493344;
			
			public const int nav_background_update = 2131493343;
			
			public const int nav_browse = 2131493338;
			
			public const int nav_discover = 2131493337;
			
			public const int nav_download = 2131493339;
			
			public const int nav_layout_test = 2131493345;
			
			public const int nav_settings = 2131493341;
			
			public const int nav_user_check = 2131493342;
			
			public const int navigation_header_container = 2131493093;
			
			public const int navigation_view = 2131493056;
			
			public const int never = 2131492946;
			
			public const int no_results_text_view = 2131493163;
			
			public const int no_results_text_view2 = 2131493205;
			
			public const int none = 2131492910;
			
			public const int normal = 2131492918;
			
			public const int notification_background = 2131493297;
			
			public const int notification_main_column = 2131493291;
			
			public const int notification_main_column_container = 2131493290;
			
			public const int parallax = 2131492962;
			
			public const int parentPanel = 2131492992;
			
			public const int parent_matrix = 2131492875;
			
			public const int password_input_layout = 2131493049;
			
			public const int patienEducationAnimationList = 2131493185;
			
			public const int pin = 2131492963;
			
			public const int placeholder = 2131493160;
			
			public const int placeholder3 = 2131493118;
			
			public const int placeholder_button = 2131493278;
			
			public const int presenter = 2131493101;
			
			public const int privacy_button = 2131493235;
			
			public const int privacy_legalTextView = 2131493194;
			
			public const int privacy_titleTextView = 2131493191;
			
			public const int privacy_toggleButton = 2131493193;
			
			public const int privacy_toggleButtonTextView = 2131493192;
			
			public const int progressBar1 = 2131493043;
			
			public const int progress_circular = 2131492870;
			
			public const int progress_horizontal = 2131492871;
			
			public const int quickLinkSectionTitle = 2131493172;
			
			public const int radio = 2131493008;
			
			public const int read_more = 2131493037;
			
			public const int recent_searches_label = 2131493196;
			
			public const int recent_searches_layout = 2131493195;
			
			public const int recyclerView = 2131493164;
			
			public const int relatedAssetsRecyclerView = 2131493152;
			
			public const int resetPasswordButton = 2131493042;
			
			public const int resetPasswordScrollView = 2131493039;
			
			public const int resetPasswordWebView = 2131493040;
			
			public const int resource_type = 2131493273;
			
			public const int restricted_content_layout = 2131493171;
			
			public const int revision_date = 2131493035;
			
			public const int right = 2131492960;
			
			public const int right_icon = 2131493296;
			
			public const int right_side = 2131493292;
			
			public const int root = 2131493068;
			
			public const int salesResourceList = 2131493173;
			
			public const int sales_section_image = 2131493102;
			
			public const int save_image_matrix = 2131492876;
			
			public const int save_non_transition_alpha = 2131492877;
			
			public const int save_scale_type = 2131492878;
			
			public const int screen = 2131492928;
			
			public const int scroll = 2131492953;
			
			public const int scrollIndicatorDown = 2131492998;
			
			public const int scrollIndicatorUp = 2131492994;
			
			public const int scrollView = 2131492995;
			
			public const int scrollable = 2131492971;
			
			public const int search_badge = 2131493019;
			
			public const int search_bar = 2131493018;
			
			public const int search_button = 2131493020;
			
			public const int search_close_btn = 2131493025;
			
			public const int search_edit_frame = 2131493021;
			
			public const int search_go_btn = 2131493027;
			
			public const int search_input = 2131493301;
			
			public const int search_mag_icon = 2131493022;
			
			public const int search_plate = 2131493023;
			
			public const int search_src_text = 2131493024;
			
			public const int search_voice_btn = 2131493028;
			
			public const int section_title = 2131493103;
			
			public const int select_dialog_listview = 2131493029;
			
			public const int settings_contact_section = 2131493224;
			
			public const int settings_privacy_section = 2131493232;
			
			public const int settings_privacy_section_title = 2131493234;
			
			public const int shareImageButton = 2131493121;
			
			public const int shortcut = 2131493007;
			
			public const int showCustom = 2131492922;
			
			public const int showHome = 2131492923;
			
			public const int showTitle = 2131492924;
			
			public const int shutter = 2131493158;
			
			public const int smallLabel = 2131493085;
			
			public const int snackbar_action = 2131493092;
			
			public const int snackbar_text = 2131493091;
			
			public const int snap = 2131492954;
			
			public const int sosResearchList = 2131493179;
			
			public const int spacer = 2131492991;
			
			public const int split_action_bar = 2131492872;
			
			public const int src_atop = 2131492929;
			
			public const int src_in = 2131492930;
			
			public const int src_over = 2131492931;
			
			public const int standard = 2131492912;
			
			public const int start = 2131492961;
			
			public const int status_bar_latest_event_content = 2131493287;
			
			public const int submenuarrow = 2131493009;
			
			public const int submit_area = 2131493026;
			
			public const int subtitles = 2131493159;
			
			public const int surface_view = 2131492979;
			
			public const int tabMode = 2131492919;
			
			public const int tag_transition_group = 2131492889;
			
			public const int taxa_edit_text = 2131493306;
			
			public const int taxa_recyclerView = 2131493236;
			
			public const int taxon_group_tabLayout = 2131493237;
			
			public const int taxon_group_viewpager = 2131493238;
			
			public const int taxon_menu_recyclerView = 2131493239;
			
			public const int terms_conditions_layout = 2131493307;
			
			public const int text = 2131492890;
			
			public const int text2 = 2131492891;
			
			public const int textSpacerNoButtons = 2131492997;
			
			public const int textSpacerNoTitle = 2131492996;
			
			public const int textViewEmail = 2131493281;
			
			public const int textViewTermsConditions = 2131493308;
			
			public const int textViewWelcome = 2131493161;
			
			public const int text_headline = 2131493260;
			
			public const int text_input_password_toggle = 2131493098;
			
			public const int text_only_text_view = 2131493309;
			
			public const int textinput_counter = 2131492884;
			
			public const int textinput_error = 2131492885;
			
			public const int texture_view = 2131492980;
			
			public const int time = 2131493293;
			
			public const int title = 2131492892;
			
			public const int titleDividerNoCustom = 2131493004;
			
			public const int title_template = 2131493002;
			
			public const int toolbar = 2131493034;
			
			public const int toolbar_layout = 2131493033;
			
			public const int toolbar_title = 2131493310;
			
			public const int top = 2131492949;
			
			public const int topPanel = 2131493001;
			
			public const int touch_outside = 2131493089;
			
			public const int transition_current_scene = 2131492879;
			
			public const int transition_layout_save = 2131492880;
			
			public const int transition_position = 2131492881;
			
			public const int transition_scene_layoutid_cache = 2131492882;
			
			public const int transition_transform = 2131492883;
			
			public const int unauthorized_summary = 2131493069;
			
			public const int uniform = 2131492932;
			
			public const int up = 2131492873;
			
			public const int updatedVideoslist = 2131493181;
			
			public const int useLogo = 2131492925;
			
			public const int usernameOrEmail = 2131493041;
			
			public const int username_input_layout = 2131493047;
			
			public const int video_frame = 2131493157;
			
			public const int video_image_placeholder = 2131493060;
			
			public const int video_player_popupmenu_anchor_view = 2131493059;
			
			public const int video_player_view = 2131493058;
			
			public const int video_quality_button = 2131493218;
			
			public const int video_quality_section = 2131493214;
			
			public const int video_quality_title = 2131493216;
			
			public const int video_quality_value = 2131493217;
			
			public const int video_view_progress_bar = 2131493065;
			
			public const int view_header = 2131493262;
			
			public const int view_more = 2131493277;
			
			public const int view_offset_helper = 2131492886;
			
			public const int view_report = 2131493116;
			
			public const int visible = 2131493311;
			
			public const int webView = 2131493165;
			
			public const int web_update_details = 2131493266;
			
			public const int whatsNewlist = 2131493175;
			
			public const int whats_new_in_sos = 2131493115;
			
			public const int whats_new_in_sos_layout = 2131493178;
			
			public const int wide = 2131492913;
			
			public const int withText = 2131492947;
			
			public const int wpsata_content_layout = 2131493176;
			
			public const int wpsatalist = 2131493177;
			
			public const int wrap_content = 2131492933;
			
			public const int wrapper_attachments = 2131493251;
			
			public const int wrapper_feedback = 2131493247;
			
			public const int wrapper_feedback_scroll = 2131493246;
			
			public const int wrapper_messages = 2131493254;
			
			public const int wrapper_messages_buttons = 2131493256;
			
			public const int Action_Add_To_Favorites = 2131493348;
			
			public const int action_filters = 2131493349;
			
			public const int Action_Remove_Downloaded_File = 2131493350;
			
			public const int Action_Remove_From_Favorites = 2131493351;
			
			public const int activity_view = 2131493352;
			
			public const int AlertMessage = 2131493353;
			
			public const int animateToItem = 2131493354;
			
			public const int app_bar_layout = 2131493355;
			
			public const int appMenuFilter = 2131493356;
			
			public const int asset_list_item_duration = 2131493357;
			
			public const int asset_list_item_imageview = 2131493358;
			
			public const int asset_list_item_presenter = 2131493359;
			
			public const int asset_list_item_title = 2131493360;
			
			public const int asset_recycler_view = 2131493361;
			
			public const int assetListProgressbar = 2131493362;
			
			public const int assetListRecyclerView = 2131493363;
			
			public const int assetListTextView = 2131493364;
			
			public const int assetMenu = 2131493365;
			
			public const int assetMenuClear = 2131493366;
			
			public const int assetMenuDelete = 2131493367;
			
			public const int assetMenuDownload = 2131493368;
			
			public const int assetMenuFavorite = 2131493369;
			
			public const int assetMenuShare = 2131493370;
			
			public const int assetMenuUnfavorite = 2131493371;
			
			public const int button1 = 2131493372;
			
			public const int captionTextView = 2131493373;
			
			public const int ClearStatusAction = 2131493374;
			
			public const int Closed = 2131493375;
			
			public const int collection_asset_count = 2131493376;
			
			public const int collection_header_label = 2131493377;
			
			public const int collection_header_layout = 2131493378;
			
			public const int collection_header_subtitle = 2131493379;
			
			public const int collection_header_title = 2131493380;
			
			public const int collection_title_textView = 2131493381;
			
			public const int collection_view_all_textView = 2131493382;
			
			public const int collectionListRecyclerView = 2131493383;
			
			public const int consent_webview = 2131493384;
			
			public const int content_frame = 2131493385;
			
			public const int contentUpdate_textview = 2131493386;
			
			public const int createAccount = 2131493387;
			
			public const int dateLabel = 2131493388;
			
			public const int DateTextView = 2131493389;
			
			public const int dateTextView = 2131493390;
			
			public const int day_text = 2131493391;
			
			public const int delete_image = 2131493392;
			
			public const int DeleteAction = 2131493393;
			
			public const int discover_featured = 2131493394;
			
			public const int discover_featured_image_view = 2131493395;
			
			public const int discover_featured_text_content = 2131493396;
			
			public const int discover_featured_text_day = 2131493397;
			
			public const int discover_featured_text_duration = 2131493398;
			
			public const int discover_featured_text_item_count = 2131493399;
			
			public const int discover_featured_text_month = 2131493400;
			
			public const int discover_featured_text_title = 2131493401;
			
			public const int DownloadAction = 2131493402;
			
			public const int downloaded_asset_list_favorite_button = 2131493403;
			
			public const int downloaded_asset_list_localSave_button = 2131493404;
			
			public const int downloaded_asset_list_share_button = 2131493405;
			
			public const int downloadProgress = 2131493406;
			
			public const int DownloadProgressContainer = 2131493407;
			
			public const int downloadProgressContainer = 2131493408;
			
			public const int DownloadStatusTextView = 2131493409;
			
			public const int drawer_layout = 2131493410;
			
			public const int duration_text = 2131493411;
			
			public const int durationLabel = 2131493412;
			
			public const int durationLayout = 2131493413;
			
			public const int DurationTextView = 2131493414;
			
			public const int durationTextView = 2131493415;
			
			public const int error_asset_list_item_error_search_again = 2131493416;
			
			public const int fileSizeLabel = 2131493417;
			
			public const int fileSizeLayout = 2131493418;
			
			public const int FileSizeTextView = 2131493419;
			
			public const int fileSizeTextView = 2131493420;
			
			public const int filter_list = 2131493421;
			
			public const int filter_text_item_subtext_view = 2131493422;
			
			public const int filter_text_item_text_view = 2131493423;
			
			public const int forgot_password_input_field = 2131493424;
			
			public const int forgot_password_progress_bar = 2131493425;
			
			public const int forgot_password_reset_button = 2131493426;
			
			public const int forgot_password_scroll_view = 2131493427;
			
			public const int forgot_password_text_web_view = 2131493428;
			
			public const int forgotPassword = 2131493429;
			
			public const int fragment_activity_list_progress = 2131493430;
			
			public const int fragment_discover_message = 2131493431;
			
			public const int fragment_discover_sales_content = 2131493432;
			
			public const int fragment_discover_sales_resources_grid = 2131493433;
			
			public const int fragment_discover_sales_resources_text = 2131493434;
			
			public const int fragment_discover_section_patient_education_recycle_view = 2131493435;
			
			public const int fragment_discover_section_patient_education_view_all = 2131493436;
			
			public const int fragment_discover_section_recent_recycle_view = 2131493437;
			
			public const int fragment_discover_section_recent_view_all = 2131493438;
			
			public const int fragment_discover_section_sos_content = 2131493439;
			
			public const int fragment_discover_section_sos_recycle_view = 2131493440;
			
			public const int fragment_discover_section_technique_guide_recycle_view = 2131493441;
			
			public const int fragment_discover_section_technique_guide_view_all = 2131493442;
			
			public const int fragment_discover_section_video_recycle_view = 2131493443;
			
			public const int fragment_discover_section_video_view_all = 2131493444;
			
			public const int fragment_discover_section_wpsata_content = 2131493445;
			
			public const int fragment_discover_section_wpsata_recycle_view = 2131493446;
			
			public const int fragment_settings_account_details = 2131493447;
			
			public const int fragment_settings_app_version = 2131493448;
			
			public const int fragment_settings_button_logout = 2131493449;
			
			public const int fragment_settings_click_account_details = 2131493450;
			
			public const int fragment_settings_click_contact = 2131493451;
			
			public const int fragment_settings_click_privacy = 2131493452;
			
			public const int fragment_settings_click_update_content = 2131493453;
			
			public const int fragment_settings_click_video_quality = 2131493454;
			
			public const int fragment_settings_contact = 2131493455;
			
			public const int fragment_settings_content_update = 2131493456;
			
			public const int fragment_settings_video_quality = 2131493457;
			
			public const int fragment_taxon_group_tabs = 2131493458;
			
			public const int fragment_taxon_group_view_pager = 2131493459;
			
			public const int fragment_taxonGroup_recyclerview = 2131493460;
			
			public const int fragmentTitle_ClearAllButton = 2131493461;
			
			public const int frameLayout = 2131493462;
			
			public const int grouped_asset_header_subTitle = 2131493463;
			
			public const int grouped_asset_header_title = 2131493464;
			
			public const int grouped_asset_header_view_all = 2131493465;
			
			public const int header_text = 2131493466;
			
			public const int home_toolbar = 2131493467;
			
			public const int imageView_thumbnail = 2131493468;
			
			public const int item_count_text = 2131493469;
			
			public const int item_text_view = 2131493470;
			
			public const int itemDetails1 = 2131493471;
			
			public const int left_fragment = 2131493472;
			
			public const int list_item_line1 = 2131493473;
			
			public const int list_progress_bar = 2131493474;
			
			public const int loading_indicator = 2131493475;
			
			public const int loginWhiteBg = 2131493476;
			
			public const int madePossibleByTextView = 2131493477;
			
			public const int menu_action_delete = 2131493393;
			
			public const int menu_action_download = 2131493402;
			
			public const int menu_action_retry = 2131493480;
			
			public const int menu_action_share = 2131493538;
			
			public const int menu_close = 2131493482;
			
			public const int menu_filter = 2131493483;
			
			public const int menuButtonFrame = 2131493484;
			
			public const int menuFilter = 2131493485;
			
			public const int month_text = 2131493486;
			
			public const int nav_browse_specialties = 2131493487;
			
			public const int nav_check_user_info = 2131493488;
			
			public const int nav_downloads = 2131493489;
			
			public const int nav_refresh_data = 2131493490;
			
			public const int nav_search = 2131493491;
			
			public const int nav_update = 2131493492;
			
			public const int nav_View = 2131493493;
			
			public const int no_results_text = 2131493494;
			
			public const int okButton = 2131493495;
			
			public const int parentView = 2131493496;
			
			public const int passwordTextInputLayout = 2131493497;
			
			public const int pdfImageView = 2131493498;
			
			public const int placeholderImageView = 2131493499;
			
			public const int playImageView = 2131493500;
			
			public const int presenterLabel = 2131493501;
			
			public const int presenterLayout = 2131493502;
			
			public const int presenterTextView = 2131493503;
			
			public const int progress_bar = 2131493504;
			
			public const int progressBar = 2131493505;
			
			public const int progressBar_loading = 2131493506;
			
			public const int progressBarWeb = 2131493507;
			
			public const int readMoreButton = 2131493508;
			
			public const int recyclerView_list = 2131493509;
			
			public const int related_items_recycler = 2131493510;
			
			public const int relatedItemsTitleTextView = 2131493511;
			
			public const int relativeLayout_content = 2131493512;
			
			public const int resource_list_item_menu_cancel = 2131493513;
			
			public const int resource_list_item_menu_download = 2131493402;
			
			public const int resource_list_item_menu_remove = 2131493393;
			
			public const int resource_list_item_menu_share = 2131493538;
			
			public const int revisionDateLayout = 2131493517;
			
			public const int right_fragment = 2131493518;
			
			public const int root_view = 2131493519;
			
			public const int searchView_general = 2131493520;
			
			public const int share_book_menu_share = 2131493538;
			
			public const int share_download_book_menu_download = 2131493402;
			
			public const int share_download_book_menu_remove = 2131493393;
			
			public const int share_download_book_menu_retry = 2131493524;
			
			public const int signIn = 2131493525;
			
			public const int sosTextView = 2131493526;
			
			public const int specialtyListContainer = 2131493527;
			
			public const int sub_title_text = 2131493528;
			
			public const int SurgeryListItemViewActionButton = 2131493529;
			
			public const int SurgeryListItemViewActionButtonContainer = 2131493530;
			
			public const int SurgeryListItemViewDateTextView = 2131493531;
			
			public const int SurgeryListItemViewDurationTextView = 2131493532;
			
			public const int SurgeryListItemViewPresenterTextView = 2131493533;
			
			public const int SurgeryListItemViewResourceTypeTextView = 2131493534;
			
			public const int SurgeryListItemViewSizeTextView = 2131493535;
			
			public const int SurgeryListItemViewThumbnailImageView = 2131493536;
			
			public const int SurgeryListItemViewTitleTextView = 2131493537;
			
			public const int SurgeryMenuActionShare = 2131493538;
			
			public const int taxaList = 2131493539;
			
			public const int textInputLayout1 = 2131493540;
			
			public const int textView_CollectionTitle = 2131493541;
			
			public const int textView_content = 2131493542;
			
			public const int textView_readMore = 2131493543;
			
			public const int textView_revisionDate = 2131493544;
			
			public const int textView_title = 2131493545;
			
			public const int textView_viewAll = 2131493546;
			
			public const int title_text = 2131493547;
			
			public const int TitleTextView = 2131493548;
			
			public const int titleTextView = 2131493549;
			
			public const int txtEmail = 2131493550;
			
			public const int txtPassword = 2131493551;
			
			public const int videoView = 2131493552;
			
			public const int view_all_text = 2131493553;
			
			public const int viewAllTextView = 2131493554;
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Integer {
			
			public const int abc_config_activityDefaultDur = 2131296257;
			
			public const int abc_config_activityShortDur = 2131296258;
			
			public const int app_bar_elevation_anim_duration = 2131296262;
			
			public const int bottom_sheet_slide_duration = 2131296263;
			
			public const int cancel_button_image_alpha = 2131296259;
			
			public const int config_tooltipAnimTime = 2131296260;
			
			public const int design_snackbar_text_max_lines = 2131296261;
			
			public const int google_play_services_version = 2131296256;
			
			public const int hide_password_duration = 2131296264;
			
			public const int show_password_duration = 2131296265;
			
			public const int status_bar_notification_info_maxnum = 2131296266;
			
			public const int wpsata_grid_column_count = 2131296267;
			
			public const int wpsata_column_count = 2131296268;
			
			static Integer() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public partial class Layout {
			
			public const int abc_action_bar_title_item = 2130903040;
			
			public const int abc_action_bar_up_container = 2130903041;
			
			public const int abc_action_menu_item_layout = 2130903042;
			
			public const int abc_action_menu_layout = 2130903043;
			
			public const int abc_action_mode_bar = 2130903044;
			
			public const int abc_action_mode_close_item_material = 2130903045;
			
			public const int abc_activity_chooser_view = 2130903046;
			
			public const int abc_activity_chooser_view_list_item = 2130903047;
			
			public const int abc_alert_dialog_button_bar_material = 2130903048;
			
			public const int abc_alert_dialog_material = 2130903049;
			
			public const int abc_alert_dialog_title_material = 2130903050;
			
			public const int abc_dialog_title_material = 2130903051;
			
			public const int abc_expanded_menu_layout = 2130903052;
			
			public const int abc_list_menu_item_checkbox = 2130903053;
			
			public const int abc_list_menu_item_icon = 2130903054;
			
			public const int abc_list_menu_item_layout = 2130903055;
			
			public const int abc_list_menu_item_radio = 2130903056;
			
			public const int abc_popup_menu_header_item_layout = 2130903057;
			
			public const int abc_popup_menu_item_layout = 2130903058;
			
			public const int abc_screen_content_include = 2130903059;
			
			public const int abc_screen_simple = 2130903060;
			
			public const int abc_screen_simple_overlay_action_mode = 2130903061;
			
			public const int abc_screen_toolbar = 2130903062;
			
			public const int abc_search_dropdown_item_icons_2line = 2130903063;
			
			public const int abc_search_view = 2130903064;
			
			public const int abc_select_dialog_material = 2130903065;
			
			public const int activity_collection_detail = 2130903066;
			
			public const int activity_collection_detail2 = 2130903067;
			
			public const int activity_forgot_password = 2130903068;
			
			public const int activity_login = 2130903069;
			
			public const int activity_main = 2130903070;
			
			public const int activity_media = 2130903071;
			
			public const int activity_resource_detail = 2130903072;
			
			public const int activity_search = 2130903073;
			
			public const int activity_unauthorized = 2130903074;
			
			public const int asset_detail_circular_progress = 2130903075;
			
			public const int button_exit_fullscreen = 2130903076;
			
			public const int button_fullscreen = 2130903077;
			
			public const int collection_item = 2130903078;
			
			public const int content_collection_detail = 2130903079;
			
			public const int content_collection_detail_list = 2130903080;
			
			public const int content_collection_list = 2130903081;
			
			public const int design_bottom_navigation_item = 2130903082;
			
			public const int design_bottom_sheet_dialog = 2130903083;
			
			public const int design_layout_snackbar = 2130903084;
			
			public const int design_layout_snackbar_include = 2130903085;
			
			public const int design_layout_tab_icon = 2130903086;
			
			public const int design_layout_tab_text = 2130903087;
			
			public const int design_menu_item_action_area = 2130903088;
			
			public const int design_navigation_item = 2130903089;
			
			public const int design_navigation_item_header = 2130903090;
			
			public const int design_navigation_item_separator = 2130903091;
			
			public const int design_navigation_item_subheader = 2130903092;
			
			public const int design_navigation_menu = 2130903093;
			
			public const int design_navigation_menu_item = 2130903094;
			
			public const int design_text_input_password_icon = 2130903095;
			
			public const int dialog_html_content = 2130903096;
			
			public const int discover_collection = 2130903097;
			
			public const int discover_new_updated_technique_guides = 2130903098;
			
			public const int discover_new_updated_videos = 2130903099;
			
			public const int discover_sales_resource = 2130903100;
			
			public const int discover_updated_document_card = 2130903101;
			
			public const int discover_updated_video_card = 2130903102;
			
			public const int discover_whats_new_document = 2130903103;
			
			public const int discover_whats_new_feature_card = 2130903104;
			
			public const int discover_whats_new_featured_feature_card = 2130903105;
			
			public const int discover_whats_new_in_sos_card = 2130903106;
			
			public const int discover_whats_new_video = 2130903107;
			
			public const int discover_wpsata_feature_card = 2130903108;
			
			public const int downloaded_asset_list_document_item = 2130903109;
			
			public const int downloaded_asset_list_video_item = 2130903110;
			
			public const int error_asset_list = 2130903111;
			
			public const int exo_playback_control_view = 2130903112;
			
			public const int exo_simple_player_view = 2130903113;
			
			public const int filter_list = 2130903114;
			
			public const int filter_list_item = 2130903115;
			
			public const int filter_list_text_item = 2130903116;
			
			public const int fragment_asset_detail = 2130903117;
			
			public const int fragment_asset_detail_document = 2130903118;
			
			public const int fragment_asset_detail_media = 2130903119;
			
			public const int fragment_browse_specialty = 2130903120;
			
			public const int fragment_collection_detail = 2130903121;
			
			public const int fragment_collection_list = 2130903122;
			
			public const int fragment_consent = 2130903123;
			
			public const int fragment_discover = 2130903124;
			
			public const int fragment_downloads = 2130903125;
			
			public const int fragment_favorites = 2130903126;
			
			public const int fragment_grouped_list = 2130903127;
			
			public const int fragment_layout_test = 2130903128;
			
			public const int fragment_privacy = 2130903129;
			
			public const int fragment_search = 2130903130;
			
			public const int fragment_search_results = 2130903131;
			
			public const int fragment_search_results2 = 2130903132;
			
			public const int fragment_search_suggestions = 2130903133;
			
			public const int fragment_settings = 2130903134;
			
			public const int fragment_specialty = 2130903135;
			
			public const int fragment_taxa_list = 2130903136;
			
			public const int fragment_taxon_group = 2130903137;
			
			public const int fragment_taxonGroup_menu = 2130903138;
			
			public const int fragment_video_quality = 2130903139;
			
			public const int group_list = 2130903140;
			
			public const int hockeyapp_activity_expiry_info = 2130903141;
			
			public const int hockeyapp_activity_feedback = 2130903142;
			
			public const int hockeyapp_activity_login = 2130903143;
			
			public const int hockeyapp_activity_update = 2130903144;
			
			public const int hockeyapp_fragment_update = 2130903145;
			
			public const int hockeyapp_view_feedback_message = 2130903146;
			
			public const int include_menu = 2130903147;
			
			public const int include_metadata = 2130903148;
			
			public const int item_view_more = 2130903149;
			
			public const int list_item_collection = 2130903150;
			
			public const int list_item_collection_card = 2130903151;
			
			public const int list_item_collection_detail = 2130903152;
			
			public const int list_item_document = 2130903153;
			
			public const int list_item_header = 2130903154;
			
			public const int list_item_video = 2130903155;
			
			public const int list_with_warning = 2130903156;
			
			public const int lists_with_warning = 2130903157;
			
			public const int nav_header_main = 2130903158;
			
			public const int notification_action = 2130903159;
			
			public const int notification_action_tombstone = 2130903160;
			
			public const int notification_media_action = 2130903161;
			
			public const int notification_media_cancel_action = 2130903162;
			
			public const int notification_template_big_media = 2130903163;
			
			public const int notification_template_big_media_custom = 2130903164;
			
			public const int notification_template_big_media_narrow = 2130903165;
			
			public const int notification_template_big_media_narrow_custom = 2130903166;
			
			public const int notification_template_custom_big = 2130903167;
			
			public const int notification_template_icon_group = 2130903168;
			
			public const int notification_template_lines_media = 2130903169;
			
			public const int notification_template_media = 2130903170;
			
			public const int notification_template_media_custom = 2130903171;
			
			public const int notification_template_part_chronometer = 2130903172;
			
			public const int notification_template_part_time = 2130903173;
			
			public const int search_bar = 2130903174;
			
			public const int search_item = 2130903175;
			
			public const int select_dialog_item_material = 2130903176;
			
			public const int select_dialog_multichoice_material = 2130903177;
			
			public const int select_dialog_singlechoice_material = 2130903178;
			
			public const int sort_action_layout = 2130903179;
			
			public const int splash_screen = 2130903180;
			
			public const int support_simple_spinner_dropdown_item = 2130903181;
			
			public const int taxa = 2130903182;
			
			public const int taxon_group = 2130903183;
			
			public const int terms_conditions = 2130903184;
			
			public const int text_only = 2130903185;
			
			public const int toolbar = 2130903186;
			
			public const int toolbar_search = 2130903187;
			
			public const int toolbar_transparent = 2130903188;
			
			public const int tooltip = 2130903189;
			
			public const int whats_new_asset_list_document = 2130903190;
			
			public const int whats_new_asset_list_media = 2130903191;
			
			public const int activity_age_gate = 2130903192;
			
			public const int activity_asset_group_header = 2130903193;
			
			public const int activity_asset_list_cell = 2130903194;
			
			public const int activity_asset_list_video_cell = 2130903195;
			
			public const int activity_collection_list_row = 2130903196;
			
			public const int activity_content_update = 2130903197;
			
			public const int activity_feature_list_row = 2130903198;
			
			public const int alert_dialog_webview = 2130903199;
			
			public const int AssetDetail = 2130903200;
			
			public const int element_collection_card = 2130903201;
			
			public const int element_filter_text = 2130903202;
			
			public const int element_filter_type = 2130903203;
			
			public const int element_search = 2130903204;
			
			public const int element_view_more = 2130903205;
			
			public const int favorite_item = 2130903206;
			
			public const int FavoritesFragment = 2130903207;
			
			public const int featurelist_newsitem = 2130903208;
			
			public const int featurelist_research = 2130903209;
			
			public const int featurelist_research_tall = 2130903210;
			
			public const int filter_list_fragment = 2130903211;
			
			public const int forgot_password_activity = 2130903212;
			
			public const int fragment_asset_detail_metadata = 2130903213;
			
			public const int fragment_asset_list = 2130903214;
			
			public const int Fragment_BaseDisplayList = 2130903215;
			
			public const int Fragment_CollectionGroupList = 2130903216;
			
			public const int fragment_content_specialty = 2130903217;
			
			public const int fragment_content_temp = 2130903218;
			
			public const int fragment_list2 = 2130903219;
			
			public const int fragment_listassets = 2130903220;
			
			public const int fragment_listsearchassets = 2130903221;
			
			public const int fragment_search_results_w_collections = 2130903222;
			
			public const int fragment_taxongroups = 2130903223;
			
			public const int GroupedAssetListLayout = 2130903224;
			
			public const int HtmlContentDialog = 2130903225;
			
			public const int list_fragment_v2 = 2130903226;
			
			public const int list_item_discover_technique_guide = 2130903227;
			
			public const int list_item_discover_video = 2130903228;
			
			public const int list_item_feature_view = 2130903229;
			
			public const int list_item_sos_feature_view = 2130903230;
			
			public const int list_item_wpsata_feature_view = 2130903231;
			
			public const int MediaController = 2130903232;
			
			public const int ProgressBarLayout = 2130903233;
			
			public const int recyclerview_list_fragment = 2130903234;
			
			public const int row_assetgroup_header = 2130903235;
			
			public const int row_discoverguide = 2130903236;
			
			public const int row_discoversalesresourceguide = 2130903237;
			
			public const int row_sticker = 2130903238;
			
			public const int row_taxa = 2130903239;
			
			public const int row_videosticker = 2130903240;
			
			public const int SettingsFragment = 2130903241;
			
			public const int taxa_browse_fragment = 2130903242;
			
			public const int TaxonGroupFragment = 2130903243;
			
			public const int view_terms_conditions = 2130903244;
			
			public const int WaitingScreen = 2130903245;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			public const int asset_detail_menu = 2131755008;
			
			public const int asset_list_popup = 2131755009;
			
			public const int asset_popup = 2131755010;
			
			public const int AssetMenu = 2131755011;
			
			public const int AssetPopupMenuDownloaded = 2131755012;
			
			public const int Dialog = 2131755013;
			
			public const int filter_menu = 2131755014;
			
			public const int filter_menu_dark = 2131755015;
			
			public const int list_item_download_menu = 2131755016;
			
			public const int list_item_share_menu = 2131755017;
			
			public const int main = 2131755018;
			
			public const int main_drawer = 2131755019;
			
			public const int main_popup = 2131755020;
			
			public const int search_menu = 2131755021;
			
			public const int share_menu = 2131755022;
			
			public const int WhatsNewMenu = 2131755023;
			
			public const int appbar_normal = 2131755024;
			
			public const int asset = 2131755025;
			
			public const int AssetDetail = 2131755026;
			
			public const int fragment_assetdetail = 2131755027;
			
			public const int list_fragment_menu = 2131755028;
			
			public const int menu_asset_options = 2131755029;
			
			public const int menu_filter = 2131755030;
			
			public const int menu_filter_overlap = 2131755031;
			
			public const int menu_resource_options = 2131755032;
			
			public const int resource_list_item_menu = 2131755033;
			
			public const int resource_list_item_menu_share = 2131755034;
			
			public const int share_book_menu = 2131755035;
			
			public const int share_download_book_menu = 2131755036;
			
			static Menu() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
	}
}
#pragma warning restore 1591
