#pragma warning disable 1591

namespace SurgeonApp.Droid {
	
	
	public partial class Resource {
		public partial class String {
			public const int ABOUT = 2131230895;
			
			public const int ACCEPT = 2131230896;
			
			public const int ACCESS_DENIED = 2131230897;
			
			public const int ACCOUNT_CREATION_AGREEMENT = 2131230898;
			
			public const int ACCOUNT_CREATION_AGREEMENT_HTML = 2131230899;
			
			public const int ACCOUNT_CREATION_MESSAGE = 2131230900;
			
			public const int ACCOUNT_DETAILS = 2131230901;
			
			public const int ACCOUNT_OPTIONS = 2131230902;
			
			public const int ACTUAL_SIZE_OFF = 2131230903;
			
			public const int ACTUAL_SIZE_ON = 2131230904;
			
			public const int ADDED_TO_DOWNLOADS = 2131230905;
			
			public const int ADDED_TO_FAVORITES = 2131230906;
			
			public const int ADDRESS = 2131230907;
			
			public const int ADDRESS_LINE_1 = 2131230908;
			
			public const int ADDRESS_LINE_2 = 2131230909;
			
			public const int ADD_FAILED_MESSAGE = 2131230910;
			
			public const int ADD_TO_FAVORITES = 2131230911;
			
			public const int ALERT = 2131230912;
			
			public const int ALL = 2131230913;
			
			public const int ALL_LANGUAGES = 2131230914;
			
			public const int ALL_SPECIALTIES = 2131230915;
			
			public const int ALL_TYPES = 2131230916;
			
			public const int ANIMATION = 2131230917;
			
			public const int APPLY_FILTERS = 2131230918;
			
			public const int APP_NAME = 2131230867;
			
			public const int APP_SUMMARY = 2131230883;
			
			public const int APP_VERSION = 2131230919;
			
			public const int ASSET_DOWNLOAD_ERROR = 2131230920;
			
			public const int AS_OF = 2131230921;
			
			public const int AUTHENTICATION_REQUIRED = 2131230922;
			
			public const int A_NEW_VERSION_IS_AVAILABLE = 2131230923;
			
			public const int ApiDomain = 2131230870;
			
			public const int ApplicationName = 2131230721;
			
			public const int LorlatroClientCredentials = 2131230872;
			
			public const int LorlatroSearchAuthConsumerCustomId = 2131230882;
			
			public const int LorlatroSearchAuthPath = 2131230881;
			
			public const int LorlatroSearchPath = 2131230880;
			
			public const int AuthenticationPath = 2131230871;
			
			public const int BACK = 2131230924;
			
			public const int BASIC_INFO = 2131230925;
			
			public const int BROWSE = 2131230926;
			
			public const int BROWSER = 2131230927;
			
			public const int BROWSE_LIBRARY = 2131230928;
			
			public const int CANCEL = 2131230929;
			
			public const int CANCELLED = 2131230930;
			
			public const int CANCEL_ALL_DOWNLOADS = 2131230931;
			
			public const int CANCEL_DOWNLOAD = 2131230932;
			
			public const int CERTIFICATIONS = 2131230933;
			
			public const int CERTIFIED = 2131230934;
			
			public const int CHANGE = 2131230935;
			
			public const int CHANGE_FILTER_SETTINGS_FORMATTED = 2131230936;
			
			public const int CHANGE_UPDATE_INFORMATION = 2131230937;
			
			public const int CHECK_FOR_CONTENT_UPDATES = 2131230938;
			
			public const int CITY = 2131230939;
			
			public const int CLEAR = 2131230940;
			
			public const int CLEAR_ALL = 2131230941;
			
			public const int CLEAR_ALL_PROMPT = 2131230942;
			
			public const int CLEAR_FILTER = 2131230943;
			
			public const int CLEAR_HISTORY = 2131230944;
			
			public const int CLEAR_IMAGE_CACHE = 2131230945;
			
			public const int CLOSE = 2131230946;
			
			public const int COLLECTION = 2131230947;
			
			public const int COLLECTIONS = 2131230948;
			
			public const int COLLECTION_ERROR = 2131230949;
			
			public const int COMING_SOON = 2131230950;
			
			public const int CONFIRM_NEW_PASSWORD = 2131230951;
			
			public const int CONFIRM_PASSWORD = 2131230952;
			
			public const int CONFIRM_PASSWORD_ERROR = 2131230953;
			
			public const int CONNECT_TO_INTERNET_FOR_SEARCH = 2131230954;
			
			public const int CONNECTION_REQUIRED = 2131230955;
			
			public const int CONNECTION_REQUIRED_MESSAGE = 2131230956;
			
			public const int CONSENT_FORM_TITLE = 2131230957;
			
			public const int CONTACT = 2131230958;
			
			public const int CONTACT_SUBJECT = 2131230959;
			
			public const int CONTENT = 2131230960;
			
			public const int CONTENT_UPDATE_COMPLETE = 2131230961;
			
			public const int CONTENT_UPDATE_FOOTER = 2131230962;
			
			public const int CONTENT_UPDATING = 2131230963;
			
			public const int CONTINUE = 2131230964;
			
			public const int COUNTRY = 2131230965;
			
			public const int COUNTRY_UPPERCASE = 2131230966;
			
			public const int CREATE_ACCOUNT = 2131230967;
			
			public const int CREATE_ACCOUNT_CANCEL_MESSAGE = 2131230968;
			
			public const int CREATE_NEW_FAVORITE = 2131230969;
			
			public const int ContactEmailAddress = 2131230878;
			
			public const int CrashRepostingAPIKey = 2131230868;
			
			public const int DATABASE_CREATE_ERROR = 2131230970;
			
			public const int DATE = 2131230971;
			
