using System;
using VideoOS.Platform;

namespace JalviLix
{
    public class MetadataExtractor
    {
        /// <summary>
        /// Extract metadata of a live stream
        /// </summary>
        /// <param name="origData">Live stream metadata data</param>
        /// <param name="raw">Plugin chosen a live stre only displays metadat inside OriginalData</param>
        /// <returns></returns>
        public static byte[] GetVCData(string origData, ref bool raw)
        {
            // Stays null until a block is decoded, so input with no matching block returns null.
            byte[] data = null;
            int metaDataPos = 0;
            // Set to 12 by the tt:data fallback and kept for all later blocks. That many leading
            // bytes of each decoded block are dropped.
            int fix = 0;
            while (true)
            {
                try
                {
                    string key = "OriginalData";
                    // Searching from the previous closing tag makes each pass pick up the next
                    // block.
                    int start = origData.IndexOf("<" + key + ">", metaDataPos);
                    int stop = origData.IndexOf("</" + key + ">", start + 1);
                    // Skips the opening tag: "<OriginalData>" is 12 + 2 = 14 characters.
                    int offset = key.Length + 2;
                    raw = true;
                    // OriginalData blocks come first. tt:data is tried only when no complete
                    // OriginalData pair remains.
                    if (start == -1 || stop == -1)
                    {
                        key = "tt:data";
                        start = origData.IndexOf("<" + key + ">", metaDataPos);
                        stop = origData.IndexOf("</" + key + ">", start + 1);
                        offset = key.Length + 2;
                        fix = 12;
                    }

                    if (start != -1 && stop != -1)
                    {
                        // Invalid Base64, or a block shorter than fix bytes, throws and ends the
                        // whole extraction with null.
                        byte[] thisData = Convert.FromBase64String(origData.Substring(start + offset, stop - (start + offset)));
                        var oldDataSize = 0;
                        if (data == null)
                        {
                            data = new byte[thisData.Length - fix]; // skip over first part of datagramLength
                        }
                        else
                        {
                            oldDataSize = data.Length;
                            // Blocks are appended in document order. For example, tt:data blocks
                            // of 20 and 30 bytes give 8 + 18 = 26 bytes.
                            Array.Resize(ref data, data.Length + thisData.Length - fix);
                        }
                        Buffer.BlockCopy(thisData, fix, data, oldDataSize, thisData.Length - fix);
                    }
                    else
                    {
                        return data;
                    }

                    metaDataPos = stop;
                }
                catch (Exception ex)
                {
                    // Any failure, including a null origData, is logged and returns null, dropping
                    // blocks already gathered.
                    EnvironmentManager.Instance.Log(true, "Ixdalin metadata extractor", "Cannot extract metadata " + ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Extract configuration for creating BvcaConfiguraiton.
        /// BvcaConfiguraiton is not available to the plugins.
        /// Use this method to extract rule configuration.
        /// </summary>
        /// <param name="vcaConfig">Ixdalin remote client VCA Rule Configuration</param>
        /// <returns>Rule configuration which is passed to BvcaConfiguraiton</returns>
        public static byte[] GetRuleConfig(byte[] vcaConfig)
        {
            try
            {
                // get camera sw version
                ushort cameraSwVersion = BitConverter.ToUInt16(vcaConfig, 6);
                // Swaps the two bytes so a big-endian field reads correctly on a little-endian
                // host: 0x00 0x04 gives 4.
                cameraSwVersion = (ushort)(((cameraSwVersion & 0x00ff) << 8) | ((cameraSwVersion & 0xff00) >> 8));

                // get mic version form rule config
                ushort micSwVersion = BitConverter.ToUInt16(vcaConfig, 6 + 2 + cameraSwVersion + 2);
                // With a camera length of 4 this field sits at offset 6 + 2 + 4 + 2 = 14. Bytes
                // 0x00 0x10 give 16, decremented to 15, so 15 bytes are copied from offset 17.
                micSwVersion = (ushort)(((micSwVersion & 0x00ff) << 8) | ((micSwVersion & 0xff00) >> 8));
                // min SDW rule config start at head of micSWversion so move head up to it
                micSwVersion--;

                // allocate new buffer
                var bvcaconfignew = new byte[micSwVersion];
                // exclude 2 first bytes (contains size of version number)
                Array.ConstrainedCopy(vcaConfig,
                                6 + 2 + cameraSwVersion + 2 + 2 + 1,
                                bvcaconfignew,
                                0,
                                micSwVersion);
                return bvcaconfignew;
            }
            catch (Exception)
            {
                // A null input, or a buffer too short for the lengths read, returns null without
                // logging.
                return null;
            }
        }
    }
}
