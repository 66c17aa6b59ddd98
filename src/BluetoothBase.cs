/*
 * Implements packet exchange and text reads over a serial-like link whose transport members are
 * supplied by subclasses. Packet commands (ping, read, write, sync read and sync write) build a
 * request. _TxRxPacketAsync sends it through _TxPacketAsync, which stuffs the packet, writes the
 * header and CRC, clears pending input and sends it. It then receives through _RxPacketAsync,
 * which realigns on the FF FF FD header and checks the CRC. Coroutines return results through
 * Coroutine* holder objects and are all started on the static MonoBehaviour, so a constructor must
 * run before any of them. Waits are bounded by the Dynamixel packet timer, set after each send,
 * and by ReadTimeout, which is counted in frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Subclasses supply the transport (connection, raw Write, BufferCount, timeouts); everything here
/// is built on those members plus ReadByte and readBuffer.
/// </summary>
public abstract class BluetoothBase
{
    /// <summary>
    /// Fixed GATT identifiers for one service and its transmit and receive characteristics, kept as
    /// constants for BLE transports.
    /// </summary>
    public static class BleUUID
	{
		public const string service = "6E400001-B5A3-F393-E0A9-E50E24DCCA9E";
		public const string txCharacteristic = "6E400002-B5A3-F393-E0A9-E50E24DCCA9E";
		public const string rxCharacteristic = "6E400003-B5A3-F393-E0A9-E50E24DCCA9E";
	}

	/// <summary>
	/// Byte offsets inside a packet: three header bytes, a reserved byte, ID, little-endian length,
	/// instruction, then parameters from index 8. The length field counts everything after itself,
	/// so a whole packet is length + 7 bytes.
	/// </summary>
	const int PKT_HEADER0 = 0;
	const int PKT_HEADER1 = 1;
	const int PKT_HEADER2 = 2;
	const int PKT_RESERVED = 3;
	const int PKT_ID = 4;
	const int PKT_LENGTH_L = 5;
	const int PKT_LENGTH_H = 6;
	const int PKT_INSTRUCTION = 7;
	const int PKT_PARAMETER0 = 8;

	/// <summary>
	/// Packets sent to this ID address every device; _TxRxPacketAsync waits for no reply to them
	/// except for bulk read.
	/// </summary>
	const byte BROADCAST_ID = 0xfe;
	const byte INST_PING = 0x01;
	const byte INST_READ = 0x02;
	const byte INST_WRITE = 0x03;
	const byte INST_SYNC_WRITE = 0x83;
	const byte INST_BULK_READ = 0x92;

	/// <summary>
	/// Static, so the MonoBehaviour passed to the most recently constructed instance runs the
	/// coroutines of every instance.
	/// </summary>
	static protected MonoBehaviour mono;
	public bool isMicroUSB = false;
	public bool isEnablingBluetooth = false;
	public bool isEnabledBluetooth = false;
	public bool isStartingPacketDownload = false;
	public bool isExitingPacketDownload = false;
	public bool isStartingStringDownload = false;
	public bool isExitingStringDownload = false;
	public bool isDownloadingBigData = false;
	public int currentProgress;

	public bool clickedDisconnect = false;
	public bool isConnectingBluetooth = false;

	public BluetoothBase( MonoBehaviour mono )
	{
		BluetoothBase.mono = mono;
	}

	/// <summary>
	/// Shared six-byte buffer rewritten by each MakeRC100Packet call, so readers see only the
	/// latest key.
	/// </summary>
	static public byte[] rc100Packet = new byte[ 6 ];

	static public bool IsConnected { get; set; }

	static public bool ResultAndroidConnected { get; set; }

	public BluetoothGeneration BluetoothType { get; set; }

	static public int ReadErrorCount { get; set; }

	/// <summary>
	/// Received bytes consumed one at a time by the base ReadByte and emptied by DiscardInBuffer.
	/// </summary>
	protected Queue<byte> readBuffer = new Queue<byte>();

	/// <summary>
	/// Replaced with a fresh object by each PingController call and filled only if that ping
	/// succeeds.
	/// </summary>
	static public PingInfo controllerPing = null;

	/// <summary>
	/// Null labels are skipped; each label's color key and text follow the matching IsSupported
	/// flag.
	/// </summary>
	public void SupportInfo( UILabel bleLabel, UILabel classicLabel )
	{
		if( bleLabel != null )
		{
			bleLabel.GetComponent<ColorController>().SetColorKey( IsSupportedBLE ? "green" : "red" );
			bleLabel.GetComponent<UIChangableLocalize>().ResetKey();
			bleLabel.text = IsSupportedBLE ? "Supported BT-410." : "Not Supported BT-410.";
		}
		if( classicLabel != null )
		{
			classicLabel.GetComponent<ColorController>().SetColorKey( IsSupportedClassic ? "green" : "red" );
			classicLabel.GetComponent<UIChangableLocalize>().ResetKey();
			classicLabel.text = IsSupportedClassic ? "Supported BT-210 & BT-110." : "Not Supported BT-210 & BT-110.";
		}
	}

	/// <summary>
	/// The request is 10 bytes (length field 3: instruction plus two CRC bytes). The expected reply
	/// is 14 bytes: header through instruction, one status byte, two model bytes, one firmware byte
	/// and the CRC.
	/// </summary>
	public IEnumerator PingDxlAsync( CoroutineCommResult result, int id, PingInfo ping )
	{
		byte[] txpacket = new byte[ 10 ];
		CoroutineByteArray rxpacket = new CoroutineByteArray( 14 );

		txpacket[ PKT_ID ] = (byte) id;
		txpacket[ PKT_LENGTH_L ] = 3;
		txpacket[ PKT_LENGTH_H ] = 0;
		txpacket[ PKT_INSTRUCTION ] = INST_PING;

		yield return mono.StartCoroutine( _TxRxPacketAsync( result, txpacket, rxpacket ) );

		// A successful receive of any other length is treated as a stray packet, and receiving
		// repeats until a 14-byte packet arrives or a receive fails.
		while( result.data == COMM_RESULT.RX_SUCCESS && rxpacket.data.Length != 14 )
		{
			rxpacket = new CoroutineByteArray( 14 );
			yield return mono.StartCoroutine( _RxPacketAsync( result, rxpacket ) );
			Debug.LogWarning( result + ":" + rxpacket.data.Length );
            
			if( result.data != COMM_RESULT.RX_SUCCESS )
			{
				PrintData( rxpacket.data );
			}
		}

		// Broadcast pings leave ping untouched; the model is read from indexes 9 and 10 (low byte
		// first) and the firmware from 11, skipping the status byte at PKT_PARAMETER0.
		if( result.data == COMM_RESULT.RX_SUCCESS && id != BROADCAST_ID )
		{
			PrintData( rxpacket.data );
			ping.id = rxpacket.data[ PKT_ID ];
			ping.modelNumber = Dynamixel.makeWord( rxpacket.data[ PKT_PARAMETER0 + 1 ], rxpacket.data[ PKT_PARAMETER0 + 2 ] );
			ping.firmwareVersion = rxpacket.data[ PKT_PARAMETER0 + 3 ];
		}
	}

	public IEnumerator PingController( CoroutineCommResult result )
	{
		// Discards pending input so old bytes cannot be taken as the reply, then pings ID 200 into
		// a new controllerPing.
		DiscardInBuffer( true );
		controllerPing = new PingInfo();
		yield return mono.StartCoroutine( PingDxlAsync( result, 200, controllerPing ) );
	}

	/// <summary>
	/// Sends one broadcast ping and collects whatever replies arrive in a single read. It then
	/// splits that read into 14-byte replies and appends one PingInfo for each reply whose CRC
	/// matches.
	/// </summary>
	public IEnumerator BroadcastPing( CoroutineCommResult result, CoroutinePingList pingList )
	{
		int rxLength = 0;
		int waitLength = 0;
		byte[] txPacket = new byte[ 10 ];
		CoroutineByteArray rxpacket = new CoroutineByteArray( 378 );
		CoroutineInt rxValidLength = new CoroutineInt();

		txPacket[ PKT_ID ] = BROADCAST_ID;
		txPacket[ PKT_LENGTH_L ] = 3;
		txPacket[ PKT_LENGTH_H ] = 0;
		txPacket[ PKT_INSTRUCTION ] = INST_PING;

		DiscardInBuffer( true );
		yield return mono.StartCoroutine( _TxPacketAsync( result, txPacket ) );
		if( result.data != COMM_RESULT.TX_SUCCESS )
		{
			yield break;
		}

		// Reading starts when 378 bytes (27 full 14-byte replies) are buffered or when the 1000.0
		// packet timeout set next expires, whichever comes first.
		waitLength = 378;
		Dynamixel.SetPacketTimeout( 1000.0 );

		while( true )
		{
			if( Dynamixel.IsPacketTimeout() || BufferCount >= waitLength )
			{
				// ReadExistingAsync can itself keep waiting up to ReadTimeout for the rest of the
				// 378 bytes, and reports how many it stored in rxValidLength.
				yield return mono.StartCoroutine( ReadExistingAsync( rxpacket, rxValidLength ) );
				rxLength = rxValidLength.data;
				break;
			}
			yield return null;
		}

		if( rxLength == 0 )
		{
			result.data = COMM_RESULT.RX_TIMEOUT;
			yield break;
		}

		// Each pass either consumes a reply at offset 0 or shifts the buffer so the next header
		// lands at offset 0; it stops once fewer than 14 bytes remain.
		while( true )
		{
			// This check runs on the first pass and after every shift; here result becomes
			// RX_CORRUPT even if replies were already added to pingList.
			if( rxLength < 14 )	// 1SET
			{
				Debug.Log( "broad castPing : packet timeout " + rxLength + ":" + 14 );
				result.data = COMM_RESULT.RX_CORRUPT;
				yield break;
			}

			int idx = 0;
			// Scans for the FF FF FD header; if none is found, idx stops at rxLength - 2, so the
			// shift below keeps just the last two bytes.
			while( idx < rxLength - 2 )
			{
				if( rxpacket.data[ idx ] == 0xff && rxpacket.data[ idx + 1 ] == 0xff && rxpacket.data[ idx + 2 ] == 0xfd )
				{
					break;
				}
				else
				{
					idx++;
				}
			}
			if( idx == 0 )
			{
				// The CRC of a 14-byte reply sits at bytes 12 and 13 (low byte first) and covers
				// bytes 0 to 11.
				ushort crc = Dynamixel.makeWord( rxpacket.data[ PKT_PARAMETER0 + 4 ], rxpacket.data[ PKT_PARAMETER0 + 5 ] );
				if( Dynamixel.UpdateCRC( 0, rxpacket.data, 12 ) == crc )
				{
					result.data = COMM_RESULT.RX_SUCCESS;
					pingList.data.Add( new PingInfo() );
					pingList.data[ pingList.data.Count - 1 ].id = rxpacket.data[ PKT_ID ];
					pingList.data[ pingList.data.Count - 1 ].modelNumber = Dynamixel.makeWord( rxpacket.data[ PKT_PARAMETER0 + 1 ], rxpacket.data[ PKT_PARAMETER0 + 2 ] );
					pingList.data[ pingList.data.Count - 1 ].firmwareVersion = rxpacket.data[ PKT_PARAMETER0 + 3 ];
					// Drops the 14 consumed bytes; e.g. 42 received bytes become 28, with the
					// second reply now at offset 0.
					Array.Copy( rxpacket.data, PKT_PARAMETER0 + 6, rxpacket.data, 0, rxLength - ( PKT_PARAMETER0 + 6 ) );
					rxLength -= ( PKT_PARAMETER0 + 6 );
				}
				else
				{
					result.data = COMM_RESULT.RX_CORRUPT;
					Debug.Log( "broadcastPing : CRC corrupt" );
					// On a CRC mismatch only the 3 header bytes are dropped, so the next scan
					// looks for a header inside the rejected bytes.
					Array.Copy( rxpacket.data, 0 + 3, rxpacket.data, 0, rxLength - ( 0 + 3 ) );
					rxLength -= ( 0 + 3 );
				}
				
				if( rxLength < 14 )	// 1SET
				{
					break;
				}
			}
			else
			{
				// Moves the header found at idx to the front; the CRC branch handles it on the
				// next pass.
				Array.Copy( rxpacket.data, idx, rxpacket.data, 0, rxLength - idx );
				rxLength -= idx;
			}
		}
	}

	/// <summary>
	/// Reports the link usable if writing one zero byte throws nothing; that byte does go out
	/// through the transport's Write.
	/// </summary>
	public bool CheckAlive()
	{
		try
		{
			this.Write( new byte[ 1 ], 1, false );
			return true;
		}
		catch( Exception )
		{
			return false;
		}
	}

	/// <summary>
	/// Any exception from the transport's Write becomes false and is not logged; the string
	/// overload below behaves the same.
	/// </summary>
	public bool WriteSafe( byte[] buffer, int count, bool debug = true )
	{
		try
		{
			this.Write( buffer, count, debug );
			return true;
		}
		catch( TimeoutException )
		{
			return false;
		}
		catch( IOException )
		{
			return false;
		}
		catch( Exception )
		{
			return false;
		}
	}

	public bool WriteSafe( string data, bool debug = true )
	{
		try
		{
			this.Write( data, debug );
			return true;
		}
		catch( TimeoutException )
		{
			return false;
		}
		catch( IOException )
		{
			return false;
		}
		catch( Exception )
		{
			return false;
		}
	}

	/// <summary>
	/// Like WriteSafe, but each exception is logged as a warning before false is returned.
	/// </summary>
	public bool WriteLineSafe( string data, bool debug = true )
	{
		try
		{
			this.WriteLine( data, debug );
			return true;
		}
		catch( TimeoutException e )
		{
			Debug.LogWarning( e );
			return false;
		}
		catch( IOException e )
		{
			Debug.LogWarning( e );
			return false;
		}
		catch( Exception e )
		{
			Debug.LogWarning( e );
			return false;
		}
	}

	/// <summary>
	/// Synchronous read of whatever is already buffered, capped at the array size. It never waits,
	/// and rxValidLength receives the count when given.
	/// </summary>
	public void Read( CoroutineByteArray rxBytes, CoroutineInt rxValidLength )
	{
		int length = Mathf.Min( rxBytes.data.Length, BufferCount );
		for( int ix = 0; ix < length; ix++ )
		{
			rxBytes.data[ ix ] = ReadByte();
		}
		if( rxValidLength != null )
		{
			rxValidLength.data = length;
		}
	}

	/// <summary>
	/// The base version dequeues from readBuffer, and Queue.Dequeue throws
	/// InvalidOperationException when the queue is empty, so the callers here read no more than
	/// BufferCount.
	/// </summary>
	public virtual byte ReadByte()
	{
		return readBuffer.Dequeue();
	}

	/// <summary>
	/// Reads bytes as ASCII text until any target string appears. rxString receives the text with
	/// that target removed, and rxIndex receives the target's position in targets.
	/// </summary>
	public IEnumerator ReadToAsync( CoroutineString rxString, CoroutineInt rxIndex, params string[] targets )
	{
		int accumulatedTime = 0;
		// The timeout is counted in frames, not measured: each frame adds 1000 / targetFrameRate
		// milliseconds. E.g. 60 fps gives 17 ms, so a 500 ms ReadTimeout allows 30 frames (0
		// through 493).
		int deltaTime = Mathf.RoundToInt( 1000f / Application.targetFrameRate );
		StringBuilder sb = new StringBuilder();

		while( ReadTimeout >= accumulatedTime )
		{
			int availableCount = BufferCount;
			for( int ix = 0; ix < availableCount; ix++ )
			{
				string str = GetString( ReadByte() );
				sb.Append( str );

				string strTotal = sb.ToString();
				// Targets are tested after every byte, so a match ends at the byte just read and
				// later buffered bytes stay for the next call. When several targets match at once,
				// the earliest in targets wins.
				for( int jx = 0; jx < targets.Length; jx++ )
				{
					int idx = strTotal.LastIndexOf( targets[ jx ] );
					if( idx > -1 )
					{
						if( rxString != null )
						{
							// Only the target is cut out; e.g. receiving "ab}" with target "}"
							// yields "ab".
							rxString.data = sb.Remove( idx, targets[ jx ].Length ).ToString();
						}
						if( rxIndex != null )
						{
							rxIndex.data = jx;
						}
						yield break;
					}
				}
			}

			accumulatedTime += deltaTime;
			yield return null;
		}

		// On timeout rxString becomes null and rxIndex -1, and the bytes already read are not kept
		// anywhere.
		if( rxString != null )
		{
			rxString.data = null;
		}
		if( rxIndex != null )
		{
			rxIndex.data = -1;
		}
		Debug.Log( "ReadTo : " + targets[ 0 ] + " X " + deltaTime + "ms, " + accumulatedTime + "ms, " + sb.Length + ":" + sb.ToString() );
	}

	/// <summary>
	/// Fills rxBytes from offset 0, taking what is buffered each frame, and ends once the array is
	/// full or ReadTimeout elapses under the same frame count as ReadToAsync. In both cases
	/// rxValidLength receives the number of bytes actually stored.
	/// </summary>
	public IEnumerator ReadExistingAsync( CoroutineByteArray rxBytes, CoroutineInt rxValidLength )
	{
		int offset = 0;
		int remainCount = rxBytes.data.Length;
		int accumulatedTime = 0;
		int deltaTime = Mathf.RoundToInt( 1000f / Application.targetFrameRate );

		while( ReadTimeout >= accumulatedTime )
		{
			int availableCount = BufferCount;
			// Nothing buffered this frame; only the timer advances.
			if( availableCount <= 0 )
			{
			}
			else if( availableCount < remainCount )
			{
				for( int ix = 0; ix < availableCount; ix++ )
				{
					rxBytes.data[ offset + ix ] = ReadByte();
				}
				remainCount -= availableCount;
				offset += availableCount;
			}
			else
			{
				for( int ix = 0; ix < remainCount; ix++ )
				{
					rxBytes.data[ offset + ix ] = ReadByte();
				}
				offset += remainCount;
				if( rxValidLength != null )
				{
					rxValidLength.data = offset;
				}
				yield break;
			}

			accumulatedTime += deltaTime;
			yield return null;
		}

		if( rxValidLength != null )
		{
			rxValidLength.data = offset;
		}
	}

	/// <summary>
	/// Sets a 500 ms read timeout, which stays set afterwards. Unless count bytes arrive first, it
	/// waits that whole time before decoding what came as ASCII.
	/// </summary>
	public IEnumerator ReadExistingStringAsync( CoroutineString rxString, int count = 4096 )
	{
		CoroutineByteArray rxBytes = new CoroutineByteArray( count );
		CoroutineInt rxValidCount = new CoroutineInt();

		SetReadTimeout( 500 );
		yield return mono.StartCoroutine( ReadExistingAsync( rxBytes, rxValidCount ) );

		// Trims the buffer to the bytes received so unused zeros are not decoded.
		Array.Resize( ref rxBytes.data, rxValidCount.data );
		rxString.data = GetString( rxBytes.data );
	}



	/// <summary>
	/// Synchronous counterpart of _RxPacketAsync, used when a whole reply is already buffered.
	/// packet.data must already have the exact expected size, and no header realignment or
	/// unstuffing is done.
	/// </summary>
	public void _RxPacket( CoroutineCommResult result, CoroutineByteArray packet )
	{
		Read( packet, null );

		if( !Dynamixel.IsPacketTimeout() && Dynamixel.FindPacketHeader( packet.data, 0 ) )
		{
			// The expected size is the length field plus 7; e.g. a length field of 7 means 14
			// bytes.
			int rxnLength = Dynamixel.makeWord( packet.data[ PKT_LENGTH_L ], packet.data[ PKT_LENGTH_H ] ) + PKT_LENGTH_H + 1;

			// A buffer of any other size is reported as RX_TIMEOUT, not as corrupt.
			if( packet.data.Length == rxnLength )
			{
				int crc = Dynamixel.makeWord( packet.data[ packet.data.Length - 2 ], packet.data[ packet.data.Length - 1 ] );

				if( crc == Dynamixel.UpdateCRC( 0, packet.data, (ushort) ( rxnLength - 2 ) ) )
				{
					result.data = COMM_RESULT.RX_SUCCESS;
				}
				else
				{
					result.data = COMM_RESULT.RX_CORRUPT;
				}
			}
			else
			{
				result.data = COMM_RESULT.RX_TIMEOUT;
			}
		}
		else
		{
			result.data = COMM_RESULT.RX_TIMEOUT;
		}

		if( result.data != COMM_RESULT.RX_SUCCESS )
		{
			// Only failures are logged, with the packet timer value and a hex dump.
			BluetoothLEHardwareInterface.Log( "RxPacket : " + result.data + ", " + Dynamixel.GetPacketTime().ToString( "0.00" ) + ", " + GetLogString( packet.data ) );
		}
	}

	/// <summary>
	/// Completes a packet whose ID, length, instruction and parameters are already set. It applies
	/// byte stuffing, writes the header and reserved byte, appends the CRC, clears pending input
	/// and sends the whole array.
	/// </summary>
	public IEnumerator _TxPacketAsync( CoroutineCommResult result, byte[] txPacket )
	{
		ushort crc = 0;
		Dynamixel.AddStuffing( ref txPacket );
		int length = Dynamixel.makeWord( txPacket[ PKT_LENGTH_L ], txPacket[ PKT_LENGTH_H ] );

		if( length > ushort.MaxValue )
		{
			result.data = COMM_RESULT.UNKNOWN;
			yield break;
		}

		if( PlatformPluginsManager.Instance.debugNow ) Debug.LogWarning( "INSTRUCTION : " + (INSTRUCTION) txPacket[ PKT_INSTRUCTION ] );
		txPacket[ PKT_HEADER0 ] = (byte)0xff;
		txPacket[ PKT_HEADER1 ] = (byte)0xff;
		txPacket[ PKT_HEADER2 ] = (byte) 0xfd;
		// The reserved byte carries 1 when PlatformPluginsManager.Instance.bluetoothIndicator is
		// set and 0 otherwise.
		txPacket[ PKT_RESERVED ] = (byte)( PlatformPluginsManager.Instance.bluetoothIndicator ? 0x01 : 0x00 );
		// The CRC covers the first length + 5 bytes and fills the last two. E.g. a ping with
		// length 3 hashes bytes 0 to 7 and stores the CRC low byte at 8 and the high byte at 9.
		crc = Dynamixel.UpdateCRC( 0, txPacket, (ushort) ( PKT_LENGTH_H + length + 1 - 2 ) );
		txPacket[ length + PKT_LENGTH_H - 1 ] = Dynamixel.getLowByte( crc );
		txPacket[ length + PKT_LENGTH_H] = Dynamixel.getHighByte( crc );

		// Clearing input right before sending means any bytes read afterwards arrived after this
		// request.
		DiscardInBuffer( true );
		if( WriteSafe( txPacket, txPacket.Length, PlatformPluginsManager.Instance.debugNow ) )
		{
			result.data = COMM_RESULT.TX_SUCCESS;
		}
		else
		{
			result.data = COMM_RESULT.TX_FAIL;
		}
	}

	/// <summary>
	/// Gathers one reply starting from the 11-byte minimum packet size and realigns on the header.
	/// It then grows the array to the size the length field announces, checks the CRC and removes
	/// stuffing on success. It loops until a verdict or until the Dynamixel packet timeout set by
	/// the caller expires.
	/// </summary>
	public IEnumerator _RxPacketAsync( CoroutineCommResult result, CoroutineByteArray packet )
	{
		int ix = 0;
		int rxLength = 0;
		int rxnLength = 11;
		ushort crc = 0;

		CoroutineInt rxValidLength = new CoroutineInt();

		if( packet.data == null )
		{
			packet.data = new byte[ rxnLength ];
		}
		else
		{
			// An already allocated packet.data counts as bytes already received, so its whole
			// contents take part in the header search.
			rxLength += packet.data.Length;
		}

		while( true )
		{
			if( rxnLength > rxLength )
			{
				// Asks only for the missing bytes, waiting through ReadExistingAsync when fewer
				// are buffered than needed and reading at once otherwise.
				CoroutineByteArray temp = new CoroutineByteArray( rxnLength - rxLength );
				if( temp.data.Length > BufferCount )
				{
					yield return mono.StartCoroutine( ReadExistingAsync( temp, rxValidLength ) );
				}
				else
				{
					Read( temp, rxValidLength );
				}
				Array.Copy( temp.data, 0, packet.data, rxLength, rxValidLength.data );

				rxLength += rxValidLength.data;
			}
			if( rxLength >= rxnLength )
			{
				for( ix = 0; ix < rxLength - 2; ix++ )
				{
					if( Dynamixel.FindPacketHeader( packet.data, ix ) )
					{
						break;
					}
				}

				// With the header at offset 0, the true size comes from the length field (e.g. 7
				// gives 14 bytes). The array is resized to it before checking whether all of it
				// has arrived.
				if( ix == 0 )
				{
					rxnLength = Dynamixel.makeWord( packet.data[ PKT_LENGTH_L ], packet.data[ PKT_LENGTH_H ] ) + PKT_LENGTH_H + 1;
					Array.Resize( ref packet.data, rxnLength );
					if( rxLength >= rxnLength )
					{
						crc = Dynamixel.makeWord( packet.data[ rxnLength - 2 ], packet.data[ rxnLength - 1 ] );

						if( Dynamixel.UpdateCRC( 0, packet.data, (ushort) ( rxnLength - 2 ) ) == crc )
						{
							result.data = COMM_RESULT.RX_SUCCESS;
						}
						else
						{
							Debug.LogWarning( "CRC가 틀림" );
							result.data = COMM_RESULT.RX_CORRUPT;
						}
						break;
					}
					else if( Dynamixel.IsPacketTimeout() )
					{
						// Partial data at timeout is reported as corrupt, and no data at all as a
						// timeout.
						result.data = ( rxLength == 0 ) ? COMM_RESULT.RX_TIMEOUT : COMM_RESULT.RX_CORRUPT;
						break;
					}
				}
				else
				{
					// Drops the bytes before the header so the next pass sees it at offset 0.
					Array.Copy( packet.data, ix, packet.data, 0, rxLength - ix );
					rxLength -= ix;
				}
			}
			if( Dynamixel.IsPacketTimeout() )
			{
				result.data = ( rxLength == 0 ) ? COMM_RESULT.RX_TIMEOUT : COMM_RESULT.RX_CORRUPT;
				break;
			}
		}

		// Stuffing is removed only from verified packets; failures are logged with a hex dump
		// instead.
		if( result.data == COMM_RESULT.RX_SUCCESS )
		{
			Dynamixel.RemoveStuffing( ref packet.data );
		}
		else
		{
			BluetoothLEHardwareInterface.Log( "RxPacket : " + result.data + ", " + Dynamixel.GetPacketTime().ToString( "0.00" ) + ", " + GetLogString( packet.data ) );
		}
	}

	/// <summary>
	/// Sends, chooses the reply timeout from the instruction, then receives. A failed send, or a
	/// broadcast other than bulk read, leaves an 11-byte zero array in rxPacket.
	/// </summary>
	public IEnumerator _TxRxPacketAsync( CoroutineCommResult result, byte[] txPacket, CoroutineByteArray rxPacket )
	{
		yield return mono.StartCoroutine( _TxPacketAsync( result, txPacket ) );

		if( result.data != COMM_RESULT.TX_SUCCESS )
		{
			rxPacket.data = (byte[]) Array.CreateInstance( typeof( byte ), 11 );
			yield break;
		}

		if( txPacket[ PKT_INSTRUCTION ] == INST_PING )
		{
			// SetPacketTimeout gets 61 for ping, the requested data length plus 11 (the reply
			// size) for read, and 11 otherwise.
			Dynamixel.SetPacketTimeout( 61 );
		}
		else if( txPacket[ PKT_INSTRUCTION ] == INST_READ )
		{
			Dynamixel.SetPacketTimeout( Dynamixel.makeWord( txPacket[ PKT_PARAMETER0 + 2 ], txPacket[ PKT_PARAMETER0 + 3 ] ) + 11 );
		}
		else
		{
			Dynamixel.SetPacketTimeout( 11 );
		}

		// Broadcasts other than bulk read get no reply, so success is reported without reading.
		if( txPacket[ PKT_ID ] == BROADCAST_ID && txPacket[ PKT_INSTRUCTION ] != INST_BULK_READ )
		{
			rxPacket.data = (byte[]) Array.CreateInstance( typeof( byte ), 11 );
			result.data = COMM_RESULT.RX_SUCCESS;
			yield break;
		}
	
		yield return mono.StartCoroutine( _RxPacketAsync( result, rxPacket ) );

		// A reply from another ID gets one more receive attempt, and that attempt's result is
		// final.
		if( result.data == COMM_RESULT.RX_SUCCESS && txPacket[ PKT_ID ] != BROADCAST_ID &&
			txPacket[ PKT_ID ] != rxPacket.data[ PKT_ID ] )
		{
			yield return mono.StartCoroutine( _RxPacketAsync( result, rxPacket ) );
		}
	}

	/// <summary>
	/// The length field is data length + 5 (instruction, two address bytes, CRC) and the array is
	/// data length + 12. E.g. writing 2 bytes gives a length field of 7 and a 14-byte packet.
	/// </summary>
	public IEnumerator WriteDxlAsync( CoroutineCommResult result, int id, int address, int length, byte[] txParam )
	{
		byte[] txPacket = new byte[ length + 12 ];
		CoroutineByteArray rxPacket = new CoroutineByteArray( 12 );

		txPacket[ PKT_ID ] = (byte) id;
		txPacket[ PKT_LENGTH_L ] = Dynamixel.getLowByte( (ushort) ( length + 5 ) );
		txPacket[ PKT_LENGTH_H ] = Dynamixel.getHighByte( (ushort) ( length + 5 ) );
		txPacket[ PKT_INSTRUCTION ] = INST_WRITE;
		txPacket[ PKT_PARAMETER0 ] = Dynamixel.getLowByte( (short) address );
		txPacket[ PKT_PARAMETER0 + 1 ] = Dynamixel.getHighByte( (short) address );
		Array.Copy( txParam, 0, txPacket, PKT_PARAMETER0 + 2, length );

		yield return mono.StartCoroutine( _TxRxPacketAsync( result, txPacket, rxPacket ) );
	}

	/// <summary>
	/// Only the low 8 bits of txParam are sent.
	/// </summary>
	public IEnumerator WriteByteAsync( CoroutineCommResult result, int id, int address, int txParam )
	{
		byte[] data = new byte[] { (byte) txParam };
		yield return mono.StartCoroutine( WriteDxlAsync( result, id, address, 1, data ) );

	}

	/// <summary>
	/// Sends txParam as two bytes, low byte first, through a 2-byte WriteDxlAsync.
	/// </summary>
	public IEnumerator WriteWordDxlAsync( CoroutineCommResult result, int id, int address, int txParam )
	{
		byte[] data = new byte[] { Dynamixel.getLowByte( (short) txParam ), Dynamixel.getHighByte( (short) txParam ) };
		yield return mono.StartCoroutine( WriteDxlAsync( result, id, address, 2, data ) );
	}

	/// <summary>
	/// The reply size is length + 11, and data is copied from index 9 because index 8 holds the
	/// status byte. E.g. reading 4 bytes expects a 15-byte reply with data at 9 to 12.
	/// </summary>
	public IEnumerator ReadDxlAsync( CoroutineCommResult result, int id, int address, int length, CoroutineByteArray rxParam )
	{
		result.data = COMM_RESULT.TX_FAIL;
		byte[] txpacket = new byte[ 14 ];
		CoroutineByteArray rxpacket = new CoroutineByteArray( length + 11 );

		txpacket[ PKT_ID ] = (byte) id;
		txpacket[ PKT_LENGTH_L ] = 7;
		txpacket[ PKT_LENGTH_H ] = 0;
		txpacket[ PKT_INSTRUCTION ] = INST_READ;
		txpacket[ PKT_PARAMETER0 ] = Dynamixel.getLowByte( (short) address );
		txpacket[ PKT_PARAMETER0 + 1 ] = Dynamixel.getHighByte( (short) address );
		txpacket[ PKT_PARAMETER0 + 2 ] = Dynamixel.getLowByte( (short) length );
		txpacket[ PKT_PARAMETER0 + 3 ] = Dynamixel.getHighByte( (short) length );

		yield return mono.StartCoroutine( _TxRxPacketAsync( result, txpacket, rxpacket ) );

		if( result.data == COMM_RESULT.RX_SUCCESS && id != BROADCAST_ID )
		{
			try
			{
				// A reply shorter than expected, or an rxParam too small, makes this copy throw,
				// which is reported as RX_CORRUPT.
				Array.Copy( rxpacket.data, PKT_PARAMETER0 + 1, rxParam.data, 0, length );
			}
			catch( Exception )
			{
				Debug.Log( length + ":" + rxpacket.data.Length + ":" + rxParam.data.Length );
				result.data = COMM_RESULT.RX_CORRUPT;
				yield break;
			}
		}
	}

	/// <summary>
	/// Broadcasts one sync-write packet and waits for no reply; txParam is copied verbatim after
	/// the four address and length bytes.
	/// </summary>
	public IEnumerator SyncWriteAsync( CoroutineCommResult result, int address, int length, byte[] txParam )
	{
		// The length field is txParam.Length + 7 (instruction, four parameter bytes, CRC) and the
		// array is 7 bytes longer. E.g. 6 bytes of txParam give length 13 and a 20-byte packet.
		int packetLength = txParam.Length + 1 * 4 + 3;
		byte[] txPacket = new byte[ 1 * 4 + 3 + packetLength ];

		txPacket[ PKT_ID ] = BROADCAST_ID;
		txPacket[ PKT_LENGTH_L ] = Dynamixel.getLowByte((ushort) packetLength );
		txPacket[ PKT_LENGTH_H ] = Dynamixel.getHighByte((ushort) packetLength );
		txPacket[ PKT_INSTRUCTION ] = INST_SYNC_WRITE;
		txPacket[ PKT_PARAMETER0 ] = Dynamixel.getLowByte( (short) address );
		txPacket[ PKT_PARAMETER0 + 1 ] = Dynamixel.getHighByte( (short) address );
		txPacket[ PKT_PARAMETER0 + 2 ] = Dynamixel.getLowByte( (short) length );
		txPacket[ PKT_PARAMETER0 + 3 ] = Dynamixel.getHighByte( (short) length );

		Array.Copy( txParam, 0, txPacket, PKT_PARAMETER0 + 1 * 4, txParam.Length );
		yield return mono.StartCoroutine( _TxPacketAsync( result, txPacket ) );
	}

	/// <summary>
	/// Sends the packet made by Dynamixel.MakeSyncReadPacket, then expects one reply per ID in any
	/// order, storing each ID's value at that ID's index in rxParam.
	/// </summary>
	public IEnumerator SyncReadAsync( CoroutineCommResult result, int address, int length, int[] ids, CoroutineIntArray rxParam )
	{
		byte[] txPacket = Dynamixel.MakeSyncReadPacket( address, length, ids );
		yield return mono.StartCoroutine( _TxPacketAsync( result, txPacket ) );

		if( result.data != COMM_RESULT.TX_SUCCESS )
		{
			yield break;
		}

		result.data = COMM_RESULT.RX_SUCCESS;
		// Both the packet timer and ReadTimeout are scaled to cover all replies, (length + 12) per
		// ID.
		Dynamixel.SetPacketTimeout( ( length + 11 + 1 ) * ids.Length );
		SetReadTimeout( (int) Dynamixel.packetWaitTime );

		int waitLength = 11 + length;

		int ix = 0;
		int ixMax = ids.Length;
		while( ix < ixMax )
		{
			CoroutineCommResult commResult = new CoroutineCommResult();
			CoroutineByteArray rxBytes;
			// When a whole reply is already buffered it is read synchronously with _RxPacket;
			// otherwise _RxPacketAsync waits for it.
			if( waitLength > BufferCount )
			{
				rxBytes = new CoroutineByteArray();
				yield return mono.StartCoroutine( _RxPacketAsync( commResult, rxBytes ) );
			}
			else
			{
				rxBytes = new CoroutineByteArray( waitLength );
				_RxPacket( commResult, rxBytes );
			}

			if( commResult.data == COMM_RESULT.RX_SUCCESS )
			{
				int idx = Array.IndexOf( ids, (int) rxBytes.data[ PKT_ID ] );
				if( idx < 0 )
				{
					// A reply from an ID not in ids does not count toward the total.
					ix--;
				}
				else
				{
					rxParam.data[ idx ] = 0;
					for( int jx = 0; jx < length; jx++ )
					{
						// Data bytes are assembled little-endian; e.g. length 2 with bytes 34 12
						// gives 0x1234.
						rxParam.data[ idx ] += ( rxBytes.data[ PKT_PARAMETER0 + 1 + jx ] << ( 8 * jx ) );
					}
				}
			}
			else
			{
				// The first failed reply ends the loop with its result; entries for IDs not yet
				// answered keep their earlier values.
				result.data = commResult.data;
				yield break;
			}
			ix++;
		}
	}

	/// <summary>
	/// When debug is set, the discarded bytes are logged as ASCII and as hex before clearing.
	/// </summary>
	public virtual void DiscardInBuffer( bool debug = true )
	{
		if( BufferCount > 0 )
		{
			if( debug )
			{
				BluetoothLEHardwareInterface.Log( "DiscardInBuffer : " + BufferCount + ":" + GetString( readBuffer.ToArray() ) + ":" + GetLogString( readBuffer.ToArray() ) );
			}
			readBuffer.Clear();
		}
	}

	/// <summary>
	/// Forwards to the Dynamixel helper, while the base GetBaudrate reports 1000000 whatever was
	/// set.
	/// </summary>
	public virtual void SetBaudrate( int baudrate )
	{
		Dynamixel.SetBaudrate( baudrate );
	}

	public virtual int GetBaudrate()
	{
		return 1000000;
	}

	/// <summary>
	/// Assigns only when the value changes; the read-timeout setter below also logs each change.
	/// </summary>
	public void SetWriteTimeout( int milliseconds )
	{
		if( WriteTimeout != milliseconds )
		{
			WriteTimeout = milliseconds;
		}
	}

	public int GetWriteTimeout()
	{
		return WriteTimeout;
	}

	public void SetReadTimeout( int milliseconds )
	{
		if( ReadTimeout != milliseconds )
		{
			BluetoothLEHardwareInterface.Log( "SetReadTimeout " + milliseconds );
			ReadTimeout = milliseconds;
		}
	}

	public int GetReadTimeout()
	{
		return ReadTimeout;
	}

	/// <summary>
	/// Transport members each subclass must implement. ReadTimeout bounds the frame-counted waits
	/// in ReadToAsync and ReadExistingAsync, and BufferCount is how many bytes those reads may take
	/// without waiting.
	/// </summary>
	public abstract int WriteTimeout { get; set; }

	public abstract int ReadTimeout { get; set; }

	public abstract int BufferCount { get; }

	public abstract bool IsSupportedBLE { get; }

	public abstract bool IsSupportedClassic { get; }

	public abstract void SetBluetoothEnable( bool enable, Action<string> action );

	public abstract string[] DoSearchBluetooth( Action<string> action );

	public abstract IEnumerator DoConnect( string portName, CoroutineBool succeed );

	public abstract IEnumerator WaitForInitialized();

	public abstract IEnumerator DoDisconnect();

	public abstract bool IsOpen();

	public abstract void Write( byte[] buffer, int count, bool debug = true );

	public abstract void Write( string data, bool debug = true );

	public abstract void WriteLine( string data, bool debug = true );

	public abstract void ChangeBaudrate( int baudrate );

	public abstract IEnumerator ReopenMagicString( bool magicString );
	
	/// <summary>
	/// Reads and discards text up to "{", reads up to "}", then returns the contents of each [...]
	/// segment with its (...) groups removed. Unbalanced or misordered brackets or parentheses give
	/// null; e.g. "{[a(1)b][c]}" gives "ab" and "c".
	/// </summary>
	public IEnumerator ParseReceivedData( CoroutineStringArray rxStringArray )
	{
		CoroutineString received = new CoroutineString();
		List<string> parsed = new List<string>();

		yield return mono.StartCoroutine( ReadToAsync( received, null, new string[] { "{" } ) );
		// On timeout rxStringArray keeps its previous value.
		if( received.data == null )
		{
			yield break;
		}

		yield return mono.StartCoroutine( ReadToAsync( received, null, new string[] { "}" } ) );
		if( received.data == null )
		{
			yield break;
		}
		while( true )
		{
			string splited;

			// Text outside brackets is dropped, because Remove cuts everything up to and including
			// the closing bracket.
			if( received.data.Contains( "[" ) &&
				received.data.Contains( "]" ) )
			{
				int idx1 = received.data.IndexOf( "[" );
				int idx2 = received.data.IndexOf( "]" );
				if( idx1 < idx2 )
				{
					splited = received.data.Substring( idx1 + 1, idx2 - idx1 - 1 );
					received.data = received.data.Remove( 0, idx2 + 1 );
				}
				else
				{
					rxStringArray.data = null;
					yield break;
				}
			}
			else
			{
				// With no complete pair left, a lone bracket means failure and no bracket at all
				// means parsing is done.
				if( received.data.Contains( "[" ) ||
					received.data.Contains( "]" ) )
				{
					rxStringArray.data = null;
					yield break;
				}
				else
				{
					rxStringArray.data = parsed.ToArray();
					yield break;
				}
			}

			while( true )
			{
				// Parenthesized groups are removed one at a time, parentheses included.
				if( splited.Contains( "(" ) &&
					splited.Contains( ")" ) )
				{
					int idx1 = splited.IndexOf( "(" );
					int idx2 = splited.IndexOf( ")" );
					if( idx1 < idx2 )
					{
						splited = splited.Remove( idx1, idx2 - idx1 + 1 );
					}
					else
					{
						rxStringArray.data = null;
						yield break;
					}
				}
				else
				{
					if( splited.Contains( "(" ) ||
						splited.Contains( ")" ) )
					{
						rxStringArray.data = null;
						yield break;
					}
					else
					{
						break;
					}
				}
			}
			parsed.Add( splited );
		}
	}

	/// <summary>
	/// ASCII encoding turns characters outside 0 to 127 into '?'.
	/// </summary>
	static public byte[] GetBytes( string str )
	{
		return Encoding.ASCII.GetBytes( str );
	}

	static public string GetString( params byte[] bytes )
	{
		return Encoding.ASCII.GetString( bytes );
	}

    /// <summary>
    /// Writes each byte as two hex digits plus a space, so the string ends with a space; the int
    /// overload prints values above 0xFF with more than two digits.
    /// </summary>
    public static string GetLogString( byte[] data )
    {
        string log = string.Empty;
        for( int ix = 0, ixMax = data.Length; ix < ixMax; ix++ )
        {
            log += string.Format( "{0:X2} ", data[ ix ] );
        }
        return log;
    }
    public static string GetLogString( int[] data )
    {
        string log = string.Empty;
        for( int ix = 0, ixMax = data.Length; ix < ixMax; ix++ )
        {
            log += string.Format( "{0:X2} ", data[ ix ] );
        }
        return log;
    }

    public static void PrintData(int[] data)
	{
		Debug.Log( GetLogString( data ) );
	}

	public static void PrintData( byte[] data )
	{
		Debug.Log( GetLogString( data ) );
	}

	public static void PrintData( string tag, byte[] data )
	{
		Debug.Log( tag + ":" + GetLogString( data ) );
	}

	public static void PrintData( string tag, int[] data )
	{
		Debug.Log( tag + ":" + GetLogString( data ) );
	}

	/// <summary>
	/// Builds FF 55, the low key byte, its complement, the high key byte and its complement; e.g.
	/// 0x0102 gives FF 55 02 FD 01 FE.
	/// </summary>
	static public void MakeRC100Packet( int keyValue )
	{
		rc100Packet[ 0 ] = 0xff;
		rc100Packet[ 1 ] = 0x55;
		rc100Packet[ 2 ] = (byte) ( keyValue & 0xff );
		rc100Packet[ 3 ] = (byte) ( ~rc100Packet[ 2 ] );
		rc100Packet[ 4 ] = (byte) ( keyValue >> 8 );
		rc100Packet[ 5 ] = (byte) ( ~rc100Packet[ 4 ] );
	}
}
