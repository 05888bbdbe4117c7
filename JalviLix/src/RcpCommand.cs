/*
 * Maps short command names to parameter strings for camera commands. Each RcpCommand builds one
 * instance of every iRcpCommand implementation in its constructor, and GetRcpCommand returns the
 * first whose Name equals the requested name. Each getCmd returns key=value pairs joined by &
 * (command, type, direction, num, payload). Only SET.OBJECT and GET_VIPROC_TASK_NAMES use their
 * argument; all other commands return a fixed string.
 */
using System;
using System.Collections;

namespace JalviLix
{

    /*  Ixdalin defined commands:
     *      GET
     *      SET
     *      
     *  
     *      iTrack commands      
     *      SET.OFF                              = "command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=0"                                        
     *      GET.MODE                             = "command=0x0b40&type=T_OCTET&direction=READ&num=1";
     *      SET.AUTO                             = "command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=1";         
     *      SET.CLICK                            = "command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=2";
     *      SET.OBJECT                           = command=0x0b2d&type=T_DWORD&direction=WRITE&payload= 0xegsdad;   
     *      GET.STATUS                           = "command=0x0b86&type=T_OCTET&direction=READ&num=1";
     *      
     *      
     *      SNOW PLOW Wiper Blade commands       = "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040241030003"
     *      SNOW PLOW Illumination commands      = "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040410020003"
     */

    public class RcpCommand
    {
        public static String IxdalinGetCommand = "GET:rcp.xml";
        /// <summary>
        /// Non-generic list, so GetRcpCommand casts each element to iRcpCommand in its foreach; it
        /// is filled only by the constructor and is not changed afterwards.
        /// </summary>
        private readonly ArrayList _listOfRcpCmds = new ArrayList();

        public RcpCommand()
        {
            // Registration runs once per RcpCommand instance, so each instance holds its own 23
            // command objects.
            AddAvailableCommands();
        }

        /// <summary>
        /// Insertion order decides which entry wins if two commands ever share a Name, because
        /// lookup stops at the first match; the 23 current names are all distinct.
        /// </summary>
        private void AddAvailableCommands()
        {
            //specific SNOW PLOW rcp. commands
            _listOfRcpCmds.Add(new iTrackOff());
            _listOfRcpCmds.Add(new iTrackAuto());
            _listOfRcpCmds.Add(new iTrackClick());
            _listOfRcpCmds.Add(new iTrackObject());
            _listOfRcpCmds.Add(new iTrackMode());
            _listOfRcpCmds.Add(new iTrackStatus());

            _listOfRcpCmds.Add(new MicWiperOFF());
            _listOfRcpCmds.Add(new MicWiperON());
            _listOfRcpCmds.Add(new MicWiperIntermittent());
            _listOfRcpCmds.Add(new MicWiperONESHOT());
            _listOfRcpCmds.Add(new MicWiperWasherOFF());
            _listOfRcpCmds.Add(new MicWiperWasherON());
            _listOfRcpCmds.Add(new MicWasherOFF());
            _listOfRcpCmds.Add(new MicWasherON());
            _listOfRcpCmds.Add(new MicWhiteLightOFF());
            _listOfRcpCmds.Add(new MicWhiteLightON());
            _listOfRcpCmds.Add(new MicIROFF());
            _listOfRcpCmds.Add(new MicIRON());
            _listOfRcpCmds.Add(new MicIRAuto());
            _listOfRcpCmds.Add(new MicIRAutoCovert());

            _listOfRcpCmds.Add(new GetMicIlluminCapabilities());
            _listOfRcpCmds.Add(new GetCameraType());

            _listOfRcpCmds.Add(new GetViprocTaskNames());
        }