			public const int DATE_ASCENDING = 2131230972;
			
			public const int DATE_DESCENDING = 2131230973;
			
			public const int DELETE = 2131230974;
			
			public const int DELETED = 2131230975;
			
			public const int DELETE_DOWNLOADED_QUIZ = 2131230976;
			
			public const int DELETE_FAILED_MESSAGE = 2131230977;
			
			public const int DELETE_FAILED_TITLE = 2131230978;
			
			public const int DELETE_FAVORITE_COLLECTION_PROMPT = 2131230979;
			
			public const int DELETE_FAVORITE_PROMPT = 2131230980;
			
			public const int DELETE_PROMPT = 2131230981;
			
			public const int DELETE_UPPERCASE = 2131230982;
			
			public const int DESIGNATION = 2131230983;
			
			public const int DESIGNATION_OPTIONAL = 2131230984;
			
			public const int DEVICE_INFORMATION = 2131230985;
			
			public const int DIAGNOSIS = 2131230986;
			
			public const int DISCOVER = 2131230987;
			
			public const int DONE = 2131230988;
			
			public const int DOWNLOAD = 2131230989;
			
			public const int DOWNLOADED = 2131230990;
			
			public const int DOWNLOADING = 2131230991;
			
			public const int DOWNLOADING_IBOOK = 2131230992;
			
			public const int DOWNLOADS = 2131230993;
			
			public const int DOWNLOAD_AND_RETAKE_THE_EXAM = 2131230994;
			
			public const int DOWNLOAD_ERROR = 2131230995;
			
			public const int DOWNLOAD_QUEUE = 2131230996;
			
			public const int DOWNLOAD_QUIZ = 2131230997;
			
			public const int DO_YOU_WANT_TO_DELETE = 2131230998;
			
			public const int DO_YOU_WANT_TO_RESUME = 2131230999;
			
			public const int DRAG_LABELS = 2131231000;
			
			public const int DUPLICATE_EMAIL_ERROR = 2131231001;
			
			public const int DURATION = 2131231002;
			
			public const int EDIT_ACCOUNT_DETAILS = 2131231003;
			
			public const int EDIT_PREFERENCES = 2131231004;
			
			public const int EMAIL = 2131231005;
			
			public const int EMAIL_ADDRESS = 2131231006;
			
			public const int EMAIL_ADDRESS_IS_ALREADY_IN_USE = 2131231007;
			
			public const int EMAIL_CERTS_BODY = 2131231008;
			
			public const int EMAIL_CERTS_SUBJECT = 2131231009;
			
			public const int EMAIL_ERROR = 2131231010;
			
			public const int EMPTY_SEARCH_STRING_MESSAGE = 2131230884;
			
			public const int ENTER_A_TITLE = 2131231011;
			
			public const int ERROR = 2131231012;
			
			public const int EXAMS_WILL_BE_LOST = 2131231013;
			
			public const int EXTERNAL_CODE = 2131231014;
			
			public const int EXTERNAL_CODE_ERROR = 2131231015;
			
			public const int EXTERNAL_CODE_REQUIRED_ERROR = 2131231016;
			
			public const int EXTERNAL_LINK = 2131231017;
			
			public const int FAVORITES = 2131231018;
			
			public const int FAVORITE_ASSET_COUNT_EXCEEDED = 2131231019;
			
			public const int FAVORITE_COLLECTIONS = 2131231020;
			
			public const int FAVORITE_DATABASE_CREATE_ERROR = 2131231021;
			
			public const int FAX_OPTIONAL = 2131231022;
			
			public const int FEATURED = 2131231023;
			
			public const int FILE_INACTIVE_OR_NOT_FOUND = 2131231024;
			
			public const int FILE_SIZE = 2131231025;
			
			public const int FILE_SIZE_ASCENDING = 2131231026;
			
			public const int FILE_SIZE_DESCENDING = 2131231027;
			
			public const int FILE_TYPE_NOT_FOUND = 2131231028;
			
			public const int FILTER = 2131231029;
			
			public const int FILTER_LIST = 2131231030;
			
			public const int FIND_THE_LATEST = 2131231031;
			
			public const int FINISH = 2131231032;
			
			public const int FIRST_NAME = 2131231033;
			
			public const int FOR = 2131231034;
			
			public const int FORGOT_PASSWORD = 2131231035;
			
			public const int FORGOT_PASSWORD_SUCCESS = 2131231036;
			
			public const int FORGOT_PASSWORD_TEXT = 2131231037;
			
			public const int FOUND = 2131231038;
			
			public const int FREE_SPACE = 2131231039;
			
			public const int GENERIC_ERROR = 2131231040;
			
			public const int GREAT = 2131231041;
			
			public const int GoogleAnalyticsCampaignKey = 2131230875;
			
			public const int GoogleAnalyticsKey = 2131230874;
			
			public const int HELP_WITH_APP = 2131231042;
			
			public const int HELP_WITH_LORLATRO_SURGEON_APP = 2131230885;
			
			public const int HIGH = 2131231043;
			
			public const int HIGH_DEF_FOR_APPLE_TV = 2131231044;
			
			public const int HISTORY_CERTIFIED = 2131231045;
			
			public const int HISTORY_NOT_CERTIFIED = 2131231046;
			
			public const int HISTORY_OF_COMPLETION = 2131231047;
			
			public const int Hello = 2131230720;
			
			public const int HockeyAppAPIKey = 2131230869;
			
			public const int IBOOKS_NOT_FOUND = 2131231048;
			
			public const int IMAGE_CACHE_SIZE = 2131231049;
			
			public const int IMAGE_DATA_SUCCESSFULLY_CLEARED = 2131231050;
			
			public const int IMPLANT_VIEW_360 = 2131231051;
			
