/*
 * Logging category strings. BoundingBox appends LOG_BB to BCA_Definition.StaticName to label its
 * exception log entries.
 */
namespace FenmeFen.Client
{
    class LoggingLevel
    {
        // * Different Logging levels can be added here. 

        public static string LOG_GENERAL = "BIT_Plugin_General";
        public static string LOG_ADMIN = "BIT_Plugin_Admin";
        public static string LOG_CLIENT = "BIT_Plugin_Client";
        public static string LOG_EVTSRV = "BIT_Plugin_Event_Server";
        public static string LOG_VCDDEC = "BIT_Plugin_VCD_Decoder";
        public static string LOG_BB = "BIT_Plugin_BoundingBox";
    }
}
