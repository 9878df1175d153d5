/*
 * The result of every Modbus call: NoError, one of the exception codes a slave answers with, or
 * a fault the master found itself (no answer, a damaged or unexpected answer, a closed port).
 */
namespace Modbus
{
    public static class ModbusErrors
    {
        public enum ModbusErrorCodes
        {
            NoError = 0,
            _1_IllegalFunction = 1,
            _2_IllegalDataAddress = 2,
            _3_IllegalDataValue = 3,
            _4_SlaveDeviceFailure = 4,
            _5_Acknowledge = 5,
            _6_SlaveDeviceBusy = 6,
            /// <summary>A request or answer is not of the length it must have.</summary>
            _7_LengthIsWrong = 7,
            /// <summary>Nothing, or too little, came back within the read timeout.</summary>
            NoResponse = 8,
            CrcError = 9,
            /// <summary>An answer from another address or for another function, or one that
            /// does not parse.</summary>
            BadResponse = 10,
            PortNotOpen = 11,
            /// <summary>Any other exception code, or a refusal with no code of its own.</summary>
            UnknownErrorCode = 15,
        }

        public static string CodeToString(ModbusErrorCodes code)
        {
            switch (code)
            {
                case ModbusErrorCodes.NoError:
                    return "No error";
                case ModbusErrorCodes._1_IllegalFunction:
                    return "Illegal function";
                case ModbusErrorCodes._2_IllegalDataAddress:
                    return "Illegal data address";
                case ModbusErrorCodes._3_IllegalDataValue:
                    return "Illegal data value";
                case ModbusErrorCodes._4_SlaveDeviceFailure:
                    return "Slave device failure";
                case ModbusErrorCodes._5_Acknowledge:
                    return "Acknowledge";
                case ModbusErrorCodes._6_SlaveDeviceBusy:
                    return "Slave device busy";
                case ModbusErrorCodes._7_LengthIsWrong:
                    return "Length is wrong";
                case ModbusErrorCodes.NoResponse:
                    return "No response from device";
                case ModbusErrorCodes.CrcError:
                    return "CRC error in response";
                case ModbusErrorCodes.BadResponse:
                    return "Invalid or unexpected response";
                case ModbusErrorCodes.PortNotOpen:
                    return "Port not open";
                case ModbusErrorCodes.UnknownErrorCode:
                    return "Unknown error code";
                default:
                    return string.Format("Unknown error code {0}", (int)code);
            }
        }
    }
}