			public const int INCOMPLETE_FIELDS = 2131231052;
			
			public const int INITIAL_LOGIN_MESSAGE = 2131231053;
			
			public const int INSTALL_APP = 2131231054;
			
			public const int INVALID_CLIENT = 2131231055;
			
			public const int INVALID_FIELDS_MESSAGE = 2131231056;
			
			public const int INVALID_GRANT = 2131231057;
			
			public const int INVALID_PERMISSIONS_FOR_FAVORITE = 2131231058;
			
			public const int INVALID_REQUEST = 2131231059;
			
			public const int INVALID_TECHNIQUE_ERROR = 2131231060;
			
			public const int INVALID_TOKEN = 2131231061;
			
			public const int INVALID_USER_GROUPS = 2131231062;
			
			public const int INVALID_USER_STATE = 2131231063;
			
			public const int ITEM = 2131231064;
			
			public const int ITEMS = 2131231065;
			
			public const int ITEMS_DOWNLOADING_FORMAT = 2131231066;
			
			public const int ITEMS_DOWNLOADING_WITH_ERRORS_FORMAT = 2131231067;
			
			public const int ITEMS_FORMAT = 2131231068;
			
			public const int I_AGREE = 2131231069;
			
			public const int I_AGREE_TERMS = 2131231070;
			
			public const int JOB_TITLE_OPTIONAL = 2131231071;
			
			public const int LANGUAGE = 2131231072;
			
			public const int LAST_NAME = 2131231073;
			
			public const int LAST_UPDATE = 2131231074;
			
			public const int LATEST_TECHNIQUE_GUIDES = 2131231075;
			
			public const int LATEST_VIDEOS = 2131231076;
			
			public const int LESS = 2131230886;
			
			public const int LIGHT_THEME_ON = 2131231077;
			
			public const int LOADING = 2131231078;
			
			public const int LOCALE_CHANGED_NO_CONNECTION = 2131230887;
			
			public const int LOCATION = 2131231079;
			
			public const int LOGGED_OUT = 2131230888;
			
			public const int LOGGING_IN = 2131231080;
			
			public const int LOGIN = 2131231081;
			
			public const int LOGIN_ERROR = 2131231082;
			
			public const int LOGIN_WITH_MY_LORLATRO_COM_ACCOUNT = 2131231083;
			
			public const int LOG_OUT = 2131231084;
			
			public const int LOG_OUT_CONFIRMATION = 2131231085;
			
			public const int LOG_OUT_CONFIRMATION_NO_CONNECTION = 2131231086;
			
			public const int LOW = 2131231087;
			
			public const int MADE_POSSIBLE_BY = 2131231088;
			
			public const int MAIL_CLIENT = 2131231089;
			
			public const int MEDIUM = 2131231090;
			
			public const int MENU = 2131231091;
			
			public const int MINIMUM_8_CHARACTERS = 2131231092;
			
			public const int MORE = 2131231093;
			
			public const int MORE_IMPLANTS_WILL_BE_ADDED = 2131231094;
			
			public const int MORE_RESOURCE_TYPES = 2131231095;
			
			public const int MORE_TECHNIQUES_WILL_BE_ADDED = 2131231096;
			
			public const int MUST_AGREE = 2131231097;
			
			public const int N_A = 2131231098;
			
			public const int NAME_ERROR = 2131231099;
			
			public const int NAVIGATION_DRAWER_CLOSE = 2131230890;
			
			public const int NAVIGATION_DRAWER_OPEN = 2131230889;
			
			public const int NETWORK_ERROR = 2131231100;
			
			public const int NEW = 2131231101;
			
			public const int NEW_PASSWORD = 2131231102;
			
			public const int NEW_VERSIONS_AVAILABLE = 2131231103;
			
			public const int NEW_VERSIONS_AVAILABLE_END = 2131231104;
			
			public const int NO = 2131231105;
			
			public const int NON_SHAREABLE_ASSETS_SELECTED = 2131231106;
			
			public const int NOT_CURRENTLY_SHAREABLE = 2131231107;
			
			public const int NOT_ENOUGH_DISK_SPACE = 2131231108;
			
			public const int NO_COUNTRIES = 2131231109;
			
			public const int NO_DOWNLOADS = 2131231110;
			
			public const int NO_DOWNLOADS_IN_PROGRESS = 2131231111;
			
			public const int NO_FAVORITES_SUB_LABEL = 2131231112;
			
			public const int NO_MAIL_CLIENT_MESSAGE = 2131231113;
			
			public const int NO_PDF_CLIENT_MESSAGE = 2131230891;
			
			public const int NO_RELATED_RESOURCES = 2131231114;
			
			public const int NO_RESOURCES_FOUND = 2131231115;
			
			public const int NO_RESOURCES_IN_FAVORITE = 2131231116;
			
			public const int NO_RESULTS = 2131231117;
			
			public const int NO_RESULTS_FORMATTED = 2131231118;
			
			public const int NO_RESULTS_FOUND = 2131231119;
			
			public const int OCCUPATION = 2131231120;
			
			public const int OF = 2131231121;
			
			public const int OFF = 2131231122;
			
			public const int OK = 2131231123;
			
			public const int ON = 2131231124;
			
			public const int OPEN = 2131231125;
			
			public const int OPENING_AUDIO = 2131231126;
			
			public const int OPENING_RESOURCE = 2131231127;
			
			public const int OPEN_RESOURCE_UNAUTHENTICATED = 2131231128;
			
			public const int OPEN_RESOURCE_URL_ERROR = 2131231129;
			
			public const int ORGANIZATION = 2131231130;
			
			public const int OUT_DATED_VERSION = 2131231131;
			
			public const int OUT_DATED_VERSION_PROMPT = 2131231132;
			
