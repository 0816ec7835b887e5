/*
 * Holds the last window size reported from JavaScript and notifies subscribers through a static
 * event when a new size arrives.
 */
using Microsoft.JSInterop;

namespace SolsaTec.Client.Shared.Layout;

public static class WindowResizeDispatcher
{
    public static event Func<Task>? WindowResize;

    public static int? WindowWidth { get; private set; }
    public static int? WindowHeight { get; private set; }

    [JSInvokable]
    public static async Task RaiseWindowResizeEvent(int width, int height)
    {
        // The size is stored first so that handlers read the new values.
        WindowWidth = width; WindowHeight = height;
        try
        {

            await WindowResize?.Invoke()!;
        }
        catch
        {
        }
    }
}
