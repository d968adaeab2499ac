/*
 * Collects the byte codes used with the Bluetooth devices: streaming record ids, workout types,
 * sources, actions and parameter ids, session and message commands, record types, processing mask
 * bits, BLE command and message codes, and bounds for five measures. Nothing here runs. Each
 * region is its own numbering, so a value recurs across groups and only the group it is read in
 * fixes its meaning. For example, 0x70 is a session command, a message command and a BLE code, and
 * it equals record id 112. Regions are not in numeric order, so check a whole region for a free
 * value before adding one.
 */
using System;

namespace BelriTro.Services.Bluetooth
{
    /// <summary>
    /// With no access modifier the class is internal, so these public constants reach only code in
    /// the same assembly. Byte and byte are the same type, as are UInt32 and uint, so the mixed
    /// spellings change nothing.
    /// </summary>
    class DevicesConstants
    {
        #region Streaming_IdRecord

        /// <summary>
        /// Record ids fill 1-12, 17, 32-38, 52-62, 104-105, 112-114 and 190. They are listed by
        /// topic rather than by value, so check a new id against every line of this region.
        /// </summary>
        public const Byte STREAMING_IDRECORD_STEPS = 1;
        public const Byte STREAMING_IDRECORD_CALORIES = 2;
        public const Byte STREAMING_IDRECORD_DISTANCE = 3;
        public const Byte STREAMING_IDRECORD_HEARTRATE = 4;
        public const Byte STREAMING_IDRECORD_BODYPRESSURE = 5;
        public const Byte STREAMING_IDRECORD_BATTERY = 6;
        public const Byte STREAMING_IDRECORD_BEACON = 7;
        public const Byte STREAMING_IDRECORD_ACCELEROMETRO = 8;
        public const Byte STREAMING_IDRECORD_PPG = 9;
        public const Byte STREAMING_IDRECORD_SYSTOLICPRESSURE = 10;
        public const Byte STREAMING_IDRECORD_DIASTOLICPRESSURE = 11;
        public const Byte STREAMING_IDRECORD_TEMPERATURE = 12;
        public const Byte STREAMING_IDRECORD_SATURATION = 17;
        public const Byte STREAMING_IDRECORD_HYDRATION = 52;
        public const Byte STREAMING_IDRECORD_STRESS = 53;
        public const Byte STREAMING_IDRECORD_SLEEPQUALITY = 54;
        public const Byte STREAMING_IDRECORD_GLUCOSE = 55;
        public const Byte STREAMING_IDRECORD_COLESTEROL = 56;
        public const Byte STREAMING_IDRECORD_ALCOOL = 57;
        public const Byte STREAMING_IDRECORD_INTERNALTEMP = 58;
        public const Byte STREAMING_IDRECORD_EXTERNALTEMP = 59;
        public const Byte STREAMING_IDRECORD_APNEE = 60;
        public const Byte STREAMING_IDRECORD_VO2MAX = 61;
        public const Byte STREAMING_IDRECORD_HRV = 62;
        /// <summary>
        /// 190 is 0xBE, the same byte as BLE_CMD_NOTIFICATION_SOS. BLE_CMD_NOTIFICATION_SOS_READ is
        /// 0x3E, which is that byte with its top bit cleared (0xBE &amp; 0x7F = 0x3E).
        /// </summary>
        public const Byte STREAMING_IDRECORD_SOS = 190;
        public const Byte STREAMING_IDRECORD_LOCATION = 104;
        public const Byte STREAMING_IDRECORD_BODYPRESSURE_CALIBRATION = 105;
        /// <summary>
        /// Ids 112-114 are the bytes 0x70-0x72, which other groups also use: 0x70 is
        /// SESSION_COMMAND_RESETDEVICE, MESSAGE_COMMAND_FACTORYRESET and BLE_DEVICE_VERSION, 0x71
        /// is BLE_SYNC_FINISH and 0x72 is BLE_PAIR.
        /// </summary>
        public const Byte STREAMING_IDRECORD_DEVICE_CONNECTION = 112;
        public const Byte STREAMING_IDRECORD_DEVICE_DISCONNECTION = 113;
        public const Byte STREAMING_IDRECORD_DEVICE_SYNC = 114;
        /// <summary>
        /// 32-38 are 0x20-0x26. 0x20 is also BLE_CMD_MSGIN, and 34 and 35 equal
        /// EVENT_ID_PROXIMITY_IN (0x22) and EVENT_ID_PROXIMITY_OUT (0x23).
        /// </summary>
        public const Byte STREAMING_IDRECORD_EVENTOSTART = 32;
        public const Byte STREAMING_IDRECORD_EVENTOSTOP = 33;
        public const Byte STREAMING_IDRECORD_STATOAUTOMA = 34;
        public const Byte STREAMING_IDRECORD_DAILYREPORT = 35;
        public const Byte STREAMING_IDRECORD_MEASUREPERIOD = 36;
        public const Byte STREAMING_IDRECORD_LOWLIMIT = 37;
        public const Byte STREAMING_IDRECORD_HIGHLIMIT = 38;
        #endregion