			public const int PART_NUMBER_ASCENDING = 2131231133;
			
			public const int PART_NUMBER_DESCENDING = 2131231134;
			
			public const int PASSWORD = 2131231135;
			
			public const int PASSWORD_CASE_SENSITIVE = 2131231136;
			
			public const int PASSWORD_ERROR = 2131231137;
			
			public const int PASSWORD_UPDATED_SUCCESSFULLY = 2131231138;
			
			public const int PATIENT_EDUCATION = 2131231139;
			
			public const int PDF_CERTIFICATE_AUTHOR = 2131231140;
			
			public const int PDF_CERTIFICATE_TITLE = 2131231141;
			
			public const int PHONE_OPTIONAL = 2131231142;
			
			public const int PINCH_TO_ZOOM = 2131231143;
			
			public const int PLEASE_FILL_OUT_USERNAME_OR_EMAIL = 2131231144;
			
			public const int PLEASE_SELECT_A_MODE = 2131231145;
			
			public const int PREFERENCES = 2131231146;
			
			public const int PREFIX = 2131231147;
			
			public const int PREFIX_OPTIONAL = 2131231148;
			
			public const int PRESENTER = 2131231149;
			
			public const int PRIVACY = 2131231150;
			
			public const int PROCEDURE = 2131231151;
			
			public const int PRODUCT = 2131231152;
			
			public const int PRODUCT_CATEGORY = 2131231153;
			
			public const int PRODUCT_FAMILY = 2131231154;
			
			public const int PRODUCT_GROUP = 2131231155;
			
			public const int PROFILE = 2131231156;
			
			public const int PROVIDE_USERNAME_PASSWORD = 2131231157;
			
			public const int QUESTIONS_AND_COMMENTS = 2131231158;
			
			public const int QUESTIONS_COMMENTS = 2131231159;
			
			public const int QUIT = 2131231160;
			
			public const int QUIT_AND_SAVE = 2131231161;
			
			public const int QUIT_CONFIRM_TITLE = 2131231162;
			
			public const int QUIZ = 2131231163;
			
			public const int READ_MORE = 2131231164;
			
			public const int READ_TERMS = 2131231165;
			
			public const int RECENTLY_UPDATED = 2131231166;
			
			public const int RECENT_SEARCHES = 2131231167;
			
			public const int RECERTIFICATIONS_NEEDED = 2131231168;
			
			public const int RECERTIFICATION_NEEDED = 2131231169;
			
			public const int REGISTER = 2131231170;
			
			public const int REGISTRATION = 2131231171;
			
			public const int RELATED_RESOURCES = 2131231172;
			
			public const int RELEVANCE = 2131231173;
			
			public const int REMOVE = 2131231174;
			
			public const int REMOVE_ASSETS_FROM_FAVORITE_PROMPT = 2131231175;
			
			public const int REMOVE_FROM_FAVORITE = 2131231176;
			
			public const int REMOVE_SEARCH_HISTORY_PROMPT = 2131231177;
			
			public const int RENAME = 2131231178;
			
			public const int RENAME_FAVORITE = 2131231179;
			
			public const int REORDER = 2131231180;
			
			public const int REQUIRED = 2131231181;
			
			public const int RESETTING = 2131231182;
			
			public const int RESET_PASSWORD = 2131231183;
			
			public const int RESOURCES = 2131231184;
			
			public const int RESOURCE_LANGUAGES = 2131231185;
			
			public const int RESOURCE_TYPE = 2131231186;
			
			public const int RESOURCE_TYPES = 2131231187;
			
			public const int RESOURCE_UPDATES = 2131231188;
			
			public const int RESTART = 2131231189;
			
			public const int RESTART_ERRORS = 2131231190;
			
			public const int RESULTS = 2131231191;
			
			public const int RESULTS_FOR = 2131231192;
			
			public const int RESUME = 2131231193;
			
			public const int RETAKE_EXAM = 2131231194;
			
			public const int REVISION_DATE = 2131231195;
			
			public const int S3BucketUrl = 2131230876;
			
			public const int S3SettingsPath = 2131230877;
			
			public const int SALES_RESOURCES = 2131230892;
			
			public const int SAVE = 2131231196;
			
			public const int SAVED = 2131231197;
			
			public const int SA_APP_DESCRIPTION = 2131231198;
			
			public const int SCORE = 2131231199;
			
			public const int SEARCH = 2131231200;
			
			public const int SEARCH_DESCRIPTION = 2131231201;
			
			public const int SEARCH_HISTORY = 2131231202;
			
			public const int SEARCH_RESOURCES = 2131231203;
			
			public const int SEARCH_RESULTS = 2131231204;
			
			public const int SELECT = 2131231205;
			
			public const int SELECTION_WILL_UPDATE = 2131231206;
			
			public const int SELECT_ALL = 2131231207;
			
			public const int SERVICE_ERROR = 2131231208;
			
			public const int SESSIONS = 2131231209;
			
			public const int SESSION_CREATION_ERROR = 2131231210;
			
			public const int SETTINGS = 2131231211;
			
			public const int SETTINGS_TO_VIEW_RESOURCES = 2131231212;
			
			public const int SHARE = 2131231213;
			
			public const int SHARE_RESOURCES_SUBJECT_TITLE = 2131231214;
			
			public const int SHOWING_FILTERED = 2131231215;
			
			public const int SHOWING_OF = 2131231216;
			
			public const int SHOWING_UNFILTERED = 2131231217;
			
			public const int SHOW_ALL = 2131231218;
			
			public const int SHOW_DOWNLOADED_ONLY = 2131231219;
			
			public const int SHOW_REMAINING_RESOURCES = 2131231220;
			
			public const int SIGN_UP_FOR_AN_ACCOUNT = 2131231221;
			
