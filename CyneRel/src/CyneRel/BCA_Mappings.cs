/*
 * Holds one static lookup table from the numeric rule type reported by the camera to a display
 * name, used when the analytics event's type text is built.
 */
using System.Collections.Generic;

namespace CyneRel
{
    public class BCA_Mappings
    {
        public BCA_Mappings()
        {

        }

        /// <summary>
        /// Keys are not contiguous: 4, 12, 20 to 39 and any value above 42 are absent. The response
        /// handler turns a missing type into "Unknown Type: n" instead of failing.
        /// </summary>
        static public Dictionary<uint, string> ruleTypes = new Dictionary<uint, string>
                                            {
                                              {1, "Object in field"},
                                              {2, "Line crossing"},
                                              {3, "Loitering"},
                                              {5, "Condition Change"},
                                              {6, "Following Route"},
                                              {7, "Tampering"},
                                              {8, "Removed Object"},
                                              {9, "IdleObject"},
                                              {10, "Entering Field"},
                                              {11, "Leaving Field"},
                                              {13, "Similarity Search"},
                                              {14, "Crowd Detection"},
                                              {15, "Counter"},
                                              {16, "BEV people counter"},
                                              {17, "Line Counter"},
                                              {18, "Occupancy"},
                                              {19, "Man over Board"},
                                              {40, "Flow In Field"},
                                              {41, "Counter Flow In Field"},
                                              {42, "Motion In Field"}
                                            };

    }
}
