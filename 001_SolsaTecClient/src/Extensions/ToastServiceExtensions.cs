using Blazored.Toast.Services;

namespace SolsaTec.Client
{
    public static class ToastServiceExtensions
    {
        /// <summary>
        /// The error toast with a heading, as the sales tools call it; this toast library version has no heading of its own.
        /// </summary>
        public static void ShowError(this IToastService toastService, string message, string heading) =>
            toastService.ShowError($"{heading}: {message}");
    }
}
