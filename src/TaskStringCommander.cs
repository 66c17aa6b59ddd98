/*
 * Detects which controller is attached over the Bluetooth serial link and switches it into its
 * bootloader before a firmware download. The base class's coroutines FindController and
 * EnterBootloader both report their result through a shared CoroutineBool, and both also store the
 * detected firmware version in _DownloadFirmwareVersion. DownloadControllerName picks the path:
 * the "CM-100" name uses a '#' burst plus a bracketed reply check at two baud rates, while every
 * other name uses a "v" version query and a '#' and "app" handshake. A single scene instance is
 * reached through Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TaskStringCommander : TaskCommanderBase 
{
    /// <summary>
    /// Filled lazily by Instance; it stays null until a lookup succeeds.
    /// </summary>
    static TaskStringCommander _instance = null;

    public static readonly string bootloader = "########################################";
    
    public bool debugNow = false;
	public static TaskStringCommander   Instance
    {
        get
        {
            // When no object is in the scene, the error is logged and null is returned, so the
            // scene is searched again on the next access.
            if ( _instance == null )
            {
                _instance = (TaskStringCommander)FindObjectOfType( typeof( TaskStringCommander ) );
                if ( _instance == null )
                    Debug.LogError( "Problem during the creation of " + typeof( TaskStringCommander ).ToString() );
            }
            
            return _instance;
        }
    }
    
    /// <summary>
    /// Sets a 500 read timeout first, then branches on DownloadControllerName; succeed.data is only
    /// ever set to true here, so the caller's initial value stands on every failure path.
    /// </summary>
    protected override IEnumerator FindController(CoroutineBool succeed)
    {
        PlatformPluginsManager.bluetooth.SetReadTimeout(500);
        switch( DownloadControllerName )
        {
        case "CM-100":
            PlatformPluginsManager.bluetooth.ChangeBaudrate( 57600 );
            
            PlatformPluginsManager.bluetooth.DiscardInBuffer( true );
            // First attempt at 57600: after the '#' run and a 0.3 s wait, the buffered reply is
            // checked for a bootloader line.
            if( PlatformPluginsManager.bluetooth.WriteSafe( "########################################" ,true) )
            {
                yield return new WaitForSeconds( 0.3f );
                yield return StartCoroutine( _CheckCM100BootloaderMessage( succeed ) );
                if( succeed.data )
                    yield break;
                
                // Second attempt: the same run is sent at 1900, and the baud rate is restored to
                // 57600 before "*" so that the check after the 0.2 s wait reads at 57600.
                PlatformPluginsManager.bluetooth.ChangeBaudrate( 1900 );
                
                PlatformPluginsManager.bluetooth.DiscardInBuffer( true );
                if( PlatformPluginsManager.bluetooth.WriteSafe( "########################################" ,true) )
                {
                    yield return new WaitForSeconds( 0.3f );
            
                    PlatformPluginsManager.bluetooth.ChangeBaudrate( 57600 );
                    
                    if( PlatformPluginsManager.bluetooth.WriteSafe( "*", true ) )
                    {
                        yield return new WaitForSeconds( 0.2f );
                        
                        yield return StartCoroutine( _CheckCM100BootloaderMessage( succeed ) );
                        if( succeed.data )
                            yield break;
                    }
                }
            }
            break;
        default:
            PlatformPluginsManager.bluetooth.ChangeBaudrate( 57600 );
            bool first = true;
            
            // Runs at most twice: an empty first reply sends a blank line, "exit" and 40 "U"
            // characters, then retries once; a second empty reply or any failed write leaves the
            // loop.
            while(true)
            {
                PlatformPluginsManager.bluetooth.DiscardInBuffer( true );
                if( PlatformPluginsManager.bluetooth.WriteSafe( "v" ,true) )
                {
                    CoroutineStringArray parsed = new CoroutineStringArray();
                    yield return StartCoroutine( PlatformPluginsManager.bluetooth.ParseReceivedData(parsed) );

                    if( parsed.data == null )
                    {
                        if( first )
                        {
                            first = false;
                            if( !PlatformPluginsManager.bluetooth.WriteLineSafe(string.Empty, false) )
                                yield break;
                            if( !PlatformPluginsManager.bluetooth.WriteLineSafe("exit", true) )
                                yield break;

                            for(int i = 0; i < 40; ++i)
                            {
                                if( !PlatformPluginsManager.bluetooth.WriteSafe("U", false) )
                                    yield break;
                            }
                            yield return new WaitForSeconds( 0.2f );
                            continue;
                        }
                            
                        break;
                    }
                    
                    for(int i = 0, iMax = parsed.data.Length; i < iMax; ++i)
                        Debug.Log(parsed.data[i]);

                    // A first line such as "ABC:2.1" gives version "2.1" and name "ABC". Success
                    // needs that name to equal DownloadControllerName; a line without one colon
                    // keeps the old version, and the whole line is compared.
                    string[] tokens = parsed.data[0].Split(':');
                    if( tokens.Length == 2 )
                        _DownloadFirmwareVersion = tokens[1];
                    Debug.Log("Firmware V : " + _DownloadFirmwareVersion);
                    
                    if( DownloadControllerName == tokens[0] )
                        succeed.data = true;
                    yield break;
                }
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Reads everything currently buffered and looks only at the text after the last newline; if
    /// the buffer has no newline, the loop ends without a result.
    /// </summary>
    IEnumerator _CheckCM100BootloaderMessage(CoroutineBool succeed)
    {
        CoroutineString received = new CoroutineString();
        yield return StartCoroutine( PlatformPluginsManager.bluetooth.ReadExistingStringAsync(received, PlatformPluginsManager.bluetooth.BufferCount) );
        
        for(int i = received.data.Length - 1; i >= 0; --i)
        {
            if(received.data[i] == '\n')
            {
                // Steps past the newline so that it is not part of the kept tail.
                i++;
                
                received.data = received.data.Substring(i, received.data.Length - i);
                
                // For a tail "[CM100:x]", the bracket split leaves "CM100:x"; the first field that
                // Tool.SplitColon returns for it is then matched.
                string[] parsed = received.data.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                if(parsed.Length > 0)
                {
                    parsed = Tool.SplitColon(parsed[0]);
                    if(parsed.Length > 0)
                    {
                        Debug.LogWarning(parsed[0]);
                        if( parsed[0] == "CM100" || parsed[0] == "CM101" )
                        {
                            _DownloadFirmwareVersion = "1";
                            succeed.data = true;
                            yield break;
                        }
                    }
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// Every name other than "CM-100" gets a '#' burst and then polling. Any failed write exits
    /// without touching succeed, so only the explicit assignments below decide the result.
    /// </summary>
    protected override IEnumerator EnterBootloader(CoroutineBool succeed)
    {
        Debug.Log( "_downloadPlatform : " + DownloadControllerName );
        if( DownloadControllerName != "CM-100" )
        {
            PlatformPluginsManager.bluetooth.DiscardInBuffer( true );

            // Sends 50 '#' characters, 10 ms apart.
            for(int i = 0; i < 50; ++i)
            {
                if( !PlatformPluginsManager.bluetooth.WriteSafe( "#" ,true) )
                    yield break;
                yield return new WaitForSeconds( 0.01f );
            }
        
            // Up to 15 rounds of a blank line followed by a read up to "-". retLength starts at
            // -1, so a non-negative value is taken as the marker having been read, and "app" is
            // then sent.
            for(int i = 0; i < 15; ++i)
            {
                yield return new WaitForSeconds( 0.025f );
                if( !PlatformPluginsManager.bluetooth.WriteLineSafe(string.Empty, true) )
                    yield break;
                yield return new WaitForSeconds( 0.025f );

                CoroutineString retVal = new CoroutineString();
                CoroutineInt retLength = new CoroutineInt(){data = -1};
                yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReadToAsync(retVal, retLength, new string[] { "-" }));
                if( retLength.data >= 0 )
                {
                    if( !PlatformPluginsManager.bluetooth.WriteLineSafe("app", true) )
                        yield break;
                    yield return new WaitForSeconds( 0.025f );
                    succeed.data = true;
                    yield break;
                }
            }
            succeed.data = false;
        }
        else
        {
            // No handshake is sent for this name; success is reported at once.
            succeed.data = true;
        }
    }
}