        #region Workout_Type

        /// <summary>
        /// Workout types cover 0-16 with no gap. USERMANUAL (16) is listed ahead of 12-15, so the
        /// next unused type is 17, not 13.
        /// </summary>
        public const Byte WORKOUT_TYPE_BASAL = 0;
        public const Byte WORKOUT_TYPE_SLEEP = 1;
        public const Byte WORKOUT_TYPE_WALK = 2;
        public const Byte WORKOUT_TYPE_RUNNING = 3;
        public const Byte WORKOUT_TYPE_BICYCLE = 4;
        public const Byte WORKOUT_TYPE_SWIMMING = 5;
        public const Byte WORKOUT_TYPE_GYM = 6;
        public const Byte WORKOUT_TYPE_MONITOR = 7;
        public const Byte WORKOUT_TYPE_RAW_DATA = 8;
        public const Byte WORKOUT_TYPE_SCHEDULED = 9;
        public const Byte WORKOUT_TYPE_OCREQUEST = 10;
        public const Byte WORKOUT_TYPE_USERREQUEST = 11;
        public const Byte WORKOUT_TYPE_USERMANUAL = 16;
        public const Byte WORKOUT_TYPE_OCSCHEDULED = 12;
        public const Byte WORKOUT_TYPE_OCMANUAL = 13;
        public const Byte WORKOUT_TYPE_DOCREQUEST = 14;
        public const Byte WORKOUT_TYPE_DOCMANUAL = 15;
        #endregion Workout_Type

        #region Workout_Source

        /// <summary>
        /// Sources start at 1, so 0 matches none of them.
        /// </summary>
        public const Byte SOURCE_DEVICE = 1;
        public const Byte SOURCE_USER = 2;
        public const Byte SOURCE_DOC = 3;
        public const Byte SOURCE_CENTRAL = 4;
        #endregion Workout_Source

        #region Workout_Action

        /// <summary>
        /// Actions reuse 1-4 from the sources and add 5; nothing in the byte itself tells the two
        /// sets apart.
        /// </summary>
        public const Byte WORKOUT_ACTION_START = 1;
        public const Byte WORKOUT_ACTION_STOP = 2;
        public const Byte WORKOUT_ACTION_MEASURE = 3;
        public const Byte WORKOUT_ACTION_ERROR = 4;
        public const Byte WORKOUT_ACTION_MEASUREOVERRANGE = 5;
        #endregion Workout_Action

        #region Workout_Parameters

        /// <summary>
        /// Parameter ids run 1-26 without a gap, but 17 and 18 sit before 10-16 and the flag bytes
        /// are mixed in between. The next unused id is therefore 27.
        /// </summary>
        public const Byte WORKOUT_PARAM_DURATION = 1;
        public const Byte WORKOUT_PARAM_COUNTDOWN_WARM_UP = 2;
        public const Byte WORKOUT_PARAM_COUNTDOWN_COOL_DOWN = 3;
        public const Byte WORKOUT_PARAM_PROCESSING_MASK = 4;
        public const Byte WORKOUT_PARAM_GSENSOR_RESOLUTION = 5;
        public const Byte WORKOUT_PARAM_GSENSOR_RANGE = 6;
        public const Byte WORKOUT_PARAM_GSENSOR_DATA_RATE = 7;
        public const Byte WORKOUT_PARAM_GSENSOR_WATERMARK = 8;
        public const Byte WORKOUT_PARAM_HR_MEASURE_PERIOD = 9;

