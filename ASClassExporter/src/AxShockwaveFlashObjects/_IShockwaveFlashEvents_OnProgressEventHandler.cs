/*
 * Delegate type for handlers that take a sender and an _IShockwaveFlashEvents_OnProgressEvent
 * argument.
 */
namespace AxShockwaveFlashObjects {
    public delegate void _IShockwaveFlashEvents_OnProgressEventHandler(object sender, _IShockwaveFlashEvents_OnProgressEvent e);
}
