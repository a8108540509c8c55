// Plain in-process stand-in for the OPC UA stack: the access level bits of a variable.
namespace Opc.Ua
{
    public static class AccessLevels
    {
        public const byte None = 0;
        public const byte CurrentRead = 1;
        public const byte CurrentWrite = 2;
        public const byte CurrentReadOrWrite = 3;
        public const byte HistoryRead = 4;
    }
}
