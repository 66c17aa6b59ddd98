/// <summary>
/// Enums for a packet protocol: COMM_RESULT names send and receive outcomes, ERROR lists codes 1 to
/// 6, and INSTRUCTION gives instruction values. PKT_INDEX gives byte offsets in a packet: header at
/// 0 to 2, then a reserved byte, ID at 4, length low at 5 and high at 6, instruction at 7, and
/// parameters from 8.
/// </summary>
public enum COMM_RESULT
{
    UNKNOWN			= 0,
    TX_SUCCESS		= 1,
    TX_FAIL			= 2,
    RX_SUCCESS		= 3,
    RX_TIMEOUT		= 4,
    RX_CORRUPT		= 5,
}

public enum ERROR
{
    FAIL_ERROR			= 0x01,
    INSTRUCTION_ERROR	= 0x02,
    CRC_ERROR			= 0x03,
    DATA_RANGE_ERROR	= 0x04,
    DATA_LENGTH_ERROR	= 0x05,
    DATA_LIMIT_ERROR	= 0x06,
};

public enum INSTRUCTION
{
    PING					= 1,
    READ					= 2,
    WRITE					= 3,
    REG_WRITE				= 4,
    ACTION					= 5,
    FACTORY_RESET			= 6,
    REBOOT					= 8,
    SYSTEM_WRITE			= 13,
    SYSTEM_WRITE_STREAM		= 14,
    STATUS					= 0x55,
    READ_STREAM				= 0x72,
    WRITE_STREAM			= 0x73,
    SYNC_READ				= 0x82,
    SYNC_WRITE				= 0x83,
    BULK_READ				= 0x92,
    BULK_WRITE				= 0x93,
};

public enum PKT_INDEX
{
    HEADER0			= 0,
    HEADER1			= 1,
    HEADER2			= 2,
    RESERVED		= 3,
    ID				= 4,
    LENGTH_L		= 5,
    LENGTH_H		= 6,
    INSTRUCTION		= 7,
    PARAMETER		= 8,
};