			public const int SLIDE_LEFT_OR_RIGHT_TO_ROTATE = 2131231222;
			
			public const int SOME_OF_THE_RESOURCES_NOT_ADDED = 2131231223;
			
			public const int SORT = 2131231224;
			
			public const int SORT_BY = 2131231225;
			
			public const int SOS = 2131231226;
			
			public const int SOSDomain = 2131230879;
			
			public const int SPACE_REQUIRED = 2131231227;
			
			public const int SPECIALTIES = 2131231228;
			
			public const int SPECIALTY_AREA_OF_INTEREST = 2131231229;
			
			public const int SPECIALTY_AREA_OF_INTEREST_LOWERCASE = 2131231230;
			
			public const int START_NEW = 2131231231;
			
			public const int START_QUIZ = 2131231232;
			
			public const int STATE = 2131231233;
			
			public const int STATES = 2131231234;
			
			public const int STATE_OPTIONAL = 2131231235;
			
			public const int STEPS = 2131231236;
			
			public const int STEPS_ = 2131231237;
			
			public const int SUCCESS = 2131231238;
			
			public const int SUFFIX = 2131231239;
			
			public const int SUFFIX_OPTIONAL = 2131231240;
			
			public const int SUGGESTED_TITLES_REFLECT_FILTERS = 2131231241;
			
			public const int SUMMARY = 2131231242;
			
			public const int SURGICAL_TECHNIQUE = 2131231243;
			
			public const int SURGICAL_TECHNIQUE_ANIMATIONS = 2131231244;
			
			public const int TECHNIQUE_DOES_NOT_EXIST_ERROR = 2131231245;
			
			public const int TECHNIQUE_DOWNLOAD_ERROR = 2131231246;
			
			public const int TERMS_AND_CONDITIONS = 2131231247;
			
			public const int TERMS_AND_CONDITIONS_TEXT = 2131231317;
			
			public const int THIS_FILE_REQUIRES_THE_IBOOKS_APP = 2131231248;
			
			public const int TIME = 2131231249;
			
			public const int TITLE_ASCENDING = 2131231250;
			
			public const int TITLE_DESCENDING = 2131231251;
			
			public const int TITLE_NOT_UNIQUE = 2131231252;
			
			public const int TITLE_TOO_LONG = 2131231253;
			
			public const int TITLE_TOO_SHORT = 2131231254;
			
			public const int TOP_RESULTS = 2131231255;
			
			public const int TOTAL_DISK_SPACE = 2131231256;
			
			public const int TOTAL_FREE_SPACE = 2131231257;
			
			public const int TRY_AGAIN = 2131231258;
			
			public const int TRY_CHANGING_YOUR_FILTERS = 2131231259;
			
			public const int TYPE = 2131231260;
			
			public const int UNABLE_TO_DISPLAY_USER = 2131231261;
			
			public const int UNKNOWN = 2131231262;
			
			public const int UNKNOWN_LOGIN_ERROR = 2131231263;
			
			public const int UPDATE_ALL = 2131231264;
			
			public const int UPDATE_FAILED = 2131231266;
			
			public const int UPDATE_PASSWORD = 2131231265;
			
			public const int USAGE_TRACKING = 2131231267;
			
			public const int USAGE_TRACKING_DISCLAIMER = 2131231268;
			
			public const int USERNAME = 2131231269;
			
			public const int USERNAME_ERROR = 2131231270;
			
			public const int USERNAME_IS_ALREADY_IN_USE = 2131231271;
			
			public const int USERNAME_OR_EMAIL = 2131231272;
			
			public const int USERNAME_PLACEHOLDER = 2131231273;
			
			public const int USER_CREATION_ERROR = 2131231274;
			
			public const int USER_DETAILS = 2131231275;
			
			public const int USER_DETAILS_SAVED = 2131231276;
			
			public const int USER_NOT_ALLOWED_TO_BE_CHANGED_TO_COUNTRY = 2131231277;
			
			public const int USER_NOT_ALLOWED_TO_BE_CREATED_FOR_COUNTRY = 2131231278;
			
			public const int USER_NO_LONGER_VALID = 2131231279;
			
			public const int USER_OBJECT_CREATION_FAILED = 2131231280;
			
			public const int USER_PASSWORD_SAVED = 2131231281;
			
			public const int USER_PREFERENCES_SAVED = 2131231282;
			
			public const int USER_REGISTRATION = 2131231283;
			
			public const int USER_SPECIALTY_ERROR = 2131231284;
			
			public const int USER_SPECIFICS = 2131231285;
			
			public const int USER_TYPE = 2131231286;
			
			public const int USER_TYPE_AND_SPECIALTY_ERROR = 2131231287;
			
			public const int USER_TYPE_ERROR = 2131231288;
			
			public const int USER_TYPE_LOWERCASE = 2131231289;
			
			public const int VERSION = 2131231290;
			
			public const int VIDEO_QUALITY = 2131231291;
			
			public const int VIDEO_QUALITY_DOWNLOAD_SIZE_WARNING = 2131231292;
			
			public const int VIEW_ALL = 2131231293;
			
			public const int VIEW_HISTORY = 2131231294;
			
			public const int VIEW_MORE = 2131231295;
			
			public const int VIEW_THE_REPORT = 2131231296;
			
			public const int VIRTUAL_SURGERY = 2131231297;
			
			public const int WARNING = 2131231298;
			
			public const int WATCH_ANIMATION = 2131231299;
			
			public const int WE_FOUND = 2131231301;
			
			public const int WELCOME = 2131231300;
			
			public const int WHATS_NEW = 2131231303;
			
			public const int WHATS_NEW_FEATURED_ITEM = 2131231304;
			
			public const int WHATS_NEW_IN_SOS_RESEARCH = 2131231305;
			