        /// <summary>
        /// These flags are a value set separate from the parameter ids. 0x40, 0x80 and 0xC0 use
        /// only the top two bits of a byte (0xC0 = 0x40 | 0x80), and 0x00 clears both. 0xFF sets
        /// every bit, so masking it with 0xC0 gives 0xC0, the SCHEDULER value.
        /// </summary>
        public const Byte WORKOUT_IDLE_FLAG = 0x00;
        public const Byte WORKOUT_MANUAL_FLAG = 0x40;
        public const Byte WORKOUT_REMOTE_FLAG = 0x80;
        public const Byte WORKOUT_SCHEDULER_FLAG = 0xC0;
        public const Byte WORKOUT_USER_FLAG = 0xFF;
        public const Byte WORKOUT_PARAM_STRIDE_LENGTH = 17;
        public const Byte WORKOUT_PARAM_STEP_PRESCALER = 18;
        public const Byte WORKOUT_PARAM_HR_MEASURE_WAIT = 10;
        public const Byte WORKOUT_PARAM_HR_RETRY_COUNT = 11;
        public const Byte WORKOUT_PARAM_HR_RETRY_PERIOD = 12;
        public const Byte WORKOUT_PARAM_BP_MEASURE_PERIOD = 13;
        public const Byte WORKOUT_PARAM_BP_MEASURE_WAIT = 14;
        public const Byte WORKOUT_PARAM_BP_RETRY_COUNT = 15;
        public const Byte WORKOUT_PARAM_BP_RETRY_PERIOD = 16;
        public const Byte WORKOUT_PARAM_BT_MEASURE_PERIOD = 19;
        public const Byte WORKOUT_PARAM_BT_MEASURE_WAIT = 20;
        public const Byte WORKOUT_PARAM_BT_RETRY_COUNT = 21;
        public const Byte WORKOUT_PARAM_BT_RETRY_PERIOD = 22;
        public const Byte WORKOUT_PARAM_SPO2_MEASURE_PERIOD = 23;
        public const Byte WORKOUT_PARAM_SPO2_MEASURE_WAIT = 24;
        public const Byte WORKOUT_PARAM_SPO2_RETRY_COUNT = 25;
        public const Byte WORKOUT_PARAM_SPO2_RETRY_PERIOD = 26;
        #endregion Workout_Parameters

        #region Session_Commands

        /// <summary>
        /// Session commands are 1-6 plus 0x70 (112); nothing between 7 and 0x6F is assigned here.
        /// </summary>
        public const Byte SESSION_COMMAND_LISTSESSIONS = 1;
        public const Byte SESSION_COMMAND_LASTSESSIONID = 2;
        public const Byte SESSION_COMMAND_DOWNLOADSESSION = 3;
        public const Byte SESSION_COMMAND_CLEARSTORAGE = 4;
        public const Byte SESSION_COMMAND_DAILYREPORT = 5;
        public const Byte SESSION_COMMAND_CLEARSESSIONS = 6;
        public const Byte SESSION_COMMAND_RESETDEVICE = 0x70;
        #endregion Session_Commands

        #region Message_Commands

        /// <summary>
        /// Message commands are 1-17 plus 0x70. MESSAGE_COMMAND_DFUMODE (0x7F) is declared with the
        /// record types below, not in this region.
        /// </summary>
        public const Byte MESSAGE_COMMAND_VENDORICON = 1;
        public const Byte MESSAGE_COMMAND_WORKOUTPARAMETER = 2;
        public const Byte MESSAGE_COMMAND_USER = 3;
        public const Byte MESSAGE_COMMAND_STATEMATRIX = 4;
        public const Byte MESSAGE_COMMAND_MEASURES = 5;
        public const Byte MESSAGE_COMMAND_CALIBRATION = 6;
        public const Byte MESSAGE_COMMAND_UNPAIR = 7;
        public const Byte MESSAGE_COMMAND_STARTSTOPWORKOUT = 8;
        public const Byte MESSAGE_COMMAND_TEXTMESSAGE = 9;
        public const Byte MESSAGE_COMMAND_AUTOMASTATE = 10;
        public const Byte MESSAGE_COMMAND_VIBRATIONDURATION = 11;
        public const Byte MESSAGE_COMMAND_DISPLAYTIMEOUT = 12;
        public const Byte MESSAGE_COMMAND_VENDORTIMEOUT = 13;
        public const Byte MESSAGE_COMMAND_PROGRAMMEDMEASURECONFIG = 14;
        public const Byte MESSAGE_COMMAND_MEASURESLIMIT = 15;
        public const Byte MESSAGE_COMMAND_REMINEDER = 16;
        public const Byte MESSAGE_COMMAND_SLEEPVOLTAGE = 17;
        public const Byte MESSAGE_COMMAND_FACTORYRESET = 0x70;
        #endregion Message_Commands