        /// <summary>
        /// Linear search using case-sensitive ordinal ==; e.g. "SET.AUTO" finds iTrackAuto, but
        /// "set.auto" and any unknown name return null, so callers must check for null before
        /// calling getCmd.
        /// </summary>
        public iRcpCommand GetRcpCommand(String name, int numdesc = 0)
        {
            foreach (iRcpCommand cmd in _listOfRcpCmds)
            {
                if (cmd.Name == name)
                {
                    return cmd;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Shares command 0x0b40 with GET.MODE, SET.AUTO and SET.CLICK; the three write variants differ
    /// only in payload 0, 1 or 2.
    /// </summary>
    internal class iTrackOff : iRcpCommand
    {
        /// <summary>
        /// Each Name is the key GetRcpCommand compares against, so renaming one breaks lookups by
        /// the old name.
        /// </summary>
        public string Name => "SET.OFF";

        /// <summary>
        /// Ignores cmd; the interface's "" default applies only when the call is made through an
        /// iRcpCommand reference.
        /// </summary>
        public String getCmd(String cmd)
        {
            return "command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=0";
        }
    }

    /// <summary>
    /// Reads instead of writing, with num=1 and no payload.
    /// </summary>
    internal class iTrackMode : iRcpCommand
    {
        public string Name => "GET.MODE";

        public String getCmd(String cmd)
        {
            return "command=0x0b40&type=T_OCTET&direction=READ&num=1";
        }
    }

    internal class iTrackAuto : iRcpCommand
    {
        public string Name => "SET.AUTO";

        public String getCmd(String cmd)
        {
            return "command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=1";
        }
    }

    internal class iTrackClick : iRcpCommand
    {
        public string Name => "SET.CLICK";

        public String getCmd(String cmd)
        {
            return "command=0x0b40&type=T_OCTET&direction=WRITE&num=1&payload=2";
        }
    }

    /// <summary>
    /// Appends cmd verbatim as the payload, with no num field and no checking; e.g.
    /// getCmd("0x00000005") ends in &amp;payload=0x00000005, while the interface default "" leaves
    /// payload= empty.
    /// </summary>
    internal class iTrackObject : iRcpCommand
    {
        public string Name => "SET.OBJECT";

        public String getCmd(String cmd)
        {
            return "command=0x0b2d&type=T_DWORD&direction=WRITE&payload=" + cmd;
        }
    }

    /// <summary>
    /// Uses its own command number and reads one octet, like GET.MODE.
    /// </summary>
    internal class iTrackStatus : iRcpCommand
    {
        public string Name => "GET.STATUS";

        public String getCmd(String cmd)
        {
            return "command=0x0b86&type=T_OCTET&direction=READ&num=1";
        }
    }

    /// <summary>
    /// This class and every Mic* and Get* class that follows, except GetViprocTaskNames, write
    /// command 0x09a5 with type P_OCTET and differ only in their fixed payload hex string; editing
    /// a payload changes what is produced for that name only.
    /// </summary>
    internal class MicWiperOFF : iRcpCommand
    {
        public string Name => "MICWIPER_OFF";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040241030000";
        }
    }

    internal class MicWiperON : iRcpCommand
    {
        public string Name => "MICWIPER_ON";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040241030001";
        }
    }

    internal class MicWiperIntermittent : iRcpCommand
    {
        public string Name => "MICWIPER_INTERMITTENT";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040241020002";
        }
    }

    internal class MicWiperONESHOT : iRcpCommand
    {
        public string Name => "MICWIPER_ONESHOT";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040241030003";
        }
    }

    internal class MicWhiteLightOFF : iRcpCommand
    {
        public string Name => "MICWHITE_LIGHT_OFF";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040415020000";
        }
    }

    internal class MicWhiteLightON : iRcpCommand
    {
        public string Name => "MICWHITE_LIGHT_ON";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040415020001";
        }
    }

    internal class MicIROFF : iRcpCommand
    {
        public string Name => "MIC_IR_OFF";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040410020000";
        }
    }

    internal class MicIRON : iRcpCommand
    {
        public string Name => "MIC_IR_ON";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040410020001";
        }
    }

    internal class MicIRAuto : iRcpCommand
    {
        public string Name => "MIC_IR_AUTO";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040410020002";
        }
    }

    internal class MicIRAutoCovert : iRcpCommand
    {
        public string Name => "MIC_IR_AUTOCOVERT";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040410020003";
        }
    }

    /// <summary>
    /// The washer and wiper-washer pairs follow the same pattern: fixed strings, argument ignored,
    /// OFF and ON differing only in the payload.
    /// </summary>
    internal class MicWiperWasherOFF : iRcpCommand
    {
        public string Name => "MICWIPER_WASHER_OFF";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040240020000";
        }
    }

    internal class MicWiperWasherON : iRcpCommand
    {
        public string Name => "MICWIPER_WASHER_ON";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040240020001";
        }
    }

    internal class MicWasherOFF : iRcpCommand
    {
        public string Name => "MIC_WASHER_OFF";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040242020000";
        }
    }

    internal class MicWasherON : iRcpCommand
    {
        public string Name => "MIC_WASHER_ON";

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x8100040242020001";
        }
    }

    /// <summary>
    /// Despite its Get-style name, this sends direction=WRITE with a payload shorter than those of
    /// the commands above it.
    /// </summary>
    internal class GetMicIlluminCapabilities : iRcpCommand
    {
        public string Name => "MIC_ILLUMIN_CAPA"; // Device => SG / AVF

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x810004041201";
        }
    }

    /// <summary>
    /// Same form as MIC_ILLUMIN_CAPA: a write on command 0x09a5 with a short fixed payload, and the
    /// argument is ignored.
    /// </summary>
    internal class GetCameraType : iRcpCommand
    {
        public string Name => "GET_CAMERA_TYPE"; // Device check

        public String getCmd(String cmd)
        {
            return "command=0x09a5&type=P_OCTET&direction=WRITE&num=1&payload=0x810004022001";
        }
    }
    internal class GetViprocTaskNames : iRcpCommand
    {
        public string Name => "GET_VIPROC_TASK_NAMES"; // read view processing task id as string (0x0b2b)

        public String getCmd(String cmd)
        {
            // Appends cmd as the num value; e.g. getCmd("4") ends in &num=4, while the interface
            // default "" leaves num= empty.
            return "command=0x0b2b&type=P_OCTET&direction=READ&num=" + cmd;
        }
    }
}