			public const int WHAT_PROCEDURES_SURGEONS_ARE_TALKING_ABOUT = 2131231302;
			
			public const int WebSiteDomain = 2131230873;
			
			public const int YES = 2131231306;
			
			public const int YOU_ARE_CERTIFIED = 2131231307;
			
			public const int YOU_ARE_CURRENTLY_FILTERING = 2131231308;
			
			public const int YOU_HAVE = 2131231309;
			
			public const int YOU_HAVE_EXCEEDED_THE_MAXIMUM_FOR_EMAIL = 2131231310;
			
			public const int YOU_HAVE_NOT_BEEN_CERTIFIED = 2131231311;
			
			public const int YOU_HAVE_RECERTIFICATION = 2131231312;
			
			public const int ZIP = 2131231313;
			
			public const int ZIP_ERROR = 2131231314;
			
			public const int _451_MESSAGE = 2131230894;
			
			public const int abc_action_bar_home_description = 2131230739;
			
			public const int abc_action_bar_up_description = 2131230740;
			
			public const int abc_action_menu_overflow_description = 2131230741;
			
			public const int abc_action_mode_done = 2131230742;
			
			public const int abc_activity_chooser_view_see_all = 2131230743;
			
			public const int abc_activitychooserview_choose_application = 2131230744;
			
			public const int abc_capital_off = 2131230745;
			
			public const int abc_capital_on = 2131230746;
			
			public const int abc_font_family_body_1_material = 2131230757;
			
			public const int abc_font_family_body_2_material = 2131230758;
			
			public const int abc_font_family_button_material = 2131230759;
			
			public const int abc_font_family_caption_material = 2131230760;
			
			public const int abc_font_family_display_1_material = 2131230761;
			
			public const int abc_font_family_display_2_material = 2131230762;
			
			public const int abc_font_family_display_3_material = 2131230763;
			
			public const int abc_font_family_display_4_material = 2131230764;
			
			public const int abc_font_family_headline_material = 2131230765;
			
			public const int abc_font_family_menu_material = 2131230766;
			
			public const int abc_font_family_subhead_material = 2131230767;
			
			public const int abc_font_family_title_material = 2131230768;
			
			public const int abc_search_hint = 2131230747;
			
			public const int abc_searchview_description_clear = 2131230748;
			
			public const int abc_searchview_description_query = 2131230749;
			
			public const int abc_searchview_description_search = 2131230750;
			
			public const int abc_searchview_description_submit = 2131230751;
			
			public const int abc_searchview_description_voice = 2131230752;
			
			public const int abc_shareactionprovider_share_with = 2131230753;
			
			public const int abc_shareactionprovider_share_with_application = 2131230754;
			
			public const int abc_toolbar_collapse_description = 2131230755;
			
			public const int appbar_scrolling_view_behavior = 2131230769;
			
			public const int bottom_sheet_behavior = 2131230770;
			
			public const int character_counter_pattern = 2131230771;
			
			public const int common_google_play_services_enable_button = 2131230723;
			
			public const int common_google_play_services_enable_text = 2131230724;
			
			public const int common_google_play_services_enable_title = 2131230725;
			
			public const int common_google_play_services_install_button = 2131230726;
			
			public const int common_google_play_services_install_text = 2131230727;
			
			public const int common_google_play_services_install_title = 2131230728;
			
			public const int common_google_play_services_notification_ticker = 2131230729;
			
			public const int common_google_play_services_unknown_issue = 2131230722;
			
			public const int common_google_play_services_unsupported_text = 2131230730;
			
			public const int common_google_play_services_update_button = 2131230731;
			
			public const int common_google_play_services_update_text = 2131230732;
			
			public const int common_google_play_services_update_title = 2131230733;
			
			public const int common_google_play_services_updating_text = 2131230734;
			
			public const int common_google_play_services_wear_update_text = 2131230735;
			
			public const int common_open_on_phone = 2131230736;
			
			public const int common_signin_button_text = 2131230737;
			
			public const int common_signin_button_text_long = 2131230738;
			
			public const int exo_controls_fastforward_description = 2131230860;
			
			public const int exo_controls_next_description = 2131230861;
			
			public const int exo_controls_pause_description = 2131230862;
			
			public const int exo_controls_play_description = 2131230863;
			
			public const int exo_controls_previous_description = 2131230864;
			
			public const int exo_controls_rewind_description = 2131230865;
			
			public const int exo_controls_stop_description = 2131230866;
			
			public const int hockeyapp_crash_dialog_app_name_fallback = 2131230779;
			
			public const int hockeyapp_crash_dialog_message = 2131230780;
			
			public const int hockeyapp_crash_dialog_negative_button = 2131230781;
			
			public const int hockeyapp_crash_dialog_neutral_button = 2131230782;
			
			public const int hockeyapp_crash_dialog_positive_button = 2131230783;
			
			public const int hockeyapp_crash_dialog_title = 2131230784;
			
			public const int hockeyapp_dialog_error_message = 2131230785;
			
			public const int hockeyapp_dialog_error_title = 2131230786;
			
			public const int hockeyapp_dialog_negative_button = 2131230787;
			
			public const int hockeyapp_dialog_positive_button = 2131230788;
			
			public const int hockeyapp_download_failed_dialog_message = 2131230789;
			
			public const int hockeyapp_download_failed_dialog_negative_button = 2131230790;
			
			public const int hockeyapp_download_failed_dialog_positive_button = 2131230791;
			
			public const int hockeyapp_download_failed_dialog_title = 2131230792;
			
			public const int hockeyapp_error_no_network_message = 2131230793;
			
			public const int hockeyapp_expiry_info_text = 2131230794;
			
			public const int hockeyapp_expiry_info_title = 2131230795;
			