        #region Monitoring_Types

        /// <summary>
        /// Record types use 0x01-0x05 and 0x07-0x0A, leaving 0x06 free, and then 0x40. RECORD_NULL
        /// takes 0xFF, the largest byte.
        /// </summary>
        public const Byte RECORD_DAYLYREPO = 0x01;
        public const Byte RECORD_WOSTART = 0x02;
        public const Byte RECORD_WOSTOP = 0x03;
        public const Byte RECORD_GSENSORRAW = 0x04;
        public const Byte RECORD_MEASURE = 0x05;
        public const Byte RECORD_MEASURE_CONF_1 = 0x07;
        public const Byte RECORD_MEASURE_CONF_2 = 0x08;
        public const Byte RECORD_PROXIMITY_TIMESTAMP = 9;
        public const Byte RECORD_PROXIMITY_MAC_ADDRESS = 10;
        public const Byte RECORD_STREAMINGEND = 0x40;
        public const Byte RECORD_NULL = 0xFF;
        /// <summary>
        /// Shares 0x7F with BLE_OTA.
        /// </summary>
        public const Byte MESSAGE_COMMAND_DFUMODE = 0x7F;
        public const Byte EVENT_ID_PROXIMITY_IN = 0x22;
        public const Byte EVENT_ID_PROXIMITY_OUT = 0x23;
        /// <summary>
        /// Each processing flag is a single bit, so a mask is built with |. For example, 0x0001 |
        /// 0x0004 | 0x0100 = 0x0105 sets PROC_GSENSOR_EN_FLAG, PROC_GSENSOR_STEPS_FLAG and
        /// PROC_PPG_EN_FLAG. Bits 0-4, 7 and 8-12 are taken and bits 5 and 6 are free. uint is
        /// needed because 0x0100 and above do not fit a byte.
        /// </summary>
        public const uint PROC_GSENSOR_EN_FLAG = 0x0001;
        public const uint PROC_GSENSOR_RAW_FLAG = 0x0002;
        public const uint PROC_GSENSOR_STEPS_FLAG = 0x0004;
        public const uint PROC_GSENSOR_DISTANCE_FLAG = 0x0008;
        public const uint PROC_GSENSOR_CALORIES_FLAG = 0x0010;
        public const UInt32 PROC_BLE_PROXIMITY_FLAG = 0x0080;
        public const uint PROC_PPG_EN_FLAG = 0x0100;
        public const uint PROC_PPG_MEAN_VALUE_FLAG = 0x0200;
        public const uint PROC_PPG_VOLATILE_FLAG = 0x0400;
        public const uint PROC_PPG_CALORIES_FLAG = 0x0800;
        public const uint PROC_PPG_RAW_FLAG = 0x1000;

        #endregion Monitoring_Types

        #region BLE


        /// <summary>
        /// BLE codes form several sets that reuse small values, so one byte can stand for different
        /// codes in different sets. The set/get commands take 0x00-0x0E, leaving 0x02, 0x07, 0x09
        /// and 0x0A unused.
        /// </summary>
        public const Byte BLE_CMD_SET_HWVERSION = 0x00;
        public const Byte BLE_CMD_SET_DAY_TIME = 0x01;
        public const Byte BLE_CMD_SET_ALARM = 0x03;
        public const Byte BLE_CMD_GET_HWVERSION = 0x04;
        public const Byte BLE_CMD_GET_DAY_TIME = 0x05;
        public const Byte BLE_CMD_GET_DAYMODE = 0x06;
        public const Byte BLE_CMD_GET_MAC = 0X08;
        public const byte BLE_CMD_SETGET_TARGET = 0x0B;
        public const byte BLE_CMD_SET_BODY = 0x0C;
        public const byte BLE_CMD_SET_HOUR = 0x0D;
        public const byte BLE_CMD_SET_RESET = 0x0E;
        /// <summary>
        /// The light codes 0x00, 0x01, 0x05 and 0x06 equal BLE_CMD_SET_HWVERSION,
        /// BLE_CMD_SET_DAY_TIME, BLE_CMD_GET_DAY_TIME and BLE_CMD_GET_DAYMODE, so they form a
        /// separate set.
        /// </summary>
        public const byte BLE_CMD_SET_GREENLIGHT_ON = 0x00;
        public const byte BLE_CMD_SET_GREENLIGHT_OFF = 0x01;
        public const byte BLE_CMD_SET_REDLIGHT_ON = 0x05;
        public const byte BLE_CMD_SET_REDLIGHT_OFF = 0x06;
        public const Byte BLE_CMD_ACTIVITY_COUNT = 0x10;

