/*
 * Program sequences of the NBL family of instruments, run through
 * ModbusGarlaviaMaster.RunProgramSequence.
 */
namespace Modbus.Garlavia.NBL
{
    public static class NBLProgramSequenceCodes
    {
        /// <summary>
        /// Erases the event log. Param_Start begins the erase; Param_GetStatus asks how far it is,
        /// Result_InProgress until it is done.
        /// </summary>
        public static class EraseEventLog
        {
            public const ushort Code = 0x0201;
            public const ushort Param_Start = 1;
            public const ushort Param_GetStatus = 2;
            public const ushort Result_Successful = 1;
            public const ushort Result_InProgress = 3;
        }
    }
}
