/*
 * Delegate type for handlers that take a sender and an _IShockwaveFlashEvents_FSCommandEvent
 * argument.
 */
namespace AxShockwaveFlashObjects {
    public delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);
}