        /// <summary>
        /// The GETBYSN codes take 0x11-0x1A except 0x15 and 0x16.
        /// </summary>
        public const Byte BLE_CMD_SLEEP_GETBYSN = 0x11;
        public const Byte BLE_CMD_SLEEP_NEW_GETBYSN = 0x12;
        public const Byte BLE_CMD_ACTIVITY_GETBYSN = 0x13;
        public const Byte BLE_CMD_HEARTRATE_GETBYSN = 0x14;
        public const Byte BLE_CMD_HR_GETBYSN = 0x17;
        public const Byte BLE_CMD_SPO2_GETBYSN = 0x18;
        public const Byte BLE_CMD_TP_GETBYSN = 0x19;
        public const Byte BLE_CMD_BP_GETBYSN = 0x1A;

        public const Byte BLE_CMD_MSGIN = 0x20;
        public const Byte BLE_CMD_SET_ALARM2 = 0x2A;
        public const Byte BLE_CMD_ARCHIVE_SWITCH = 0x2B;
        public const Byte BLE_CMD_BLE_DIS_SWITCH = 0x2C;
        public const Byte BLE_CMD_INDIVIDUAL_VIB = 0x2D;
        public const Byte BLE_CMD_VIB_LVL = 0x2E;
        public const Byte BLE_CMD_MSG_SWITCH = 0x2F;
        public const Byte BLE_CMD_BATT_LVL = 0x30;
        public const Byte BLE_CMD_SET_LIST = 0x31;
        public const Byte BLE_CMD_GET_LIST = 0x32;
        public const Byte BLE_CMD_SET_LIST_CTRL = 0x33;
        /// <summary>
        /// 0x3E, between BLE_CMD_TRANS and BLE_CMD_TP_MODE, is BLE_CMD_NOTIFICATION_SOS_READ
        /// further down.
        /// </summary>
        public const Byte BLE_CMD_TRANS = 0x3D;
        public const byte BLE_CMD_TP_MODE = 0x3F;
        public const byte BLE_CMD_BEACON_ZONE = 0x41;
        public const Byte BLE_CMD_CTRL_SCREEN = 0x50;
        public const Byte BLE_CMD_CTRL_KEY = 0x51;
        public const Byte BLE_CMD_CTRL_H_V = 0x52;
        public const Byte BLE_CMD_CTRL_FACTORY_TEST = 0x53;
        public const Byte BLE_CMD_CTRL_TOUCH_VB = 0x54;
        public const Byte BLE_CMD_CTRL_M_E_SWITCH = 0x55;
        public const Byte BLE_CMD_CTRL_HR = 0x56;
        public const Byte BLE_CMD_CTRL_BP = 0x57;
        /// <summary>
        /// BLE_CMD_SEND_BP and BLE_CMD_SEND_GPS (0xD8, 0xD9) are listed among the 0x50-0x5D control
        /// codes but lie far outside that run.
        /// </summary>
        public const Byte BLE_CMD_SEND_BP = 0xD8;
        public const Byte BLE_CMD_SEND_GPS = 0xD9;
        public const Byte BLE_CMD_DATE_FORM_SWITCH = 0x5A;
        public const Byte BLE_CMD_CTRL_HIDE_GAME = 0x5B;
        public const Byte BLE_CMD_CTRL_TWLP = 0x5C;
        public const Byte BLE_CMD_CTRL_SCREEN_BRIGHTNESS = 0x5D;

