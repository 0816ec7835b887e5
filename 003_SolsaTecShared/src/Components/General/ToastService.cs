using MudBlazor;

namespace SolsaTec.Shared.Components.General
{
    public interface IToastService
    {
        void ShowWarning(string message);
    }

    /// <summary>Short notices in the corner of the page (MudBlazor snackbars).</summary>
    public class ToastService : IToastService
    {
        private readonly ISnackbar _snackbar;

        public ToastService(ISnackbar snackbar)
        {
            _snackbar = snackbar;
        }

        public void ShowWarning(string message) => _snackbar.Add(message, Severity.Warning);
    }
}
