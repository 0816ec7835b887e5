/*
 * Adds the header X-CSRF: 1 to the Telerik upload request it is given.
 */
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared {

    public class TelerikUploadHelper {

        public static void SetAntiforgeryHeader(UploadEventArgs uploadEvent) => uploadEvent.RequestHeaders.Add("X-CSRF", "1");
    }
}