			public const int hockeyapp_feedback_attach_file = 2131230796;
			
			public const int hockeyapp_feedback_attach_picture = 2131230797;
			
			public const int hockeyapp_feedback_attachment_added = 2131230798;
			
			public const int hockeyapp_feedback_attachment_button_text = 2131230799;
			
			public const int hockeyapp_feedback_attachment_error = 2131230800;
			
			public const int hockeyapp_feedback_attachment_loading = 2131230801;
			
			public const int hockeyapp_feedback_attachment_remove_description = 2131230802;
			
			public const int hockeyapp_feedback_attachment_removed = 2131230803;
			
			public const int hockeyapp_feedback_email_hint = 2131230804;
			
			public const int hockeyapp_feedback_email_hint_required = 2131230805;
			
			public const int hockeyapp_feedback_failed_text = 2131230806;
			
			public const int hockeyapp_feedback_failed_title = 2131230807;
			
			public const int hockeyapp_feedback_fetching_feedback_text = 2131230808;
			
			public const int hockeyapp_feedback_generic_error = 2131230809;
			
			public const int hockeyapp_feedback_last_updated_text = 2131230810;
			
			public const int hockeyapp_feedback_max_attachments_allowed = 2131230811;
			
			public const int hockeyapp_feedback_message_hint = 2131230812;
			
			public const int hockeyapp_feedback_message_hint_required = 2131230813;
			
			public const int hockeyapp_feedback_name_hint = 2131230814;
			
			public const int hockeyapp_feedback_name_hint_required = 2131230815;
			
			public const int hockeyapp_feedback_refresh_button_text = 2131230816;
			
			public const int hockeyapp_feedback_response_button_text = 2131230817;
			
			public const int hockeyapp_feedback_select_file = 2131230818;
			
			public const int hockeyapp_feedback_select_picture = 2131230819;
			
			public const int hockeyapp_feedback_send_button_text = 2131230820;
			
			public const int hockeyapp_feedback_send_generic_error = 2131230821;
			
			public const int hockeyapp_feedback_send_network_error = 2131230822;
			
			public const int hockeyapp_feedback_sending_feedback_text = 2131230823;
			
			public const int hockeyapp_feedback_sent_toast = 2131230824;
			
			public const int hockeyapp_feedback_subject_hint = 2131230825;
			
			public const int hockeyapp_feedback_subject_hint_required = 2131230826;
			
			public const int hockeyapp_feedback_title = 2131230827;
			
			public const int hockeyapp_feedback_validate_email_empty = 2131230828;
			
			public const int hockeyapp_feedback_validate_email_error = 2131230829;
			
			public const int hockeyapp_feedback_validate_name_error = 2131230830;
			
			public const int hockeyapp_feedback_validate_subject_error = 2131230831;
			
			public const int hockeyapp_feedback_validate_text_error = 2131230832;
			
			public const int hockeyapp_login_email_hint = 2131230833;
			
			public const int hockeyapp_login_email_hint_required = 2131230834;
			
			public const int hockeyapp_login_headline_text = 2131230835;
			
			public const int hockeyapp_login_headline_text_email_only = 2131230836;
			
			public const int hockeyapp_login_login_button_text = 2131230837;
			
			public const int hockeyapp_login_missing_credentials_toast = 2131230838;
			
			public const int hockeyapp_login_password_hint = 2131230839;
			
			public const int hockeyapp_login_password_hint_required = 2131230840;
			
			public const int hockeyapp_paint_dialog_message = 2131230841;
			
			public const int hockeyapp_paint_dialog_negative_button = 2131230842;
			
			public const int hockeyapp_paint_dialog_neutral_button = 2131230843;
			
			public const int hockeyapp_paint_dialog_positive_button = 2131230844;
			
			public const int hockeyapp_paint_indicator_toast = 2131230845;
			
			public const int hockeyapp_paint_menu_clear = 2131230846;
			
			public const int hockeyapp_paint_menu_save = 2131230847;
			
			public const int hockeyapp_paint_menu_undo = 2131230848;
			
			public const int hockeyapp_permission_dialog_negative_button = 2131230849;
			
			public const int hockeyapp_permission_dialog_positive_button = 2131230850;
			
			public const int hockeyapp_permission_update_message = 2131230851;
			
			public const int hockeyapp_permission_update_title = 2131230852;
			
			public const int hockeyapp_update_button = 2131230853;
			
			public const int hockeyapp_update_dialog_message = 2131230854;
			
			public const int hockeyapp_update_dialog_negative_button = 2131230855;
			
			public const int hockeyapp_update_dialog_positive_button = 2131230856;
			
			public const int hockeyapp_update_dialog_title = 2131230857;
			
			public const int hockeyapp_update_mandatory_toast = 2131230858;
			
			public const int hockeyapp_update_version_details_label = 2131230859;
			
			public const int http_www_lorlatro_com_account_forgot_password = 2131231315;
			
			public const int http_www_lorlatro_com_account_register = 2131231316;
			
			public const int library_name = 2131230778;
			
			public const int lorem = 2131230893;
			
			public const int password_toggle_content_description = 2131230772;
			
			public const int path_password_eye = 2131230773;
			
			public const int path_password_eye_mask_strike_through = 2131230774;
			
			public const int path_password_eye_mask_visible = 2131230775;
			
			public const int path_password_strike_through = 2131230776;
			
			public const int search_menu_title = 2131230756;
			
			public const int status_bar_notification_info_overflow = 2131230777;
			
			public const int actionClear = 2131231318;
			
			public const int actionRemove = 2131231319;
			
			public const int alert_button_title_ok = 2131231320;
			
			public const int alert_popup_title_logout = 2131231321;
			
			public const int alertview_ok = 2131231322;
			
			public const int animate_to_item = 2131231323;
			
