/*
 * Reads a device's serial number, MAC address and version, or sends it the SET_BLINK write
 * command, over the identity port. Each public call opens a new PortCommander, sends its commands
 * and closes the connection again. Command failures and caught exceptions come back as empty
 * strings or false.
 */
using System;
using CommunicationShared.Constants;
using PortClientShared;
using System.Net;

namespace CommunicationShared
{
    public class JalbetorNeoIdentityEngine
    {
        /// <summary>
        /// Set only between a successful Connect and the matching Disconnect; null otherwise.
        /// </summary>
        protected PortCommander _portCommand;


        /// <summary>
        /// Returns false with all outputs empty if the connection fails. Returns false with serial
        /// and MAC emptied if either read comes back empty. The version may be empty while the call
        /// still succeeds.
        /// </summary>
        public bool GetDeviceSignature(string ipAddress, out string serialNumber, out string macAddress, out string version)
        {
            serialNumber = "";
            macAddress = "";
            version = "";

            if (!Connect(ipAddress))
                return false;

            serialNumber = GetSerialNumber();
            macAddress = GetMacAddress();
            version = GetVersion();

            Disconnect();

            if (string.IsNullOrEmpty(serialNumber) || string.IsNullOrEmpty(macAddress))
            {
                serialNumber = "";
                macAddress = "";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Connects, sends SET_BLINK and disconnects before reporting the command's result.
        /// </summary>
        public bool Show(string ipAddress)
        {
            if (!Connect(ipAddress))
                return false;

            bool res = SetIdentity();

            Disconnect();

            if (!res)
                return false;

            return true;
        }


        /// <summary>
        /// A malformed address makes IPAddress.Parse throw. That exception, like any Init failure,
        /// is caught and gives false with _portCommand set to null.
        /// </summary>
        protected bool Connect(string ipAddress)
        {
            bool success = false;
            try
            {
                _portCommand = new PortCommander();

                _portCommand.Init(IPAddress.Parse(ipAddress), CommunicationShared.Constants.Ports.IDENTITY_PORT);

                success = true;
            }
            catch
            {
                _portCommand = null;
                success = false;
            }
            return success;
        }

        protected void Disconnect()
        {
            if (_portCommand != null)
            {
                _portCommand.Close();
                _portCommand.Dispose();
                _portCommand = null;
            }
        }

        /// <summary>
        /// Returns true only when the command reports IsExecuted; exceptions are swallowed and give
        /// false.
        /// </summary>
        protected bool PerformSetCommand(string mnemonic)
        {
            PortClientShared.Command command = PortClientShared.Command.WriteCommand(mnemonic);
            try
            {
                _portCommand.PerformCommand(command);

                if (command.IsExecuted)
                    return true;
            }
            catch (Exception) { }

            return false;
        }
        /// <summary>
        /// Returns the command's Value when it executed, otherwise an empty string, which
        /// GetDeviceSignature treats as failure for the serial and MAC reads.
        /// </summary>
        protected string PerformGetCommand(string mnemonic)
        {
            PortClientShared.Command command = PortClientShared.Command.ReadCommand(mnemonic);
            try
            {
                _portCommand.PerformCommand(command);

                if (command.IsExecuted)
                    return command.Value;
            }
            catch (Exception) { }

            return "";
        }
        
        protected bool SetIdentity()
        {
            return PerformSetCommand(IdentityCommands.SET_BLINK);
        }
        protected string GetSerialNumber()
        {
            return PerformGetCommand(IdentityCommands.GET_SERIAL);
        }
        protected string GetMacAddress()
        {
            return PerformGetCommand(IdentityCommands.GET_MAC);
        }
        protected string GetVersion()
        {
            return PerformGetCommand(IdentityCommands.GET_VERSION);
        }
        
    }
}
