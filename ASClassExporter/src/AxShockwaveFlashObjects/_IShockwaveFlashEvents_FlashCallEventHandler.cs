/*
 * Delegate type for handlers that take a sender and an _IShockwaveFlashEvents_FlashCallEvent
 * argument.
 */
namespace AxShockwaveFlashObjects {
    public delegate void _IShockwaveFlashEvents_FlashCallEventHandler(object sender, _IShockwaveFlashEvents_FlashCallEvent e);
}
