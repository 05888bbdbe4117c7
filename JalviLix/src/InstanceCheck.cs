using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Runtime.InteropServices;

namespace JalviLix
{
    /// <summary>
    /// Allow for checking that a duplicate plugin is started
    /// </summary>
    public class InstanceCheck
    {
        private static readonly List<NamedPipeServerStream> _pipeServers = new List<NamedPipeServerStream>();

        /// <summary>
        /// Check existance of a named pipe, used to check if a plugin instance is already running.
        /// The pipe stays open until the process ends, so a later instance finds the name taken.
        /// </summary>
        /// <param name="pipename">Name of the pipe the plugin will use</param>
        /// <returns>True of this is the first instance of the plugin</returns>
        public static bool IsFirstInstance(string pipename)
        {
            try
            {
                var pipeServer = new NamedPipeServerStream(pipename, PipeDirection.Out, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
                _pipeServers.Add(pipeServer);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