			public const int ApiBaseUrl_Prod = 2131231324;
			
			public const int app_title_weblinks = 2131231325;
			
			public const int asset_date_label = 2131231326;
			
			public const int asset_detail_network_loading_error = 2131231327;
			
			public const int asset_list_item_date_modified_label = 2131231328;
			
			public const int asset_list_item_presenter_label = 2131231329;
			
			public const int asset_type_label = 2131231330;
			
			public const int btn_text_cancel = 2131231331;
			
			public const int ButtonClearRecents = 2131231332;
			
			public const int close_drawer = 2131231333;
			
			public const int collection_item_label = 2131231334;
			
			public const int collection_items_label = 2131231335;
			
			public const int COLLECTION_LIBRARY = 2131231336;
			
			public const int collections_navigation_title_collections = 2131231337;
			
			public const int Common_ConnectionRequiredMessage = 2131231338;
			
			public const int Common_ConnectionRequiredTitle = 2131231339;
			
			public const int Common_FileSize = 2131231340;
			
			public const int Common_Presenter = 2131231341;
			
			public const int content_update_complete_message = 2131231342;
			
			public const int content_update_error_message = 2131231343;
			
			public const int content_update_progress_message = 2131231344;
			
			public const int content_video_provider_progress_message = 2131231345;
			
			public const int discover_view_all_latest_Vids = 2131231346;
			
			public const int discover_view_all_patient_educatin_animations = 2131231347;
			
			public const int discover_view_all_technique_guides = 2131231348;
			
			public const int discover_view_all_whats_new = 2131231349;
			
			public const int ErrorMessage_ConnectionRequired = 2131231350;
			
			public const int ErrorMessage_NoInternetConnection = 2131231351;
			
			public const int ErrorMessage_Required = 2131231352;
			
			public const int ErrorRemoveSearch = 2131231353;
			
			public const int FEATURE_ITEM_COUNT_LABEL = 2131231354;
			
			public const int FEATURE_ITEMS_COUNT_LABEL = 2131231355;
			
			public const int featured_collection_showing_label = 2131231356;
			
			public const int file_date = 2131231357;
			
			public const int FilteringBarTitle = 2131231358;
			
			public const int ga_campaign_trackingId = 2131231359;
			
			public const int ga_trackingId = 2131231360;
			
			public const int grouped_asset_header_item_showing_label = 2131231361;
			
			public const int interceptActivityNegativeButton = 2131231362;
			
			public const int interceptActivityOpenUrlInBrowserPositiveButton = 2131231363;
			
			public const int interceptActivityResourceNotFoundMessage = 2131231364;
			
			public const int interceptActivityUserUnauthorizedMessage = 2131231365;
			
			public const int internet_connection_required_message = 2131231366;
			
			public const int internet_connection_required_title = 2131231367;
			
			public const int InvalidUsernameErrorText = 2131231368;
			
			public const int InvalidUsernameTitle = 2131231369;
			
			public const int item_details = 2131231370;
			
			public const int live_event_featured_date = 2131231371;
			
			public const int MENU_SALES_TOOLS_LIBRARY = 2131231372;
			
			public const int message_logged_out = 2131231373;
			
			public const int message_wait = 2131231374;
			
			public const int NetworkConnectionIsRequired = 2131231375;
			
			public const int NetworkConnectionRequiredTitle = 2131231376;
			
			public const int no_email_error = 2131231377;
			
			public const int no_network_connection_message = 2131231378;
			
			public const int no_network_connection_title = 2131231379;
			
			public const int open_drawer = 2131231380;
			
			public const int PDFAppNotFound = 2131231381;
			
			public const int resource = 2131231382;
			
			public const int ResourcePicker_ResourceType = 2131231383;
			
			public const int revised = 2131231384;
			
			public const int search_type_collections = 2131231385;
			
			public const int SEND_RESET_PASSWORD_EMAIL_SUCCESS = 2131231386;
			
			public const int settings_edit_account_details_alert_text_edit = 2131231387;
			
			public const int settings_network_connection_required_lb_logout_alert_text = 2131231388;
			
			public const int settings_network_connection_required_sc_Message = 2131231389;
			
			public const int settings_network_connection_required_sc_Title = 2131231390;
			
			public const int share_message_dialog_tile = 2131231391;
			
			public const int share_message_subject = 2131231392;
			
			public const int showing = 2131231393;
			
			public const int support_ticket = 2131231394;
			
			public const int surgeon_settings_VideoQuality_SelectionWarning = 2131231395;
			
			public const int surgeonapp_asset_dateLabel = 2131231396;
			
			public const int surgeonapp_asset_durationLabel = 2131231397;
			
			public const int surgeonapp_asset_fileSizeLabel = 2131231398;
			
			public const int surgeonapp_asset_madePossibleBy = 2131231399;
			
			public const int surgeonapp_asset_presenterLabel = 2131231400;
			
			public const int surgeonapp_asset_readMore = 2131231401;
			
			public const int surgeonapp_asset_relatedItems = 2131231402;
			
			public const int surgeonapp_asset_sos = 2131231403;
			
			public const int surgeonapp_asset_sosDisclaimer = 2131231404;
			
			public const int surgeonapp_button_cancel = 2131231405;
			
			public const int surgeonapp_button_ok = 2131231406;
			
			public const int surgeonapp_resource_abstract = 2131231407;
			
			public const int taxonomy = 2131231408;
			
			public const int TermsConditionsButton_Agree = 2131231409;
			
			public const int TermsConditionsButton_Cancel = 2131231410;
			
			public const int webmastermd_email = 2131231411;
			
			public const int WelcomeScreenMessage_ContinueCreateAccount = 2131231412;
		}
	}
}
#pragma warning restore 1591
