namespace JalviLix
{
    /// <summary>
    /// Iterfaces for rcp commands supported by Ixdalin IP cameras
    /// </summary>
    public interface iRcpCommand
    {
        /// <summary>
        /// Get name of parameter
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Encode command
        /// </summary>
        /// <param name="cmd">Command like</param>
        /// <returns></returns>
        string getCmd(string cmd = "");
    }
}
