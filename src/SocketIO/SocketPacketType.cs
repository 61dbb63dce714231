/*
 * Socket packet types numbered from CONNECT 0 to CONTROL 7, with UNKNOWN as -1.
 */
namespace SocketIO {
    
    public enum SocketPacketType {
        
		UNKNOWN = -1,
		CONNECT = 0,
		DISCONNECT = 1,
		EVENT = 2,
		ACK = 3,
		ERROR = 4,
		BINARY_EVENT = 5,
		BINARY_ACK = 6,
		CONTROL = 7
    }
}