        /// <summary>
        /// The test codes 0x00 and 0x02 reuse values from the set/get commands.
        /// </summary>
        public const Byte BLE_CMD_TEST_VIBRATION = 0x00;
        public const Byte BLE_CMD_TEST_AXIS = 0x02;
        /// <summary>
        /// The 0x70-0x7F block is filled except for 0x74-0x76. 0x70, 0x71 and 0x72 also appear in
        /// the session, message and streaming groups.
        /// </summary>
        public const Byte BLE_DEVICE_VERSION = 0x70;
        public const Byte BLE_SYNC_FINISH = 0x71;
        public const Byte BLE_PAIR = 0x72;
        public const Byte BLE_GET_PERSON = 0x73;
        public const Byte BLE_SET_HR_RAWDATA = 0x77;
        public const Byte BLE_SET_RSSI = 0x78;
        public const Byte BLE_CUSTOMER_ID = 0x79;
        public const Byte BLE_CMD_CTRL_POWEROFF = 0x7A;
        public const Byte BLE_CMD_CTRL_RESTORE = 0x7B;
        public const Byte BLE_CMD_CTRL_JZTX = 0x7C;
        public const Byte BLE_CLEAR_DATA = 0x7D;
        public const Byte BLE_RESET = 0x7E;
        public const Byte BLE_OTA = 0x7F;
        /// <summary>
        /// Message kinds run 0x00-0x0E and NONE is 0x10, so 0x0F is unassigned.
        /// </summary>
        public const Byte BLE_BLE_CMD_MSG_QQ = 0x00;
        public const Byte BLE_BLE_CMD_MSG_WECHAT = 0x01;
        public const Byte BLE_BLE_CMD_MSG_CALL = 0x02;
        public const Byte BLE_BLE_CMD_MSG_SMS = 0x03;
        public const Byte BLE_BLE_CMD_MSG_FACEBOOK = 0x04;
        public const Byte BLE_BLE_CMD_MSG_TWITTER = 0x05;
        public const Byte BLE_BLE_CMD_MSG_GMAIL = 0x06;
        public const Byte BLE_BLE_CMD_MSG_WHATSAPP = 0x07;
        public const Byte BLE_BLE_CMD_MSG_LINE = 0x08;
        public const Byte BLE_BLE_CMD_MSG_SKYPE = 0x09;
        public const Byte BLE_BLE_CMD_MSG_MESSENGER = 0x0A;
        public const Byte BLE_BLE_CMD_MSG_LINKIN = 0x0B;
        public const Byte BLE_BLE_CMD_MSG_INSTAGRAM = 0x0C;
        public const Byte BLE_BLE_CMD_MSG_VIBER = 0x0D;
        public const Byte BLE_BLE_CMD_MSG_VKONTAKTE = 0x0E;
        public const Byte BLE_BLE_CMD_MSG_NONE = 0x10;
        public const Byte BLE_CMD_NOTIFICATION_KEEPALIVE = 0xBC;
        public const Byte BLE_CMD_NOTIFICATION_SOS = 0xBE;
        public const Byte BLE_CMD_NOTIFICATION_SOS_READ = 0x3E;

        /// <summary>
        /// Bounds for five measures. Every value fits a byte (MAX_HR_VALUE 220 is below 255), so a
        /// limit above 255 would need a wider type than Byte.
        /// </summary>
        public const Byte MIN_HR_VALUE = 40;                        //!< Minimum HR value
        public const Byte MAX_HR_VALUE = 220;                       //!< Maximum HR value
        public const Byte MIN_SAT_VALUE = 60;                       //!< Minimum SAT value
        public const Byte MAX_SAT_VALUE = 100;                      //!< Maximum SAT value
        public const Byte MIN_TEMP_VALUE = 33;                      //!< Minimum TEMP value
        public const Byte MAX_TEMP_VALUE = 50;                      //!< Maximum TEMP value
        public const Byte MIN_BPS_VALUE = 100;                      //!< Minimum BPS value
        public const Byte MAX_BPS_VALUE = 200;                      //!< Maximum BPS value
        public const Byte MIN_BPD_VALUE = 50;                       //!< Minimum BPD value
        public const Byte MAX_BPD_VALUE = 120;                      //!< Maximum BPD value

        #endregion
    }
}
