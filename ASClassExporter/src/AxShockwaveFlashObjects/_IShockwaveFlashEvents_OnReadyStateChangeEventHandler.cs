/*
 * Delegate type for handlers that take a sender and an
 * _IShockwaveFlashEvents_OnReadyStateChangeEvent argument.
 */
namespace AxShockwaveFlashObjects {
    public delegate void _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e);
}
